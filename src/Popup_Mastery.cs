/*
 * Shows the mastery popup: three types with eight skills each, where points raise skill levels and
 * gems reset them. Levels live in GameManager.Mastery_Point(type). This class reads them, raises
 * one in Upgrade and asks GameManager to reset them. Changes go through the Mastery_Update event,
 * whose listener MasteryUpdate recomputes the per-type totals and redraws the current type through
 * ShowDesc. Because the listener is held only while the popup is enabled, OpenTap and OnEnable
 * also call MasteryUpdate directly.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using DG.DOTweenPro.Core;
using DG.Tweening;
using ScottGarland;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>Indexes GameManager.Mastery_Point: 0 offense, 1 defense, 2 utility.</summary>
public enum MasteryType { Insurance = 1, Magic = 2 }

public class Popup_Mastery : MonoBehaviour
{
    public Image bg;
    public Transform popup;

    public GameObject[] Taps;
    private GameManager GM;

    [Header("전체")] public Text remainPointLabel;
    /// <summary>
    /// Level cap per skill index: skills 0 to 5 cap at 5, and skills 6 and 7 cap at 1.
    /// </summary>
    int[] LvLimit = {5, 5, 5, 5, 5, 5, 1, 1};
    /// <summary>
    /// The total type level needed before each skill can be upgraded; for example, skill 4 needs a
    /// total of 10.
    /// </summary>
    int[] TotalLimit = {0, 0 ,5, 5,10, 10, 15, 16};
    /// <summary>
    /// Thresholds for the five lvLock rows; a row stays locked while the total is below its value.
    /// </summary>
    int[] TotalLimitupside = {0,5,10,15,16}; 
    public int CurrentType;
    /// <summary>
    /// The selected skill index is kept separately per type, so switching tabs keeps each tab's
    /// selection.
    /// </summary>
    public int[] selected = new int[3];
    /// <summary>
    /// Sum of the eight skill levels per type, refreshed by MasteryUpdate and read by Upgrade.
    /// </summary>
    int[] totalLv = new int[3];
    public Image currentIcon0;
    public Text currentLv0;
    public Text currentName0;
    public Text currentDesc0;
    public GameObject Lock0;
    public GameObject LockNoPoint;
    public Text locklv;
    public GameObject UpgradeBtn;
    public Mastery_Value[] MV;

    public Text resetLabel;
    public GameObject resetObj;

    private UIManager UM;
    private UnityAction masteryupdate;

    private void Awake()
    {
        GM = GameManager.Instance;
        UM = FindObjectOfType<UIManager>();
        masteryupdate = () => MasteryUpdate();
        OpenTap(0);
    }

    int ResetPoint()
    {
        // Points spent are the character level minus the points left, at 5 gems each; for example,
        // level 20 with 8 left costs 60 gems.
        int usedPoints = GM.CharacterLv - GM.RemainMasteryPoint();
        return usedPoints*5;
    }
    void OnEnable()
    {
        EventManager.StartListening(MyEvent.Mastery_Update,masteryupdate);
        bg.DOKill();
        bg.DOFade(0f, 0f);
        bg.DOFade(0.6f, .5f);
        popup.DOKill();
        popup.localScale = Vector3.one;
        popup.DOScale(0f, .5f).From().SetEase(Ease.OutBack);
        MasteryUpdate();


    }

    void OnDisable(){
        EventManager.StopListening(MyEvent.Mastery_Update,masteryupdate);
    }
    // Use this for initialization
    void Start()
    {
    }

    public void ResetMastery()
    {
        // Both the check and the charge use the points spent before GM.ResetMastery runs.
        if (GM.Gem >= ResetPoint())
        {
            GM.AddGem(-ResetPoint());
            GM.ResetMastery();
            EventManager.TriggerEvent(MyEvent.Mastery_Update);

           SA.Analytics.Google.Manager.Client.SendEventHit("보석 사용","타입 : 마스터리 초기화","환생 횟수 : " + GM.AscendNum, (int)GM.CharacterLv);
        }
        else
        {
            EventManager.TriggerEvent(MyEvent.NoGem);
        }
    }

    void MasteryUpdate()
    {
        //TOTAL LV
        for (int i = 0; i < 3; i++)
        {
            totalLv[i] = 0;
            for (int j = 0; j < 8; j++)
            {
                totalLv[i] += GM.Mastery_Point(i)[j];
            }
        }

        // With no points spent there is nothing to reset, so the reset button is hidden.
        if (GM.CharacterLv <= GM.RemainMasteryPoint())
        {
            resetObj.SetActive(false);
        }
        else
        {
            resetObj.SetActive(true);
            resetLabel.text = ResetPoint().ToString();
        }

        if (GM.RemainMasteryPoint() <= 0)
        {
            LockNoPoint.SetActive(true);
        }
        else
        {
            LockNoPoint.SetActive(false);
        }

        remainPointLabel.text = "Point : " + GM.RemainMasteryPoint();
        ShowDesc(GM.Mastery_Point(CurrentType), MV[CurrentType],selected[CurrentType] , totalLv[CurrentType]);
    }

    //마스터리 정보 표시
    void ShowDesc(ObscuredInt[] lvs, Mastery_Value mastery_Value, int selected, int totaln)
    {
        // Draws one type's panel: every skill's level, the selected skill's details, the row locks
        // and whether the selected skill can still be upgraded.
        mastery_Value.init();
        //현재 마스터리 점수
        currentLv0.text = lvs[selected].ToString();
        //아이콘 변경
        currentIcon0.sprite = MV[CurrentType].icon[selected];

        //총 레벨 점수
        mastery_Value.totallvLabel.text = "Total Lv : " + totaln;
        //레벨 표시
        for (int i = 0; i < mastery_Value.lv.Length; i++)
        {
            mastery_Value.lv[i].text = lvs[i].ToString();
        }

        //스킬명 표시
        currentName0.text = mastery_Value.skillName[selected];
        //스킬 설명 표시
        currentDesc0.text = mastery_Value.skillDesc[selected];


        //light, lock 표시
        for (int i = 0; i < mastery_Value.sel.Length; i++)
        {
            mastery_Value.sel[i].SetActive(false);
            mastery_Value.sel0[i].SetActive(false);
        }

        mastery_Value.sel[selected].SetActive(true);
        mastery_Value.sel0[selected].SetActive(true);

        //전 마스터리 레벨 표시
        for (int i = 0; i < TotalLimitupside.Length; i++)
        {
            // For example, with a total of 7 the rows at thresholds 0 and 5 unlock, while the rows
            // at 10, 15 and 16 stay locked.
            if (totaln < TotalLimitupside[i])
            {
                mastery_Value.lvLock[i].SetActive(true);
            }
            else
            {
                mastery_Value.lvLock[i].SetActive(false);
            }
        }

        // The upgrade button hides once the selected skill reaches its LvLimit cap.
        if (lvs[selected] >= LvLimit[selected])
        {
            UpgradeBtn.SetActive(false);
        }
        else
        {
            UpgradeBtn.SetActive(true);
        }
        //잠금
        if (totaln < TotalLimit[selected])
        {
            Lock0.SetActive(true);
            locklv.text = "Total Lv : " + TotalLimit[selected];
        }
        else
        {
            Lock0.SetActive(false);
        }
    }

    public void Upgrade()
    {
        // All three conditions must hold: the skill is below its cap, the type's total meets the
        // skill's requirement, and a point is left. These are the same conditions ShowDesc
        // displays.
        if ((GM.Mastery_Point(CurrentType)[selected[CurrentType]] < LvLimit[selected[CurrentType]]) &&
            totalLv[CurrentType] >= TotalLimit[selected[CurrentType]] && GM.RemainMasteryPoint() > 0)
        {
            GM.Mastery_Point(CurrentType)[selected[CurrentType]]++;
            GM.BuffSound(0.5f);
        }

        // Raised even when nothing changed, so the panel always redraws.
        EventManager.TriggerEvent(MyEvent.Mastery_Update);
    }

    public void Select0(int n)
    {
        Select(0, n);
    }

    public void Select1(int n)
    {
        Select(1, n);
    }

    public void Select2(int n)
    {
        Select(2, n);
    }

    /// <summary>
    /// Switches to the given type and selects skill n within it; the redraw arrives through
    /// Mastery_Update.
    /// </summary>
    void Select(int type, int n)
    {
        CurrentType = type;
        selected[type] = n;
        EventManager.TriggerEvent(MyEvent.Mastery_Update);
    }

    public void OpenTap(int n)
    {
        for (int i = 0; i < Taps.Length; i++)
        {
            Taps[i].SetActive(false);
        }
        // Opening a tab keeps the skill that type had selected before.
        CurrentType = n;
        Taps[n].SetActive(true);
        MasteryUpdate();
        GM.PopSound();
    }

    public void Close()
    {
        bg.DOKill();
        bg.DOFade(0f, .5f);
        popup.DOKill();
        popup.DOScale(0f, .5f).SetEase(Ease.InBack).OnComplete(() => gameObject.SetActive(false));
    }
}
