/*
 * One shop row for the pet at index PetNum, which indexes every array here and so must be 0 to 9.
 * Init shows buy if the pet is not owned in GM.BuyPets, otherwise unequip when GM.Pets marks it
 * equipped and equip when not. Buy and Equip change GM and raise PetUpdate, which enabled cells
 * listen for to re-run Init.
 */
using UnityEngine;
using UnityEngine.UI;

public class PetCell : MonoBehaviour
{
    public int PetNum;
    public Text Title;
    public Text Desc;
    GameManager GM;
    public GameObject eqbtn;
    public GameObject uneqbtn; 
    public GameObject buybtn;

    UnityEngine.Events.UnityAction petup;

    string[] descs = new string[] { "getcoin", "reconnect_reward", "flee", "stun", "crit", "slow","atkspeed","cooltime", "vamp", "critdmg" };
    string[] descs2 = new string[] { "+3%", "+3%", "+3%", "+3%", "+3%", "+5%", "+5%", "-5%", "+10%", "+15%" };

    /// <summary>
    /// Gem price per pet, rising in pairs: pets 0 and 1 cost 150, pets 8 and 9 cost 3000.
    /// </summary>
    int[] price = new int[] { 150, 150, 300,300, 600,600, 1500,1500, 3000,3000 };  

    private void Awake()
    {
        GM = GameManager.Instance;
        // Stored once so the same delegate goes to StartListening and StopListening.
        petup = new UnityEngine.Events.UnityAction(Init);
    }

    private void OnEnable()
    {
        Title.text = LocalizeManager.Instance.translate("pet_" + PetNum);
        Desc.text = LocalizeManager.Instance.translate(descs[PetNum]) + descs2[PetNum];

        Init();
        EventManager.StartListening(MyEvent.PetUpdate, petup);
    }

    private void OnDisable()
    {
        EventManager.StopListening(MyEvent.PetUpdate, petup);
    }

    void Init()
    {
        if (!GM.BuyPets[PetNum])
        {
            buybtn.SetActive(true);
            eqbtn.SetActive(false);
            uneqbtn.SetActive(false);
        }
        else
        {
            buybtn.SetActive(false);
            if (GM.Pets[PetNum])
            {
                eqbtn.SetActive(false);
                uneqbtn.SetActive(true);
            }
            else
            {
                eqbtn.SetActive(true);
                uneqbtn.SetActive(false);
            }
        }
    }

    public void Buy()
    {
        if (GM.Gem >= price[PetNum])
        {
            // Ownership is set before the event so refreshed cells already see the pet as bought.
            GM.BuyPets[PetNum] = true;
            GM.AddGem(-price[PetNum]);
            EventManager.TriggerEvent(MyEvent.PetUpdate);

            SA.Analytics.Google.Manager.Client.SendEventHit("보석 사용", "타입 : 펫 구매", "환생 횟수 : " + GM.AscendNum, PetNum);

            ThirdPartyManager.instance.SendEvent(TrackingEventType.BuyPet, PetNum.ToString()); //특정 동작에 사용
        }
        else
        {
            EventManager.TriggerEvent(MyEvent.NoGem);
        }
    }

    public void Equip(bool yes)
    {
        GM.Pets[PetNum] = yes;
        EventManager.TriggerEvent(MyEvent.PetUpdate);
    }
}
