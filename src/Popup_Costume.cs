/*
 * Shows the costume popup, where the player sees owned helmets and tails and what is equipped, and
 * can spend 50 gems on a random draw. Awake caches the managers and opens both tabs. OnEnable
 * plays the open animation, rebuilds the view and subscribes ShowEq to CostumeUpdate; OnDisable
 * removes that subscription. A draw goes from GotchaHelmet or GotchaTail to OpenPop, which picks
 * an item by a grade roll, records it in GameManager's owned list and fills the result panel. One
 * second later pop2delay rebuilds the list, and the shared isdone flag blocks another draw until
 * then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using EZObjectPools;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Popup_Costume : MonoBehaviour
{
    public Image bg;
    public Transform popup;

    public GameObject[] Taps;
    public EZObjectPool cellpool1;
    public EZObjectPool cellpool2;
    public EZObjectPool cellpool3;
    public GameObject btn_helmet;
    public GameObject btn_tail;
    private GameManager GM;
    private MyCharacter MC;
    public Image helmet;
    public Image tail;
    public Image wp;

    public Image armor;
    public Image hood;

    /// <summary>
    /// Bonus text per grade; grades from Grade_helmet or Grade_Tail index this array, so they must
    /// stay in 0 to 4.
    /// </summary>
    string[] gradeBonus = {"+1%", "+3%", "+5%", "+7%", "+10%"};
    private UIManager UM;
    public GameObject pop;
    public Image p_head;
    public Image p_tail;
    public Text p_title;
    public Text p_desc;
    public GameObject p_h_obj;
    public GameObject p_t_obj;
    public GameObject pop2;
    public GameObject[] p_Stars;

    /// <summary>
    /// 0 lists helmets and 1 lists tails; ShowEq builds only the list for this value.
    /// </summary>
    public int CurrentTap;
    /// <summary>
    /// Kept in a field so StopListening gets the same delegate instance that StartListening
    /// registered.
    /// </summary>
    private UnityAction costume;
    /// <summary>
    /// Cells taken from the pools for the current list; ShowEq deactivates and clears them before
    /// building again.
    /// </summary>
    List<GameObject> helmetCells = new List<GameObject>();
    List<GameObject> tailCells = new List<GameObject>();
    private bool isdone;

    void Awake()
    {
        GM = GameManager.Instance;
        MC = FindObjectOfType<MyCharacter>();
        UM = FindObjectOfType<UIManager>();
        costume = () => ShowEq();


        // Tab 1 is opened first so that tab 0 is left selected; each call also plays the pop sound
        // and rebuilds the list.
        OpenTap(1);
        OpenTap(0);
    }

    // Use this for initialization
    void Start()
    {
    }

    void OnEnable()
    {
        // The weapon, armor and hood previews are refreshed only here, from MyCharacter's current
        // indices, and not by ShowEq.
        wp.sprite = MC.Eq_Weapons[MC.CurrentWeaponN];
        armor.sprite = MC.Eq_Armors[MC.CurrentArmorN];
        hood.sprite = MC.Eq_Hoods[MC.CurrentHoodN];
        //배경
        bg.DOKill();
        // The background snaps to transparent, then fades to 0.6 alpha over half a second.
        bg.DOFade(0f, 0f);
        bg.DOFade(0.6f, .5f);
        popup.DOKill();
        popup.localScale = Vector3.one;
        // From() tweens the scale up from 0 to the value just set, so the popup pops open with an
        // overshoot.
        popup.DOScale(0f, .5f).From().SetEase(Ease.OutBack);
        ShowEq();
        EventManager.StartListening(MyEvent.CostumeUpdate, costume);
        // Clears a draw lock left over if the popup was closed while a result was pending, since
        // the delay coroutine stops on deactivation.
        isdone = true;
    }


    void OnDisable()
    {
        EventManager.StopListening(MyEvent.CostumeUpdate, costume);
    }


    public void GotchaHelmet()
    {
        // Ignored while the result of a previous draw is still pending.
        if (isdone)
        {
            // Each draw costs 50 gems; with fewer, NoGem is raised and nothing is spent.
            if (GM.Gem >= 50)
            {
                GM.AddGem(-50);
                SA.Analytics.Google.Manager.Client.SendEventHit("보석 사용", "타입 : 헬멧 가챠", "환생 횟수 : " + GM.AscendNum);
                ThirdPartyManager.instance.SendEvent(TrackingEventType.BuyHelmet,"helmet");
                OpenPop(0);
            }
            else
            {
                EventManager.TriggerEvent(MyEvent.NoGem);
            }
        }
    }

    public void GotchaTail()
    {
        // Same flow as GotchaHelmet, but for tails and the BuyTail tracking event.
        if (isdone)
        {
            if (GM.Gem >= 50)
            {
                GM.AddGem(-50);
                SA.Analytics.Google.Manager.Client.SendEventHit("보석 사용", "타입 : 꼬리 가챠", "환생 횟수 : " + GM.AscendNum);
                ThirdPartyManager.instance.SendEvent(TrackingEventType.BuyTail,"tail");
                OpenPop(1);
            }
            else
            {
                EventManager.TriggerEvent(MyEvent.NoGem);
            }
        }
    }

    /// <summary>
    /// A type of 0 draws a helmet and 1 draws a tail; any other value shows an empty result panel
    /// with no stars.
    /// </summary>
    public void OpenPop(int type)
    {
        // Locks further draws and keeps the detail panel pop2 hidden until pop2delay runs.
        isdone = false;
        pop2.SetActive(false);
        pop.SetActive(true);
        p_h_obj.SetActive(false);
        p_t_obj.SetActive(false);
        for (int i = 0; i < p_Stars.Length; i++)
        {
            p_Stars[i].SetActive(false);
        }
        int n = 0;
        switch (type)
        {
            case 0:
                n = Result_helmet();
                // A duplicate is not added again, but its result is still shown and the gems are
                // kept.
                if (!GM.MyHelmets.Contains(n))
                {
                    GM.MyHelmets.Add(n);
                }
                else
                {
                    //꽝
                }

                // The number of stars is the grade plus one; for example, grade 2 lights
                // p_Stars[0] to p_Stars[2].
                for (int i = 0; i < GM.Grade_helmet[n] + 1; i++)
                {
                    p_Stars[i].SetActive(true);
                }
                p_h_obj.SetActive(true);
                p_head.sprite = MC.Eq_Helmet[n];
                // Item indices start at 1, so the localization key is offset by one; helmet 3 uses
                // cat_head_2.
                p_title.text = LocalizeManager.Instance.translate("cat_head_" + (n - 1));
                p_desc.text = LocalizeManager.Instance.translate("atk") + gradeBonus[GM.Grade_helmet[n]];
                break;
            case 1:
                n = Result_tail();
                if (!GM.MyTails.Contains(n))
                {
                    GM.MyTails.Add(n);
                }
                else
                {
                    //꽝
                    Debug.Log("꽝");
                }

                for (int i = 0; i < GM.Grade_Tail[n] + 1; i++)
                {
                    p_Stars[i].SetActive(true);
                }
                p_t_obj.SetActive(true);
                p_tail.sprite = MC.Eq_Tails[n];
                p_title.text = LocalizeManager.Instance.translate("cat_tail_" + (n - 1));
                p_desc.text = LocalizeManager.Instance.translate("def") + gradeBonus[GM.Grade_Tail[n]];
                break;
        }

        StartCoroutine(openpopdelay());
    }

    IEnumerator openpopdelay()
    {
        yield return new WaitForSeconds(1.0f);
        pop2delay();
    }

    /// <summary>
    /// Picks a grade first, then rerolls random helmets until one of that grade comes up. With
    /// Random.value in [0,1), a roll under 0.4 gives grade 0 (40%), under 0.7 gives 1 (30%), under
    /// 0.9 gives 2 (20%), under 0.98 gives 3 (8%), and anything else gives 4 (2%). For example, a
    /// roll of 0.85 gives grade 2.
    /// </summary>
    private int Result_helmet()
    {
        float ran = UnityEngine.Random.value;
        int pickedGrade = 0;
        if (ran < 0.4f)
        {
            pickedGrade = 0;
        }
        else if (ran < 0.7f)
        {
            pickedGrade = 1;
        }
        else if (ran < 0.9f)
        {
            pickedGrade = 2;
        }
        else if (ran < 0.98f)
        {
            pickedGrade = 3;
        }
        else
        {
            pickedGrade = 4;
        }

        int grade = 0;
        int result = 0;
        do
        {
            // The integer Range excludes its top, so index 0 is never drawn; with Length 11 the
            // result is 1 to 10.
            result = UnityEngine.Random.Range(1, GM.Grade_helmet.Length);
            grade = GM.Grade_helmet[result];
        } while (grade != pickedGrade);

        return result;
    }

    /// <summary>
    /// Same grade roll and reroll loop as Result_helmet, run over GM.Grade_Tail.
    /// </summary>
    private int Result_tail()
    {
        float ran = UnityEngine.Random.value;
        int pickedGrade = 0;
        if (ran < 0.4f)
        {
            pickedGrade = 0;
        }
        else if (ran < 0.7f)
        {
            pickedGrade = 1;
        }
        else if (ran < 0.9f)
        {
            pickedGrade = 2;
        }
        else if (ran < 0.98f)
        {
            pickedGrade = 3;
        }
        else
        {
            pickedGrade = 4;
        }

        int grade = 0;
        int result = 0;
        do
        {
            result = UnityEngine.Random.Range(1, GM.Grade_Tail.Length);
            grade = GM.Grade_Tail[result];
        } while (grade != pickedGrade);

        return result;
    }

    /// <summary>
    /// Runs after the one-second delay: it refreshes the list so the new item appears, shows the
    /// detail panel and allows another draw.
    /// </summary>
    private void pop2delay()
    {
        ShowEq();
        pop2.SetActive(true);
        isdone = true;
    }

    /// <summary>
    /// Rebuilds the owned list for CurrentTap from the pools, updates the equipped previews and
    /// hides each draw button once every item is owned.
    /// </summary>
    public void ShowEq()
    {
        for (int i = 0; i < helmetCells.Count; i++)
        {
            helmetCells[i].SetActive(false);
        }
        for (int i = 0; i < tailCells.Count; i++)
        {
            tailCells[i].SetActive(false);
        }
        helmetCells.Clear();
        tailCells.Clear();


        switch (CurrentTap)
        {
            case 0:
                for (int i = 0; i < GM.MyHelmets.Count; i++)
                {
                    GameObject go;
                    cellpool1.TryGetNextObject(Vector3.zero, Quaternion.identity, out go);
                    go.transform.localScale = Vector3.one;
                    go.SetActive(true);
                    // Each new cell moves to sibling index 1, so later cells go ahead of earlier
                    // ones and child 0 stays first.
                    go.transform.SetSiblingIndex(1);
                    go.GetComponent<CostumeCell>().Init(0, GM.MyHelmets[i]);
                    helmetCells.Add(go);
                }
                break;
            case 1:
                for (int i = 0; i < GM.MyTails.Count; i++)
                {
                    GameObject go;
                    cellpool2.TryGetNextObject(Vector3.zero, Quaternion.identity, out go);
                    go.transform.localScale = Vector3.one;
                    go.SetActive(true);
                    go.transform.SetSiblingIndex(1);
                    go.GetComponent<CostumeCell>().Init(1, GM.MyTails[i]);
                    tailCells.Add(go);
                }
                break;
        }

        // A value of 0 means nothing is equipped and hides the preview; any other value indexes
        // Eq_Helmet directly.
        if (GM.Helmet > 0)
        {
            helmet.enabled = true;
            helmet.sprite = MC.Eq_Helmet[GM.Helmet];
        }
        else
        {
            helmet.enabled = false;
        }

        if (GM.Tail > 0)
        {
            tail.enabled = true;
            tail.sprite = MC.Eq_Tails[GM.Tail];
        }
        else
        {
            tail.enabled = false;
        }


        // Index 0 is not an item, so Length - 1 counts the helmets; for example, Length 11 with 10
        // owned hides the draw button.
        if (MC.Eq_Helmet.Length - 1 <= GM.MyHelmets.Count)
        {
            btn_helmet.SetActive(false);
        }
        else
        {
            btn_helmet.SetActive(true);
        }

        if (MC.Eq_Tails.Length - 1 <= GM.MyTails.Count)
        {
            btn_tail.SetActive(false);
        }
        else
        {
            btn_tail.SetActive(true);
        }
    }

    /// <summary>
    /// Deactivates every object the pool holds, then initialises one cell per entry in data with
    /// Type, without tracking the cells in a list.
    /// </summary>
    void ReShow(List<ObscuredInt> data, int Type, EZObjectPool pool)
    {
        if (pool.ObjectList.Count > 0)
        {
            for (int i = 0; i < pool.ObjectList.Count; i++)
            {
                pool.ObjectList[i].SetActive(false);
            }
        }
        for (int i = 0; i < data.Count; i++)
        {
            GameObject go;
            pool.TryGetNextObject(Vector3.zero, Quaternion.identity, out go);
            go.transform.localScale = Vector3.one;
            go.SetActive(true);
            go.transform.SetSiblingIndex(1);
            go.GetComponent<CostumeCell>().Init(Type, data[i]);
        }
    }

    /// <summary>
    /// Shows only the tab object at n; n must be a valid index into Taps.
    /// </summary>
    public void OpenTap(int n)
    {
        CurrentTap = n;
        for (int i = 0; i < Taps.Length; i++)
        {
            Taps[i].SetActive(false);
        }
        Taps[n].SetActive(true);
        GM.PopSound();
        ShowEq();
    }

    /// <summary>
    /// Shrinks and fades the popup over half a second, then deactivates it, which runs OnDisable.
    /// </summary>
    public void Close()
    {
        bg.DOKill();
        bg.DOFade(0f, .5f);
        popup.DOKill();
        popup.DOScale(0f, .5f).SetEase(Ease.InBack).OnComplete(() => gameObject.SetActive(false));
    }
}
