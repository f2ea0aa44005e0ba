/*
 * Drives the main game HUD. Awake caches the scene objects and builds the handler delegates;
 * OnEnable subscribes them to EventManager events, and OnDisable removes them. The handlers
 * refresh the coin, gem, fish, floor, kill and experience displays. Kill updates also move
 * GM.Battle between Normal, BeforeBoss and Boss, and a cleared floor raises NextFloor. Each frame,
 * LateUpdate runs the tutorial state machine keyed on GM.Tutoprogress, then refreshes the boss
 * gauge, buff timers, badges, battery icon and the CPTime countdown. Before each new tween on a
 * panel, the code calls DOKill so repeated calls don't stack animations.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using ScottGarland;
using CodeStage.AntiCheat.ObscuredTypes;

public class UIManager : MonoBehaviour
{
	public RectTransform bottomPanel;
	public CanvasScaler canvasScale;
	public Fps fps;
	/// <summary>
	/// Anchored Y that ShowUI slides the top panel back to.
	/// </summary>
	float y;

	//Events
	private UnityAction rereward;
	/// <summary>
	/// Awake assigns these handlers, and OnEnable and OnDisable reuse them, so subscribe and
	/// unsubscribe pass the same delegates.
	/// </summary>
	private UnityAction nogem;
	private UnityAction nocan;
	private UnityAction updateRes;
	private UnityAction updateCoin;
	private UnityAction updateKill;
	private UnityAction updateExp;

	[Header ("Labels")]
	public Text CoinLabel;
	public Text GemLabel;
	public Text FishLabel;
	public Text CurrentFloor;
	public Text RemainKill;

	public AudioSource audios;
	public AudioClip coin;
	public AudioClip Clear;

	public Transform coinObj;
	public Image coinImg;

	public Transform ExpObj;
	public Image ExpImg;

	GameManager GM;
	MyCharacter MC;

	//character info
	public Text CharacterLvLabel;
	public Image ChaLvGage;

	// enemy info
	public GameObject NormalMob;
	public GameObject BossButton;
	public GameObject BossHP;
	public Text bossType;
	public GameObject RemainPointObj;
	public GameObject StorePanel;

	Generator GR;
    public GameObject blockPanel;
    public GameObject lvMax;
    public GameObject vip;
    public GameObject[] sideBuffs;
    public Text[] sidebuffT;
    /// <summary>
    /// Seconds accumulated while CPShowObj is hidden, with time scale divided out; at 300 the
    /// object is shown and the count stops until ShowCP resets it.
    /// </summary>
    public float CPTime;

    public GameObject gift1;
    public GameObject gift2;

    GetCoin getCoin;
    HUDGen HG;

    public GameObject NewAch;
    public GameObject tuto;
    public RectTransform tutocat;
    public Text tutoTalk;
    public Transform talkbubble;
    public Transform[] tutotarget;
    public RectTransform Pointer;

    public GameObject rereObj;
    public GameObject DailyReward;

    /// <summary>
    /// Experience ratio from the previous ExpUpdate, used to detect that the bar wrapped past a
    /// level.
    /// </summary>
    float nhbefore;

    public Transform upicon;

    /// <summary>
    /// True while the upgrade icon's bounce loop is running, so LabelUpdate starts that loop only
    /// once.
    /// </summary>
    bool iscanup;

    public bool isUpgradeOpen;

    public Transform CamMom;
    public RectTransform upgradeMenu;
    public RectTransform loadingCat;

    public GameObject backDown;

    public RectTransform toppanel;
    public RectTransform bottompanel;

    public GameObject savePanel;
    public GameObject saveIcon;


    public Image battery;
    float batteryLevel;
    bool b2;

    public Image BossGage;
    /// <summary>
    /// Sum of boss health values gathered in LateUpdate.
    /// </summary>
    float bosshp;
    /// <summary>
    /// Average boss health that the boss gauge eases toward.
    /// </summary>
    float h2;

    public GameObject CPShowObj;

    public GameObject Panel_Reward;
    public Popup_Reward PR;

    public GameObject skipadsIcon;

    float tutoT;
	void OnEnable()
	{
        // Tall screens lean the scaler toward width. For example, 2340x1080 gives 2.17, so the
        // match is 0.4, while 1920x1080 gives 1.78, so the match is 1 (full height).
        float ratio = (float)Screen.height / Screen.width;

        if (ratio >= 2) 
        {
            canvasScale.matchWidthOrHeight = 0.4f;
        }
        
        else 
        {
            canvasScale.matchWidthOrHeight = 1;
        }


		// Unity runs Awake before OnEnable on the same object, so the delegates are already
		// assigned here.
		EventManager.StartListening (MyEvent.UpdateCoin, updateCoin);
		EventManager.StartListening (MyEvent.MonDead, updateKill);
		EventManager.StartListening (MyEvent.ExpUpdate, updateExp);
		EventManager.StartListening (MyEvent.UpdateRes, updateRes);
        EventManager.StartListening(MyEvent.NoGem, nogem);
        EventManager.StartListening(MyEvent.NoCan, nocan);
        EventManager.StartListening(MyEvent.ReReward, rereward);
	}
	void OnDisable()
	{
        EventManager.StopListening(MyEvent.UpdateCoin, updateCoin);
		EventManager.StopListening (MyEvent.MonDead, updateKill);
		EventManager.StopListening (MyEvent.ExpUpdate, updateExp);
		EventManager.StopListening (MyEvent.UpdateRes, updateRes);
        EventManager.StopListening(MyEvent.NoGem, nogem);
        EventManager.StopListening(MyEvent.NoCan, nocan);
        EventManager.StopListening(MyEvent.ReReward, rereward);
	}

	void Awake()
	{
		// Caches the singleton and scene objects that the handlers and LateUpdate read every
		// frame.
		GM = GameManager.Instance;
		MC = FindObjectOfType<MyCharacter> ();
		GR = FindObjectOfType<Generator> ();
        getCoin = FindObjectOfType<GetCoin>();
        HG = FindObjectOfType<HUDGen>();
		updateCoin = LabelUpdate;
		updateKill = KillFloorUpdate;
		updateExp = ExpUpdate;
		updateRes = ShowMyResource;
        nogem = OpenGemStore;
        nocan = OpenCanStore;
        rereward = OpenRereward;
		// Hides the mastery badge and battle buttons until LateUpdate and ShowBossBtn decide what
		// to show.
		RemainPointObj.SetActive (false);
		CloseBtns ();
	}

	// Use this for initialization
	void Start () {
        CPTime = 0;
        CPShowObj.SetActive(false);
        SetFps();
        
        isUpgradeOpen = false;
        upgradeMenu.DOKill();
        // A zero-duration tween snaps the upgrade menu and camera to their closed positions at
        // once.
        upgradeMenu.DOLocalMoveY(0, 0);
        CamMom.DOKill();
        CamMom.DOLocalMoveY(0, 0);
        backDown.SetActive(false);

        //튜토 종료여부확인
        if (GM.Tutoprogress != 0) 
        {
            // Any nonzero progress at startup marks the tutorial finished, so a tutorial stopped
            // partway is not resumed on the next launch.
            GM.TutoComplete = true;
        }

        if (GM.TutoComplete) {
            dailyCheck();
             
        }
	}

    public void ShowLeaderboard() {
        ThirdPartyManager.instance.ShowLeaderboard();
    }

	public void AddTutoNum() {
        GM.Tutoprogress += 1;
    }

    public void ShowTutoCat()
    {
        // The tutorial button stays disabled until the bubble finishes. The cat jumps to x 1000
        // and slides in over 1 s; the bubble grows after a 1 s delay over 0.5 s, so input returns
        // after about 1.5 s.
        tuto.GetComponent<Button>().interactable = false;

        tuto.SetActive(true);
        tutocat.DOKill();
        tutocat.DOAnchorPosX(1000, 0);
        tutocat.DOAnchorPosX(0, 1).SetEase(Ease.OutBack);

        talkbubble.DOKill();
        talkbubble.localScale = Vector3.zero;
        talkbubble.DOScale(Vector3.one, 0.5f).SetDelay(1).SetEase(Ease.OutBack).OnComplete(()=>{
            tuto.GetComponent<Button>().interactable = true;
        });
    }

    public void HideTutoCat()
    {
        tuto.GetComponent<Button>().interactable = false;

        talkbubble.DOKill();
        talkbubble.localScale = Vector3.one;
        talkbubble.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack);
        tutocat.DOKill();
        // The panel is deactivated only when the slide-out completes, so the exit animation stays
        // visible.
        tutocat.DOAnchorPosX(1000, 0.5f).SetEase(Ease.InBack).OnComplete(()=>{
            tuto.SetActive(false);
        });
    }

    public void ShowPointer(Transform target)
    {
        Pointer.gameObject.SetActive(true);
        // Copies the target's world position, so the pointer overlays that transform.
        Pointer.transform.position = target.position;
    }

    public void HidePointer()
    {
        Pointer.gameObject.SetActive(false);
    }

    void OpenRereward()
    {
        rereObj.SetActive(true);
    }

    void dailyCheck() 
    {
        //마지막으로 접속한 날짜가 지금 날짜와 다르면
        if (GM.isNewDay()) 
        {
            DailyReward.SetActive(true);
        }
        else 
        {
            DailyReward.SetActive(false);
        }
    }
	/// <summary>
	/// Pulls every displayed value from GM at once and turns off multi-touch for the session.
	/// </summary>
	public void Init()
	{
		ShowMyResource();
		CurrentFloor.text = GM.Floor + "F";
		RemainKill.text = MC.remainEnemyN.ToString ();


		ExpUpdate ();
        gift1.SetActive(GM.Gift1);
        gift2.SetActive(GM.Gift2);
        Input.multiTouchEnabled = false;
	}

    void OpenGemStore()
    {
        StorePanel.SetActive(true);
        // Opens the store on tab index 2; OpenCanStore below uses index 1.
        StorePanel.GetComponent<Popup_Store>().OpenTap(2);
    }
    void OpenCanStore()
    {
        StorePanel.SetActive(true);
        StorePanel.GetComponent<Popup_Store>().OpenTap(1);
    }

	public void ShowBossBtn()
	{
		NormalMob.transform.DOKill();
		BossButton.transform.DOKill ();
		// A Boss state found here is turned back into BeforeBoss, so a running fight returns to
		// the boss-button stage.
		if (GM.Battle.Equals (BattleStatus.Boss)) 
		{
			GM.Battle = BattleStatus.BeforeBoss;
			NormalMob.SetActive (false);
			BossButton.SetActive (true);
			BossButton.transform.DOScale (0, 0.5f).From ().SetEase (Ease.OutBack);
			BossHP.SetActive (false);
		} 
		else if (GM.Battle.Equals (BattleStatus.BeforeBoss)) 
		{
			NormalMob.SetActive (false);
			BossButton.SetActive (true);
			BossButton.transform.DOScale (0, 0.5f).From ().SetEase (Ease.OutBack);
			BossHP.SetActive (false);
		}
		else if (GM.Battle.Equals (BattleStatus.Normal)) 
		{
			// From() grows the button from scale 0 up to its current scale.
			NormalMob.transform.DOScale (0, 0.5f).From ().SetEase (Ease.OutBack);
			NormalMob.SetActive (true);
			BossButton.SetActive (false);
			BossHP.SetActive (false);
		}
	}

	public void CloseBtns()
	{
		NormalMob.SetActive (false);
		BossButton.SetActive (false);
		BossHP.SetActive (false);
	}

	void KillFloorUpdate()
	{
		CurrentFloor.text = GM.Floor + "F";

		if (GM.Battle.Equals (BattleStatus.Normal)) 
		{
			// Each kill lowers the remaining count, and the count is clamped at zero.
			MC.remainEnemyN--;

			if (MC.remainEnemyN <= 0)
				MC.remainEnemyN = 0;
			
			RemainKill.text = MC.remainEnemyN.ToString ();

			if (MC.remainEnemyN <= 0) 
			{
				// Floors ending in 3, 6 or 9 lead to a boss; for example, floor 13 gives 3, so a
				// boss comes, and floor 20 gives 0, so the game moves on. After a failed boss,
				// GM.isFail routes to the waiting boss button instead of an automatic fight.
				int mod = GM.Floor % 10;
				if (mod.Equals (3) || mod.Equals (6) || mod.Equals (9)) 
				{
					if(!GM.isFail)
                        GenBoss ();
                    else
                        BeforeBoss();
				} 
				else 
				{
					goNext ();
				}
			}
		} 
		else if (GM.Battle.Equals (BattleStatus.Boss)) 
		{
			// The boss floor clears only when the generator's enemy list is empty. MapType cycles
			// from 0 to 9, so 9 plus 1 wraps to 0. The first gift is always granted, and the
			// second has a 10% chance.
			if (GR.Enemys.Count <= 0)
            {
                GM.MapType += 1;
                if (GM.MapType > 9)
                {
                    GM.MapType = 0;
                }
                audios.PlayOneShot(Clear, 1);
                GM.isFail = false;
				goNext ();
                
                gift1.SetActive(true);
                GM.Gift1 = true;

                if (Random.value < 0.1f) {
                    gift2.SetActive(true);
                    GM.Gift2 = true;
                }
			}
		}
	}

    void BeforeBoss()
    {
        GM.Battle = BattleStatus.BeforeBoss;
        NormalMob.SetActive(false);
        BossButton.SetActive(true);
        BossButton.transform.DOScale(0, 0.5f).From().SetEase(Ease.OutBack);
        BossHP.SetActive(false);
        MC.remainEnemyN = 1;
    }

	public void GenBoss()
	{
		// Skipped while the character is lifting, waiting or dead; GM.Battle then stays unchanged.
		if (MC.isLifting || MC.isWait || MC.isDead)
			return;
        
        // The gauge starts empty, and LateUpdate eases it toward the bosses' average health.
        BossGage.fillAmount = 0;
		GM.Battle = BattleStatus.Boss;
        // The int overload of Random.Range excludes its upper bound, so one of the four values 0
        // to 3 is cast to BossSkill.
        GM.BossSkill = (BossSkill)Random.Range(0, 4);

		NormalMob.SetActive (false);
		BossButton.SetActive (false);
		BossHP.SetActive (true);

        bossType.text = "BOSS (" + GM.BossSkill + ")";
		BossHP.transform.DOKill ();
		BossHP.transform.DOScale (0, 0.5f).From ().SetEase (Ease.OutBack);
		MC.StartBoss ();
	}

	void goNext()
	{
		// Returns to Normal and refills health before NextFloor fires, so listeners see the new
		// state.
		GM.Battle = BattleStatus.Normal;
		GM.FullHP ();
		
		EventManager.TriggerEvent (MyEvent.NextFloor);
	}

	void ExpUpdate ()
	{
        ExpObj.DOKill();
		ExpObj.localScale = Vector3.one;
		ExpObj.DOScale (Vector3.one * 1.6f, 0.5f);
        ExpImg.DOKill();
		ExpImg.DOFade (1, 0);
		ExpImg.DOFade (0, 0.5f);

		// Fraction of the level already filled, as current experience over the amount needed for
		// the next level.
		float nh = BigInteger.FloatDivde(GM.CharacterExpCurrent, GM.CharacterExpToNext);
		
        ChaLvGage.DOKill();
		// A lower ratio means the level rolled over. For example, 0.9 before and 0.2 now fills to
		// 1, resets to 0, then fills to 0.2, each step taking 0.1 s.
		if (nh < nhbefore) 
		{
			ChaLvGage.DOFillAmount (1, 0.1f).OnComplete (() => {
				ChaLvGage.fillAmount = 0;
				ChaLvGage.DOFillAmount (nh, 0.1f);
			});
		}
		else 
		{
			ChaLvGage.DOFillAmount (nh, 0.2f);
		}
		CharacterLvLabel.text = GM.CharacterLv.ToString ();
		nhbefore = nh;

		// The max-level marker shows from level 30 up.
		if(GM.CharacterLv >= 30){
			lvMax.SetActive(true);
		}else{
			lvMax.SetActive(false);
		}
	}

	void ShowMyResource()
	{
		CoinLabel.text = GM.CurrentMoney ();
		FishLabel.text = GM.CurrentFish ();
		GemLabel.text = BigInteger.ChangeMoney ((int)GM.Gem);
	}

	void LabelUpdate ()
	{

		coinObj.DOKill();
		coinObj.localScale = Vector3.one;
		coinObj.DOScale (Vector3.one * 1.6f, 0.5f);
        coinImg.DOKill();
		coinImg.DOFade (1, 0);
		coinImg.DOFade (0, 0.5f);

        audios.PlayOneShot(coin, 0.5f);

		CoinLabel.text = GM.CurrentMoney ();

		// The icon bounces while any one of the three upgrade costs is affordable. SetLoops(-1,
		// Yoyo) repeats it without end until the else branch kills it and recenters it.
		if (GM.Coin >= GM.ArmorCost || GM.Coin >= GM.DamageCost || GM.Coin >= GM.SkillDamageCost) {
			if (!iscanup) {
				iscanup = true;
				upicon.DOKill ();
				upicon.localPosition = Vector3.zero;

				upicon.DOLocalMoveY (10, 1).From ().SetLoops (-1, LoopType.Yoyo).SetEase (Ease.OutBounce);
			}
		} else {
			iscanup = false;
			upicon.DOKill ();
			upicon.localPosition = Vector3.zero;
		}
	}

	public void OpenUpgrade()
	{
        float duration = 0.3f;
		// Toggles the menu. Opening it moves the camera to -2, the upgrade menu to 350 and the
		// loading cat to 250 over 0.3 s; closing it returns all three to 0.
		if (isUpgradeOpen) {
            upgradeMenu.DOKill();
            upgradeMenu.DOLocalMoveY(0, duration);

            loadingCat.DOKill();
            loadingCat.DOLocalMoveY(0, duration);

            CamMom.DOKill();
			CamMom.DOLocalMoveY (0, duration);

			isUpgradeOpen = false;
			backDown.SetActive (false);
		} else {
			backDown.SetActive (true);

            CamMom.DOKill();
            CamMom.DOLocalMoveY(-2, duration);

            upgradeMenu.DOKill();
            upgradeMenu.DOLocalMoveY(350, duration);

            loadingCat.DOKill();
            loadingCat.DOLocalMoveY(250, duration);

			isUpgradeOpen = true;
		}
	}

	/// <summary>
	/// Always closes the menu, whatever its current state; HideUI relies on this.
	/// </summary>
	public void CloseUpgrade()
	{
        float duration = 0.3f;
        upgradeMenu.DOKill();
        upgradeMenu.DOLocalMoveY(0, duration);

        loadingCat.DOKill();
        loadingCat.DOLocalMoveY(0, duration);

        CamMom.DOKill();
        CamMom.DOLocalMoveY(0, duration);

        isUpgradeOpen = false;
        backDown.SetActive(false);
	}

    public void ShowUI()
    {
        toppanel.DOAnchorPosY(y, 0.5f);
        bottompanel.DOAnchorPosY(0, 0.5f);
        blockPanel.SetActive(false);
    }

    public void HideUI()
    {
        // The block panel goes up first, so input is blocked while the panels slide off-screen to
        // 1500 and -500.
        blockPanel.SetActive(true);
        CloseUpgrade();
        toppanel.DOAnchorPosY(1500, 0.5f);
        bottompanel.DOAnchorPosY(-500, 0.5f);
        
    }

    public void SetFps()
    {
        // Battery saving caps the frame rate at 30; otherwise it is 60. The Fps display is seeded
        // with the same value.
        if (GM.isSaveBattery)
        {
            savePanel.SetActive(true);
            saveIcon.SetActive(true);
            Application.targetFrameRate = 30;
            fps.fps = 30;
            fps.currentAverageFps = 30;
        }
        else
        {
            savePanel.SetActive(false);
            saveIcon.SetActive(false);
            Application.targetFrameRate = 60;
            fps.fps = 60;
            fps.currentAverageFps = 60;
        }
    }

    public void ChangeBatterySetting()
    {
        GM.isSaveBattery = !GM.isSaveBattery;
        SetFps();
    }

    public void ShowCP() 
    {
        Percent.CrossPromotion.showAds();
        CPTime = 0;
        CPShowObj.SetActive(false);
        // Random.Range(5, 10) drops 5 to 9 coin pickups, and the HUD shows ten times MonCoin as
        // the reward.
        getCoin.GenCoin(CPShowObj.transform.position, Random.Range(5, 10), GM.MonCoin * 10);
        HG.GenHUD(GM.MonCoin * 10, CPShowObj.transform.position, HudType.COIN);
    }

    public void ShowRewardPanel(bool isCoin) 
    {
        Panel_Reward.SetActive(true);
        if (isCoin)
        {
            PR.Init(0);
            gift1.SetActive(false);
            GM.Gift1 = false;
        }
        else 
        {
            // The int range 1 to 3 excludes 3, so the non-coin reward initializes with type 1 or
            // 2.
            PR.Init(Random.Range(1, 3));
            gift2.SetActive(false);
            GM.Gift2 = false;
        }
    }
    /// <summary>
    /// Counts achievements ready to claim; LateUpdate shows the NewAch badge when the count is
    /// above zero.
    /// </summary>
    int canAch() 
    {
        int res = 0;
        for (int i = 0; i < GM.AchieveCanGet.Length; i++)
        {
            if(GM.AchieveCanGet[i])
                res++;
        }
        return res;
    }

    public void AddTutoNum(int currentNum) 
    {
        // Advances only when the tutorial is unfinished and the caller's step equals the current
        // progress, so a repeated call from the same step cannot skip ahead.
        if (!GM.TutoComplete)
        {
            if (GM.Tutoprogress == currentNum)
            {
                GM.Tutoprogress += 1;
            }
        }
    }
	// Update is called once per frame
    void LateUpdate () {
        //튜토가 끝나지 않았다면의 조건 문인데 연속체크이다 즉 한줄이라도 false면 넘어가지 않는다.
        if (!GM.TutoComplete)
        {
            //튜토일 때
            if (GM.Tutoprogress == 0)
            {
                // Even steps act once and move straight to the next odd step in the same frame, so
                // their actions don't repeat. Odd steps wait for code outside this method to
                // advance them.
                ShowTutoCat();
                //showtuto가 인터페이스중 가장 아래쪽에 있어 깜빡임을 방지하기 위해 라벨업데이트는 아래쪽에다가 해줌
                tutoTalk.text = LocalizeManager.Instance.translate("tuto_1");
                AddTutoNum();
            }
            //2번(펭귄 클릭방법)텍스트
            else if (GM.Tutoprogress == 1)
            {
                //2번(3번 보여줌) 아무것도 명령X
            }
            //2로 이동
            else if (GM.Tutoprogress == 2)
            {
                if (!tuto.activeSelf)
                {
                    ShowTutoCat();
                }
                tutoTalk.text = LocalizeManager.Instance.translate("tuto_2");
                AddTutoNum();
                //거의 보여준것-> 3번의 명령을 실행하게 함
            }
            //3번 대기
            else if (GM.Tutoprogress == 3)
            {
                //대사계속 출력
            }
            //화살표 만들어주기
            else if (GM.Tutoprogress == 4)
            {
                HideTutoCat();
                ShowPointer(tutotarget[1]);
                AddTutoNum();
            }
            //클릭상태
            else if (GM.Tutoprogress == 5)
            {
                //대기
            }
            //업그레이드 버튼이 눌리고 표시
            else if (GM.Tutoprogress == 6)
            {
                HidePointer();
                ShowTutoCat();
                tutoTalk.text = LocalizeManager.Instance.translate("tuto_3");
                AddTutoNum();
            }
            //업그레이드를 해야해서 대기
            else if (GM.Tutoprogress == 7)
            {
            }
            //튜토4번 펭귄 가리킴
            else if (GM.Tutoprogress == 8)
            {
                HideTutoCat();
                ShowPointer(tutotarget[2]);
                AddTutoNum();
            }
            //대기
            else if (GM.Tutoprogress == 9)
            {
            }
            //튜토텍스트5번
            else if (GM.Tutoprogress == 10)
            {
                HidePointer();
                ShowTutoCat();
                tutoTalk.text = LocalizeManager.Instance.translate("tuto_5");
                AddTutoNum();
            }
            else if (GM.Tutoprogress == 11)
            {
                //대기
            }
            else if (GM.Tutoprogress == 12)
            {
                HideTutoCat();
                ShowPointer(tutotarget[3]);
                AddTutoNum();
            }
            else if (GM.Tutoprogress == 13)
            {
                //대기
            }
            else if (GM.Tutoprogress == 14)
            {
                HidePointer();
                AddTutoNum();
                // Step 14 raises progress to 15 and sets TutoComplete, which ends this block and
                // runs the daily check that Start skipped.
                GM.TutoComplete = true;
                dailyCheck();

                Debug.Log("튜토리얼 종료");
            }
        }
        skipadsIcon.SetActive(GM.skipAds);


        RemainPointObj.SetActive (GM.RemainMasteryPoint () > 0);

		if (GM.Battle.Equals (BattleStatus.Boss)) 
		{
			// Searches the scene every frame during a boss fight and averages each boss's h. For
			// two bosses at 1.0 and 0.5, h2 is 0.75.
			Boss[] bosses = FindObjectsOfType<Boss> ();

			bosshp = 0;
            for (int i = 0; i < bosses.Length; i++)
			{
				bosshp += bosses[i].h;
            }

			if (bosses.Length > 0)
			{
				h2 = (bosshp / bosses.Length);
                // Lerping by deltaTime times 5 moves the gauge about 8% of the remaining gap per
                // frame at 60 fps, so the gauge slides instead of jumping.
                BossGage.fillAmount = Mathf.Lerp(BossGage.fillAmount, h2, Time.deltaTime * 5);
			}
		}
		else 
		{
			// Outside a boss fight the boss HP display is forced off every frame.
			BossHP.SetActive (false);
		}

        vip.SetActive(GM.isVIP);

        
        // Indices 0, 1 and 2 match speed, attack and coin in both sideBuffs and sidebuffT.
        sideBuffs[0].SetActive(MC.isBuffSpeed);
        sideBuffs[1].SetActive(MC.isBuffAtk);
        sideBuffs[2].SetActive(MC.isBuffCoin);
        if (MC.isBuffSpeed) 
        {
            sidebuffT[0].text = GM.RemainBuffTime((int)Buff_type.Speed);
        }

        if (MC.isBuffAtk)
        {
            sidebuffT[1].text = GM.RemainBuffTime((int)Buff_type.Atk);
        }
        if (MC.isBuffCoin)
        {
            sidebuffT[2].text = GM.RemainBuffTime((int)Buff_type.Coin);
        }

        if (!CPShowObj.activeInHierarchy)
        {
            if (CPTime < 300)
            {
                // Dividing by timeScale turns scaled delta back into real seconds; for example, at
                // scale 2 a delta of 0.033 adds about 0.0167. The zero check skips frames where
                // delta is 0.
                if(Time.deltaTime != 0)
                    CPTime += Time.deltaTime/Time.timeScale;
                
            }
            else
            {
                CPShowObj.SetActive(true);
            }
        }

        NewAch.SetActive(canAch() > 0);

        // Escape opens a quit prompt. Only Yes saves the game and then quits; No and dismissal
        // only log.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            MNPopup popup = new MNPopup("Cat Tower", "Game Over?");
            popup.AddAction("No", () => {
                Debug.Log("close");
            });
            popup.AddAction("Yes", () => {
                GM.Save();
                Application.Quit();
            });
            popup.AddDismissListener(() => {
                Debug.Log("dismiss listener");
            });
            popup.Show();
        }

        // SystemInfo.batteryLevel is between 0 and 1, or -1 when unavailable, which shows as an
        // empty red icon. At 0.2 or below the icon turns red.
        batteryLevel = SystemInfo.batteryLevel;
        battery.fillAmount = batteryLevel;
        if (batteryLevel > 0.2f)
            battery.color = Color.green;
        else
            battery.color = Color.red;

    }
}
