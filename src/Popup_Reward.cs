/*
 * Shows a reward popup of one of three kinds set by Init: type 0 gives coins worth MonCoin × 100,
 * type 1 gives one can, and type 2 gives 3 to 10 gems. ShowVideo requests an ad, and when
 * RewardVideoDone is raised, GetReward pays the full reward after the close animation. Closing
 * without it pays MonCoin × 10 coins instead. The listener is registered only while the popup is
 * enabled.
 */
using DG.Tweening;
using ScottGarland;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Popup_Reward : MonoBehaviour
{
    public Image bg;
    public Transform popup;
	
    private GameManager GM;
    private MyCharacter MC;
    
    private GetCoin getCoin;
    private HUDGen HG;

    private Transform myT;

    public GameObject[] rewardtype;

    public Text coinLabel;
    public Text gemLabel;

    private UnityAction getRe;
    /// <summary>
    /// Gem amount rolled by Init for type 2 and paid out by GetReward.
    /// </summary>
    private int gem;

    private int currentType;

    private bool isdone;

    // Use this for initialization
    void Awake ()
    {
        myT = transform;
        GM = GameManager.Instance;
        MC = FindObjectOfType<MyCharacter>();
        getCoin = FindObjectOfType<GetCoin>();
	    HG = FindObjectOfType<HUDGen>();
	    getRe = () => GetReward();
    }

    void OnEnable()
    {
        bg.DOKill();
        bg.DOFade(0f, 0f);
        bg.DOFade(0.6f, .5f);
        popup.DOKill();
        popup.localScale = Vector3.one;
        popup.DOScale(0f, .5f).From().SetEase(Ease.OutBack);
        // Reset on each opening so the video can be requested once per showing.
        isdone = false;
        
        EventManager.StartListening(MyEvent.RewardVideoDone, getRe);
    }
    void OnDisable()
    {
        EventManager.StopListening(MyEvent.RewardVideoDone, getRe);
    }

    public void Init(int type)
    {
        currentType = type;
        for (int i = 0; i < rewardtype.Length; i++)
        {
            rewardtype[i].SetActive(false);
        }
        rewardtype[type].SetActive(true);
        switch (type)
        {
            case 0:
                coinLabel.text = BigInteger.ChangeMoney(GM.MonCoin*100);
                break;
            case 1:
                //보상 없음
                break;
            case 2:
                // The integer Range excludes 11, so the roll is 3 to 10 gems.
                gem = Random.Range(3, 11);
                gemLabel.text = gem.ToString();
                break;
        }
    }

    public void ShowVideo()
    {
        // Blocks repeated ad requests from extra taps; only OnEnable clears the flag.
        if (!isdone)
        {
            isdone = true;
            ThirdPartyManager.instance.ShowVideoAds(RewardType.boss);
        }
    }


    public void GetReward()
    {
        bg.DOKill();
        bg.DOFade(0f, .5f);
        popup.DOKill();
        popup.DOScale(0f, .5f).SetEase(Ease.InBack).OnComplete(() =>
        {
            switch (currentType)
            {
                case 0:
                    // The coin amount is recomputed from the current MonCoin rather than taken
                    // from Init.
                    getCoin.GenCoin(myT.position, Random.Range(5, 10), GM.MonCoin*100);
                    HG.GenHUD(GM.MonCoin*100, myT.position, HudType.COIN);
                    break;
                case 1:
                    GM.AddCan(1);
                    break;
                case 2:
                    GM.AddGem(gem);
                    break;
            }
            gameObject.SetActive(false);
        });
    }

    public void Close()
    {
        bg.DOKill();
        bg.DOFade(0f, .5f);
        popup.DOKill();
        popup.DOScale(0f, .5f).SetEase(Ease.InBack).OnComplete(() =>
        {
            // Pays MonCoin × 10 coins whatever the reward type.
            getminorReward();
            gameObject.SetActive(false);
        }
        );
    }

    void getminorReward()
    {
        getCoin.GenCoin(myT.position, Random.Range(5, 10), GM.MonCoin*10);
        HG.GenHUD(GM.MonCoin*10, myT.position, HudType.COIN);
    }
}
