/*
 * Shows a coin reward on reconnect. Init sets the amount when the popup opens, and GetReward
 * closes the popup and, once the shrink finishes, spawns coins and a HUD number for that amount.
 */
using DG.Tweening;
using ScottGarland;
using UnityEngine;
using UnityEngine.UI;

public class Popup_Reconnect : MonoBehaviour {
    public Image bg;
    public Transform popup;
	
    private GameManager GM;
    private MyCharacter MC;
    
    private GetCoin getCoin;
    private HUDGen HG;

    private Transform myT;

    public Text coinLabel;

    public GameObject btn;

    private BigInteger reward;
	// Use this for initialization
	void Awake () {
        myT = transform;
        GM = GameManager.Instance;
        MC = FindObjectOfType<MyCharacter>();
        getCoin = FindObjectOfType<GetCoin>();
        HG = FindObjectOfType<HUDGen>();
	}

    void OnEnable()
    {
        bg.DOKill();
        bg.DOFade(0f, 0f);
        bg.DOFade(0.6f, .5f);
        popup.DOKill();
        popup.localScale = Vector3.one;
        popup.DOScale(0f, .5f).From().SetEase(Ease.OutBack);
        btn.SetActive(true);
        Init();
    }

    public void Init()
    {
        var bonus = GM.m_value(2, 3);
        float petBonus = 0f;
        // Owning pet 1 adds a 3% bonus.
        if (GM.Pets[1])
        {
            petBonus = 0.03f;
        }
        // For example, ReRewardT 1000 with bonus 0.1 and pet 1 owned gives 1000 × 1.13 × 0.02 =
        // 22.6, truncated to 22 units, so the reward is MonCoin × 22.
        int coinUnits = (int)(GM.ReRewardT * (1 + bonus + petBonus)*0.02f);
        reward = GM.MonCoin * coinUnits;
        coinLabel.text = BigInteger.ChangeMoney(reward);
    }

    public void GetReward()
    {
        // Hiding the button first stops a second press during the close tween; OnEnable shows it
        // again.
        btn.SetActive(false);
        bg.DOKill();
        bg.DOFade(0f, .5f);
        popup.DOKill();
        popup.DOScale(0f, .5f).SetEase(Ease.InBack).OnComplete(() =>
        {
            // The integer Range excludes 10, so 5 to 9 coins are requested.
            getCoin.GenCoin(myT.position, Random.Range(5, 10),reward);
            HG.GenHUD(reward, myT.position, HudType.COIN);
            gameObject.SetActive(false);
        });
    }
}
