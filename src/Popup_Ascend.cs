/*
 * Ascension popup with two parts. From floor 20 on, LateUpdate shows the ascend reward from
 * GM.AscendFish for the current floor and for the next multiple of ten. It also shows a lock panel
 * while the character is dead, waiting or lifting. The popup sells four permanent upgrades
 * (attack, skill, armor and coin) paid in Fish at fifty times the next level. After each attempt
 * ShowCatUpgrade refreshes the labels and calls GM.SetMonStatus and GM.statusInit.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class Popup_Ascend : MonoBehaviour
{
    public Image bg;
    public Transform popup;
       
    GameManager GM;
        
    public Text currentReward;
    public Text NextReward;
    public Text CurrentF;
    public Text NextF;

    public GameObject Ascendpop;

    public GameObject[] upFx;
    public Text[] currentUp;
    public Text[] currentCost;
    public Text[] catupLabel;
    public GameObject lockpanel;

    MyCharacter MC;
    private void Awake()
    {
        GM = GameManager.Instance;
        MC = FindObjectOfType<MyCharacter>();
    }

    private void OnEnable()
    {
        bg.DOKill();
        bg.DOFade(0f, 0f);
        bg.DOFade(0.6f, 0.5f);

        popup.DOKill();
        popup.localScale = Vector3.one;
        popup.DOScale(0, 0.5f).From().SetEase(Ease.OutBack);

        // Effects left on from a previous opening are cleared so they only play after a purchase.
        for(int i=0;i< upFx.Length; i++)
        {
            upFx[i].SetActive(false);
        }

        ShowCatUpgrade();
    }

    private void OnDisable()
    {
    }


    /// <summary>
    /// type 0 to 3 selects the upgrade; other values buy nothing but still refresh the labels.
    /// </summary>
    public void CatUpgrade(int type)
    {
        switch (type)
        {
            case 0:
                if (GM.Fish >= Cost(GM.Ascend_Atk_Lv))
                {
                    // Cost is taken from the level before the increment, so buying level 1 costs
                    // 50.
                    GM.AddFish(-Cost(GM.Ascend_Atk_Lv));
                    GM.Ascend_Atk_Lv+=1;
                    // Each successful purchase plays the buff sound and the matching upgrade
                    // effect, then sends a Google Analytics event tagged with the ascend count and
                    // value 1.
                    GM.BuffSound(0.5f);
                    Fx(0);

                    SA.Analytics.Google.Manager.Client.SendEventHit("환생 코인 사용", "타입 : 공격력 업그레이드", "환생 횟수 : " + GM.AscendNum, 1);
                }
                break;
            case 1:
                if (GM.Fish >= Cost(GM.Ascend_Skill_Lv))
                {
                    GM.AddFish(-Cost(GM.Ascend_Skill_Lv));
                    GM.Ascend_Skill_Lv+=1;
                    GM.BuffSound(0.5f);
                    Fx(1);
                    SA.Analytics.Google.Manager.Client.SendEventHit("환생 코인 사용", "타입 : 스킬 업그레이드", "환생 횟수 : " + GM.AscendNum, 1);
                }
                break;
            case 2:
                if (GM.Fish >= Cost(GM.Ascend_Armor_Lv))
                {
                    GM.AddFish(-Cost(GM.Ascend_Armor_Lv));
                    GM.Ascend_Armor_Lv+=1;
                    GM.BuffSound(0.5f);
                    Fx(2);
                    SA.Analytics.Google.Manager.Client.SendEventHit("환생 코인 사용", "타입 : 방어력 업그레이드", "환생 횟수 : " + GM.AscendNum, 1);
                }
                break;
            case 3:
                if (GM.Fish >= Cost(GM.Ascend_Coin_Lv))
                {
                    GM.AddFish(-Cost(GM.Ascend_Coin_Lv));
                    GM.Ascend_Coin_Lv+=1;
                    GM.BuffSound(0.5f);
                    Fx(3);
                    SA.Analytics.Google.Manager.Client.SendEventHit("환생 코인 사용", "타입 : 코인획득 업그레이드", "환생 횟수 : " + GM.AscendNum, 1);
                }
                break;

        }
        ShowCatUpgrade();
    }


    private void Fx(int type)
    {
        // Turning it off first makes an already active effect go through enabling again, so a
        // repeat purchase replays it.
        upFx[type].SetActive(false);
        upFx[type].SetActive(true);
    }

    private void ShowCatUpgrade()
    {
        // Attack, skill and armor show 10% per level and coin shows 50%: level 3 shows +30% and
        // +150% respectively.
        currentUp[0].text = "+" + ScottGarland.BigInteger.ChangeMoney(GM.Ascend_Atk_Lv * 10) + "%";
        currentUp[1].text = "+" + ScottGarland.BigInteger.ChangeMoney(GM.Ascend_Skill_Lv * 10) + "%";
        currentUp[2].text = "+" + ScottGarland.BigInteger.ChangeMoney(GM.Ascend_Armor_Lv * 10) + "%";
        currentUp[3].text = "+" + ScottGarland.BigInteger.ChangeMoney(GM.Ascend_Coin_Lv * 50) + "%";

        currentCost[0].text = ScottGarland.BigInteger.ChangeMoney(Cost(GM.Ascend_Atk_Lv));
        currentCost[1].text = ScottGarland.BigInteger.ChangeMoney(Cost(GM.Ascend_Skill_Lv));
        currentCost[2].text = ScottGarland.BigInteger.ChangeMoney(Cost(GM.Ascend_Armor_Lv));
        currentCost[3].text = ScottGarland.BigInteger.ChangeMoney(Cost(GM.Ascend_Coin_Lv));

        catupLabel[0].text = "Lv." + GM.Ascend_Atk_Lv;
        catupLabel[1].text = "Lv." + GM.Ascend_Skill_Lv;
        catupLabel[2].text = "Lv." + GM.Ascend_Armor_Lv;
        catupLabel[3].text = "Lv." + GM.Ascend_Coin_Lv;
        // Runs on every refresh, including on opening and after failed purchases.
        GM.SetMonStatus();
        GM.statusInit();
    }


    /// <summary>
    /// Kept as a BigInteger so Cost multiplies as BigInteger and feeds ChangeMoney directly.
    /// </summary>
    ScottGarland.BigInteger costPerLevel = new ScottGarland.BigInteger(50);
    private ScottGarland.BigInteger Cost(int lv)
    {
        // Level 0 costs 50 Fish, level 4 costs 250.
        return (lv+1) *costPerLevel;
    }

    public void Close()
    {
        bg.DOKill();
        bg.DOFade(0f, 0.5f);

        popup.DOKill();
        popup.DOScale(0, 0.5f).OnComplete(()=> { gameObject.SetActive(false); }).SetEase(Ease.InBack);
    }

    private void LateUpdate()
    {
        if (GM.Floor < 20)
        {
            Ascendpop.SetActive(false);
        }
        else
        {
            Ascendpop.SetActive(true);
            int current = GM.Floor;
            CurrentF.text = (current) + "F";
            NextF.text = next(current) + "F " + LocalizeManager.Instance.translate("ascend_reward");

            string bCur = string.Empty;
            string bNext = string.Empty;
            // When GM.Mastery_Point(2)[2] is positive, the difference between AscendFish(true) and
            // AscendFish(false) is appended as a + bonus.
            if (GM.Mastery_Point(2)[2] > 0)
            {
                bCur = " + "+ (GM.AscendFish(true, current) - GM.AscendFish(false, current));
                bNext = " + "+ (GM.AscendFish(true, next(current)) - GM.AscendFish(false, next(current)));
            }
            currentReward.text = GM.AscendFish(false, current) + bCur;
            NextReward.text = GM.AscendFish(false, next(current)) + bNext;


            if (MC.isDead || MC.isWait || MC.isLifting)
            {
                lockpanel.SetActive(true);
            }
            else
            {
                lockpanel.SetActive(false);
            }
        }
    }

    private int next(int n)
    {
        // Rounds down to a multiple of ten and adds ten: 37 gives 40, and 40 gives 50, not 40.
        return ((int)(n * 0.1f) + 1) * 10;
    }
}
