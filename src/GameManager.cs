/*
 * Holds the player's progress, currencies, equipment levels and sound settings in one persistent
 * game-state object. It derives combat stats, upgrade costs and monster stats from those values
 * and plays the game's sounds. Everything is saved as a single JSON string in ObscuredPrefs. Awake
 * keeps only the first instance, allocates arrays with SetDefault, fills them with Load, then
 * rebuilds experience and stats; afterwards each MyEvent.Upgrade re-runs statusInit. The Add*
 * methods change totals and raise EventManager events such as UpdateRes, UpdateCoin or Dead for
 * listeners. Derived values such as Damage, Armor, costs and monster stats are not saved and are
 * rebuilt from levels after loading or ascending.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System;
using UnityEngine.Events;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Detectors;
using ScottGarland;

/// <summary>
/// Saved as its int position in Save, so reordering these members changes what existing saves load
/// as; ReBGM only distinguishes Boss from the rest.
/// </summary>
public enum BattleStatus { Normal, BeforeBoss, Boss }

public enum BossSkill { Clone, Summon, Heal, Stun }

/// <summary>
/// Single MonoBehaviour that survives scene loads; most fields are public so other scripts read and
/// write them directly, and the Obscured types keep values obscured in memory.
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set only by the first instance in Awake, so it is null if read before that Awake has run.
    /// </summary>
    static public GameManager Instance = null;

    [Header("Status")]
    public int Floor;
    /// <summary>
    /// Cleared by AscendReset.
    /// </summary>
    public bool DoubleAscend;        //2배승천 여부
    public BattleStatus Battle;       //배틀 종류(일반,보스)
    public BossSkill BossSkill;             //보스스킬
    public ObscuredFloat Status_Cri;


    /// <summary>
    /// Buff times are in seconds; showTime formats them as minutes and seconds.
    /// </summary>
    public ObscuredFloat buffTime_speed;   //버프 아이템 시간 - 스피드
    public ObscuredFloat buffTime_Atk;     //버프 아이템 시간 - 데미지
    public ObscuredFloat buffTime_Coin;    //버프 아이템 시간 - 골드량


    public ObscuredBool isVIP;              //광고제거 여부
    public ObscuredBool isSaveBattery;      //절전모드 여부
    public ObscuredBool skipAds;            //건너뛰기 가능 여부
    /// <summary>
    /// Cleared by AscendReset together with DoubleAscend.
    /// </summary>
    public ObscuredBool isFail;             //실패 여부

    public ObscuredBool Gift1;              //일일보상1 수령여부
    public ObscuredBool Gift2;              //일일보상2 수령여부

    /// <summary>
    /// Ten entries from SetDefault or Load; entry 0 being true adds 3% to monster coin drops in
    /// SetMonStatus.
    /// </summary>
    public ObscuredBool[] Pets;                    //펫 장착 여부
    /// <summary>
    /// Counted by petnum for achievement track 6, whether or not the pet is equipped.
    /// </summary>
    public ObscuredBool[] BuyPets;                 //펫 구매 여부
    public ObscuredBool TutoComplete;       //튜토리얼 여부
    public ObscuredInt Tutoprogress;            //튜토리얼 단계


    public ObscuredInt MapType;                 //맵 종류
    public ObscuredInt SkillUseNum;             //스킬 사용 횟수
    public ObscuredInt KillMonNum;              //몬스터 딜 횟수
    public ObscuredInt KillBossNum;             //보스 딜 횟수
    public ObscuredInt Helmet;                  //헬멧 무늬 종류
    public ObscuredInt Tail;                    //수갑(꼬리) 무늬 종류
    public ObscuredInt Aura;                    //오라 종류
    /// <summary>
    /// Written as DateTime.ToString() text in Save and parsed back with Convert.ToDateTime in
    /// ReCalTime, so both sides use the current culture's format.
    /// </summary>
    private ObscuredString LastTime;                       //나간 시간 기록(정밀도: 초)
    /// <summary>
    /// Counted by cosnum for achievement track 5; Load replaces these lists with the deserialized
    /// ones.
    /// </summary>
    public List<ObscuredInt> MyHelmets = new List<ObscuredInt>();     //헬멧 보유 리스트
    public List<ObscuredInt> MyTails = new List<ObscuredInt>();       //수갑 보유 리스트


    public ObscuredInt AscendNum;               //승천 횟수
    /// <summary>
    /// Raised to Floor on each ascension when Floor is higher; it is the counter for achievement
    /// track 0.
    /// </summary>
    public ObscuredInt AscendMaxF;              //승천 이전 도달 최대 층
    /// <summary>
    /// Stat bonus per costume grade; values from Grade_helmet and Grade_Tail index it, so grades
    /// must be 0 to 4.
    /// </summary>
    private float[] gradeBonus = new float[] { 0.01f, 0.03f, 0.05f, 0.07f, 0.1f };

    public ObscuredInt MaxFloor;                //최고 도달 층

    public ObscuredInt Ascend_Atk_Lv;           //파워 강화 레벨
    public ObscuredInt Ascend_Skill_Lv;         //스킬 강화 레벨
    public ObscuredInt Ascend_Armor_Lv;         //체력 강화 레벨
    public ObscuredInt Ascend_Coin_Lv;          //광산 강화 레벨


    public ObscuredInt Can;                     //의식 재료
    public ObscuredInt Gem;                     //젬
    /// <summary>
    /// Fish and Coin are arbitrary-size integers and are saved as decimal strings.
    /// </summary>
    public BigInteger Fish;                         //생선(골드)
    public BigInteger Coin;                         //냥(버프재료)


    /// <summary>
    /// Player's current health: AddHp keeps it between 0 and Armor, and SetArmor rescales it by the
    /// same fraction whenever Armor is recalculated.
    /// </summary>
    public BigInteger CurrentHP;                    //몬스터에게 적용받은 데미지 저장
    public BigInteger MonHp;
    public BigInteger MonAtk;
    public BigInteger MonCoin;


    public ObscuredInt Lv_Weapon;
    public ObscuredInt Lv_Armor;
    public ObscuredInt Lv_Hood;


    public ObscuredInt CharacterLv;             //캐릭터 레벨
    public BigInteger CharacterExpCurrent;          //현재 캐릭터 경험치
    public BigInteger CharacterExpToNext;           //레벨업까지 필요한 경험치


    public BigInteger Damage;                       //공격력
    public BigInteger DamageCost;                   //공격력 강화 소모 비용

    public BigInteger SkillDamage;                  //스킬 공격력
    public BigInteger SkillDamageCost;              //스킬 강화 소모 비용

    public BigInteger Armor;                        //체력
    public BigInteger ArmorCost;                    //체력 강화 소모 비용

    //---------마스터리 변수-----------
    [Header("Mastery")]
    private ObscuredInt[] Mastery_Offense;
    /// <summary>
    /// Each mastery array holds point counts for eight slots; only slots 0 to 5 have weights in
    /// m_val, and the total over all slots is subtracted from CharacterLv in RemainMasteryPoint.
    /// </summary>
    private ObscuredInt[] Mastery_Defense;
    private ObscuredInt[] Mastery_Utility;

    //---------기타 변수-----------(사운드)
    [Header("Ohter")]
    public AudioSource audios;      //사운드 플레이어
    public AudioClip hit;           //몬스터 타격
    public AudioClip coin;          //동전소리
    public AudioClip coin2;         //동전소리
    public AudioClip buff;          //버프
    public AudioClip Critical;
    public AudioClip pop;
    public AudioClip deadSound;
    public AudioClip gem;     //젬

    //============게임 오브젝트가 중복으로 생성되면 삭제하는 방법(싱글톤)===============
    static int COUNT;
    /// <summary>
    /// COUNT counts every instance created; index is this instance's place in that count, and only
    /// index 0 is kept and registers for events.
    /// </summary>
    int index;
    public AudioClip[] BGMs;
    public AudioSource BGMaudios;
    /// <summary>
    /// Snapshot reused by Save; Load replaces it with the deserialized object.
    /// </summary>
    private CatData Data;

    //---------------------------------------------------
    [Header("헬멧등급")]
    public int[] Grade_helmet;          //헬멧 각각의 등급

    /// <summary>
    /// Helmet and Tail are indexes into these grade arrays, and the grade found there indexes
    /// gradeBonus.
    /// </summary>
    [Header("꼬리등급")]
    public int[] Grade_Tail;           //꼬이 각각의 등급

    /// <summary>
    /// AchieveLv[i] is the current tier (0 to 9) of track i; 10 or more means every tier is done.
    /// AchieveCanGet is recomputed every LateUpdate and not saved.
    /// </summary>
    public int[] AchieveLv = new int[7];
    public bool[] AchieveCanGet = new bool[7]; //도전과제 사용하능 여러부

    /// <summary>
    /// Goals per tier: track 0 compares AscendMaxF, and tracks 1 to 6 compare SkillUseNum,
    /// KillMonNum, KillBossNum, CharacterLv, cosnum() and petnum() with achGoal2 to achGoal7.
    /// </summary>
    public int[] achGoal1 = new int[] { 20, 40, 60, 80, 100, 120, 140, 160, 180, 200 };
    public int[] achGoal2 = new int[] { 100, 300, 600, 1000, 1500, 2100, 2800, 3600, 4500, 5500 };
    public int[] achGoal3 = new int[] { 200, 600, 1200, 2000, 3000, 4200, 5600, 7200, 9000, 11000 };
    public int[] achGoal4 = new int[] { 3, 6, 9, 12, 15, 18, 21, 24, 27, 30 };
    public int[] achGoal5 = new int[] { 3, 6, 9, 12, 15, 18, 21, 24, 27, 30 };
    public int[] achGoal6 = new int[] { 3, 6, 9, 12, 15, 18, 21, 24, 27, 30 };
    public int[] achGoal7 = new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };


    //--------------사운드설정-------------------
    public bool FxOn;           //이펙트 사운드 유무
    public bool BgmOn;          //배경음 유무
    /// <summary>
    /// The mixer must expose the parameters FxVol and BgmVol used by SetVol and TempMuteBGM.
    /// </summary>
    public UnityEngine.Audio.AudioMixer Mixer;      //믹서

    private void Awake()
    {
        // Each instance takes the current count before it is incremented, so only the first gets
        // 0; later copies destroy themselves and skip all setup.
        index = COUNT;
        COUNT++;

        if (index != 0)
        {
            Destroy(this.gameObject);
            return;
        }
        DontDestroyOnLoad(this.gameObject);
        Instance = this;

        // NeverSleep keeps the device screen from going to sleep while the game runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;            //화면 터짐 방지

        Data = new CatData();

        // Stored once so OnEnable and OnDisable pass the same delegate to StartListening and
        // StopListening; Awake runs before OnEnable, so it is set in time.
        upgradeInit = UpgradeInit;

        Coin = 0;
        // Order matters: SetDefault allocates the arrays that Load copies saved values into, Load
        // finishes by deriving experience and stats, and SetVol then applies the loaded sound
        // flags.
        SetDefault();
        Load();
        Init();
        SetVol();
    }

    private void Start()
    {
        // Silences whichever channels are switched on; they stay at -80 dB until TempMuteBGM(true)
        // or SetVol raises them.
        TempMuteBGM(false);
        SpeedHackDetector.StartDetection(OnSpeedHackDetected);
    }

    /// <summary>
    /// Called by the detector when it reports a speed change.
    /// </summary>
    private void OnSpeedHackDetected()
    {
        MNPopup popup = new MNPopup("SYSTEM", "Cheating Detected");
        popup.AddAction("Ok", () => {
            // Reloading throws away in-memory progress made since the last Save before the Intro
            // scene loads.
            Load();
            SceneManager.LoadScene("Intro");
        });
        popup.AddDismissListener(() => {
            Debug.Log("dismiss listener");
        });
        popup.Show();
    }

    private void OnEnable()
    {
        //현재 게임 오브젝트가 생성될 때 'Upgrade 이벤트' 포함
        if (index != 0)
        { return; }
        EventManager.StartListening(MyEvent.Upgrade, upgradeInit);
    }
    private void OnDisable()
    {
        //현재 게임 오브젝트가 삭제될 때 'Upgrade 이벤트'도 삭제
        if (index != 0)
        { return; }
        EventManager.StopListening(MyEvent.Upgrade, upgradeInit);
    }

    private void Init()
    {
        ReBGM();
    }



    public void SetVol()
    {
        // 0 dB plays a channel at full mixer level and -80 dB is the mixer's floor, so each flag
        // maps to on or effectively silent.
        if (FxOn)
        {
            Mixer.SetFloat("FxVol", 0);
        }
        else
        {
            Mixer.SetFloat("FxVol", -80);
        }
        if (BgmOn)
        {
            Mixer.SetFloat("BgmVol", 0);
        }
        else
        {
            Mixer.SetFloat("BgmVol", -80);
        }
    }

    /// <summary>
    /// Only channels whose flag is on are changed, so a channel the player turned off stays at -80
    /// dB either way; true restores 0 dB and false silences.
    /// </summary>
    public void TempMuteBGM(bool ison)     //켜져 있는 사운드를 임시로 켜거나(yes) 끔(no)
    {
        if (ison)
        {
            if (FxOn) { Mixer.SetFloat("FxVol", 0); }
            if (BgmOn) { Mixer.SetFloat("BgmVol", 0); }
        }
        else
        {
            if (FxOn) { Mixer.SetFloat("FxVol", -80); }
            if (BgmOn) { Mixer.SetFloat("BgmVol", -80); }
        }
    }

    //------------마스터리 함수-----------------
    public int RemainMasteryPoint()
    {
        // One mastery point per character level, minus the points in every slot of all three
        // trees. Example: level 12 with 5, 3 and 2 points spent leaves 2; overspending is clamped
        // to 0.
        int remain = CharacterLv;

        int[] use = new int[3];

        for (int i = 0; i < 3; i++)
        {
            use[i] = 0;
            for (int k = 0; k < 8; k++)
            {
                use[i] += Mastery_Point(i)[k];
            }
            remain -= use[i];
        }
        if (remain < 0)
        {
            remain = 0;
        }

        return remain;
    }

    public void ResetMastery()
    {
        // Writes through the live arrays returned by Mastery_Point, so the points are cleared in
        // place and RemainMasteryPoint again returns the full level.
        for (int i = 0; i < 3; i++)
        {
            for (int k = 0; k < 8; k++)
            {
                Mastery_Point(i)[k] = 0;
            }
        }
    }
    //--------------------------------------------


    public void StopBgm()
    {
        BGMaudios.Stop();
    }

    public void DeadSounds()
    {
        // Stops the background music so the death clip plays alone; ReBGM starts a track again.
        BGMaudios.Stop();
        audios.PlayOneShot(deadSound, 1.0f);
    }

    public void AddGem(int value)
    {
        // Unlike AddFish and AddCan, gems are saved at once. Zero or negative amounts still notify
        // listeners but play no sound.
        Gem += value;
        Save();
        EventManager.TriggerEvent(MyEvent.UpdateRes);
        if (value > 0)
        {
            GemSound();
        }
    }

    public void GemSound()
    {
        audios.PlayOneShot(gem, 1.0f);
    }

    public void AddFish(BigInteger value)
    {
        // Callers spend by passing a negative value and must check the balance themselves; the new
        // total persists only on the next Save.
        Fish += value;
        EventManager.TriggerEvent(MyEvent.UpdateRes);
        if (value > 0)
        {
            GemSound();
        }
    }

    public void AddCan(int value)
    {
        Can += value;
        EventManager.TriggerEvent(MyEvent.UpdateRes);
        if (value > 0)
        {
            GemSound();
        }
    }






    //승천해서 초기화시키는 함수
    public void AscendReset()
    {
        // Fish, Gem, Can, CharacterLv, the Ascend_* levels, costumes and pets carry over; Coin,
        // floor, equipment levels, mastery points and the run flags are reset.
        AscendNum += 1;

        // Records the best floor reached before this ascension, which feeds achievement track 0.
        if (AscendMaxF < Floor)
        {
            AscendMaxF = Floor;
        }
        Coin = 0;
        Floor = 1;

        Lv_Armor = 1;
        Lv_Hood = 1;
        Lv_Weapon = 1;

        // Must follow the floor and level resets so monster and player stats are rebuilt from
        // floor 1 and level 1; statusInit keeps the current health fraction of the old Armor.
        SetMonStatus();
        statusInit();
        Battle = BattleStatus.Normal;

        ResetMastery();
        DoubleAscend = false;
        isFail = false;

        EventManager.TriggerEvent(MyEvent.UpdateRes);
        EventManager.TriggerEvent(MyEvent.CostumeUpdate);

        Save();
    }

    //승천 시 층에 따른 생선 지급
    public BigInteger AscendFish(bool isbonus, int floor)
    {
        // No reward below floor 20, and floor 20 gives 200. For floor 35: a = 16 and b = 15, so
        // 16·15·2 + 20·16 + 180 = 980; the bonus adds one step of 200, giving 1180.
        if (floor >= 20)
        {
            BigInteger a = floor - 19;
            BigInteger b = floor - 20;
            BigInteger result = (a * b) * 2 + (20 * a) + (180);
            // One extra step for every full 10 floors above 20; the int cast drops the fraction,
            // so 15 floors give 1.
            BigInteger bonus = (int)((floor - 20) * 0.1f);
            BigInteger mix = result + (bonus * 200);

            if (isbonus)
            {
                // Adds the utility slot 2 fraction: 4 points there give 4·0.5·0.2 = 0.4, so 1180
                // becomes 1180 + 1180·0.4.
                return mix + BigInteger.Multiply(mix, m_value(2, 2));
            }
            else
            {
                return mix;
            }
        }
        return 0;
    }



    public float m_val(int type, int n)
    {
        // Weight per point of a mastery slot, with type 0 offense, 1 defense and 2 utility, and
        // slots 0 to 5; any other type or slot, including 6 and 7, yields 0.
        float result = 0f;

        switch (type)
        {
            case 0: //Offense
                switch (n)
                {
                    case 0:
                        result = 0.5f;
                        break;
                    case 1:
                        result = 0.2f;
                        break;
                    case 2:
                        result = 0.05f;
                        break;
                    case 3:
                        result = 0.5f;
                        break;
                    case 4:
                        result = 1.0f;
                        break;
                    case 5:
                        result = 0.2f;
                        break;
                }
                break;
            case 1: //Defense
                switch (n)
                {
                    case 0:
                        result = 0.1f;
                        break;
                    case 1:
                        result = 0.1f;
                        break;
                    case 2:
                        result = 0.05f;
                        break;
                    case 3:
                        result = 0.5f;
                        break;
                    case 4:
                        result = 0.5f;
                        break;
                    case 5:
                        result = 0.1f;
                        break;
                }
                break;
            case 2: //Utility
                switch (n)
                {
                    case 0:
                        result = 0.5f;
                        break;
                    case 1:
                        result = 0.1f;
                        break;
                    case 2:
                        result = 0.5f;
                        break;
                    case 3:
                        result = 0.5f;
                        break;
                    case 4:
                        result = 0.2f;
                        break;
                    case 5:
                        result = 0.1f;
                        break;
                }
                break;
        }
        return result;
    }
    public float m_value(int type, int n)
    {
        float result = 0f;
        // Result is points × weight × 0.2. Example: offense slot 4 (weight 1.0) with 3 points
        // gives 0.6. An unknown type returns 0, but n must still be a valid index into the arrays.
        float mtemp = m_val(type, n);

        switch (type)
        {
            case 0: //Offense
                result = Mastery_Offense[n] * mtemp * 0.2f;
                break;
            case 1: //Defense
                result = Mastery_Defense[n] * mtemp * 0.2f;
                break;
            case 2: //Utility
                result = Mastery_Utility[n] * mtemp * 0.2f;
                break;
        }
        return result;
    }

    //배열로 생성된 인트형 변수 걱정하지마삼
    public ObscuredInt[] Mastery_Point(int type)
    {
        // Returns the live array, not a copy, so callers change points directly; an unknown type
        // returns null, which the callers in this class never pass.
        switch (type)
        {
            case 0:
                return Mastery_Offense;
            case 1:
                return Mastery_Defense;
            case 2:
                return Mastery_Utility;
            default:
                return null;
        }
    }

    //강화하면 스탯 리셋
    private void UpgradeInit()
    {
        // Runs on every MyEvent.Upgrade through the delegate registered in OnEnable.
        statusInit();
    }

    //데미지, 스킬 데미지, 체력 계산해주는 함수
    public void statusInit()
    {
        // SetArmor needs the previous Armor and CurrentHP to keep the health fraction; the null
        // check falls back to full health if CurrentHP is still unset.
        SetDamage();
        SetSkillDamage();
        SetArmor();
        if (CurrentHP == null)
        {
            CurrentHP = Armor;
        }
    }

    //캐릭터 경험치 계산
    private void SetExp()
    {
        // Level is clamped to at least 1. Experience to the next level is 2^(lv·0.1) + 10·lv²: at
        // level 10 that is about 2 + 1000, so the quadratic term dominates below the level cap of
        // 30.
        if (CharacterLv <= 0)
        {
            CharacterLv = 1;
        }
        int lv = CharacterLv;
        CharacterExpToNext = BigInteger.Pow(2, lv * 0.1f) + (10 * lv * lv);
    }
    //경험치추가 함수
    public void AddExp(BigInteger exp)
    {
        // Only levels below 30 gain experience; at 30 or above the current experience is held at
        // 0. VIP adds the amount a second time.
        if (CharacterLv < 30)
        {
            CharacterExpCurrent += exp;
            if (isVIP)
            {
                CharacterExpCurrent += exp;
            }
            // At most one level is gained per call and the surplus carries over, so a large grant
            // can leave experience above the new threshold until the next call; the game saves
            // only on a level up.
            if (CharacterExpCurrent >= CharacterExpToNext)
            {
                CharacterLv += 1;
                CharacterExpCurrent -= CharacterExpToNext;      //넘치는거는 다음경험치에 추가시켜줘
                SetExp();

                Save();

                EventManager.TriggerEvent(MyEvent.LvUp);
            }
        }
        else
        {
            CharacterExpCurrent = 0;
        }
        EventManager.TriggerEvent(MyEvent.ExpUpdate);
    }
    //공격력 계산식
    public void SetDamage()
    {
        BigInteger weapon = new BigInteger(Lv_Weapon);

        // Base damage is 8·L + (L² − L)·0.05: weapon level 10 gives 80 + 4.5.
        BigInteger result = 8 * weapon + BigInteger.Multiply(((weapon * weapon) - weapon), 0.05f);     //계산식 (기본공격력+막타수)
        // Adds 10% per Ascend_Atk_Lv plus the helmet grade bonus: Ascend_Atk_Lv 2 with grade 1
        // gives 1 + 0.2 + 0.03 = 1.23. Helmet must index Grade_helmet and the grade must index
        // gradeBonus.
        float plus = 1 + (0.1f * Ascend_Atk_Lv) + gradeBonus[Grade_helmet[Helmet]];
        Damage = BigInteger.Multiply(result, plus);
        DamageCost = UpgradeCost(Lv_Weapon);

    }
    //체력 계산식
    public void SetArmor()
    {
        // Keeps the health fraction across a recalculation: at 150 of 300 the ratio is 0.5, so a
        // new Armor of 400 sets CurrentHP to 200. While Armor is still null the ratio stays 1,
        // giving full health.
        float hpRatio = 1;
        if (Armor != null)
        {
            hpRatio = BigInteger.FloatDivde(CurrentHP, Armor);
        }
        BigInteger armor = new BigInteger(Lv_Armor);

        // Health is L·(200 + (L − 1)·0.5): armor level 3 gives 3·201 = 603 before the
        // Ascend_Armor_Lv and tail grade multiplier.
        BigInteger result = armor * (200 + BigInteger.Multiply((armor - 1), 0.5f));
        float plus = 1 + (0.1f * Ascend_Armor_Lv) + gradeBonus[Grade_Tail[Tail]];
        Armor = BigInteger.Multiply(result, plus);
        ArmorCost = UpgradeCost(Lv_Armor);
        CurrentHP = BigInteger.Multiply(Armor, hpRatio);
    }
    //강화단계에 따른 소모 비용
    public BigInteger UpgradeCost(int Lv)
    {
        // Cost is 2^(L·0.08) + 10·L². The quadratic part leads for a long time: level 100 costs
        // 256 + 100000, while at level 500 the power part is about 1.1·10^12 and dominates.
        return BigInteger.Pow(2, Lv * 0.08f) + (10 * Lv * Lv);
    }
    //스킬 데미지 계산
    public void SetSkillDamage()
    {
        BigInteger skill = new BigInteger(Lv_Hood);
        // Same base formula as SetDamage, then 10% more per Ascend_Skill_Lv; no costume grade
        // applies to skill damage.
        BigInteger SkillBase = 8 * skill + BigInteger.Multiply(skill * skill - skill, 0.05f);

        SkillDamage = SkillBase + BigInteger.Multiply(SkillBase, 0.1f * Ascend_Skill_Lv);
        SkillDamageCost = UpgradeCost(Lv_Hood);
    }
    //배경음
    public void ReBGM()
    {
        // Clip 0 is reserved for boss battles. Other battles pick from index 1 to the last,
        // because Random.Range with ints excludes the maximum, so BGMs needs at least two clips.
        if (Battle.Equals(BattleStatus.Boss))
        {
            BGMaudios.clip = BGMs[0];
        }
        else
        {
            BGMaudios.clip = BGMs[UnityEngine.Random.Range(1, BGMs.Length)];
        }
        BGMaudios.Play();
    }

    public void HitSound()
    {
        audios.PlayOneShot(hit, 0.1f);
    }
    public void BuffSound(float v)
    {
        audios.PlayOneShot(buff, v);
    }
    public void DropCoinSound()
    {
        audios.PlayOneShot(coin, 0.1f);
    }
    public void CoinSound2()
    {
        audios.PlayOneShot(coin2, 0.5f);
    }

    public void CriSound()
    {
        audios.PlayOneShot(Critical, 0.2f);
    }

    public void PopSound()
    {
        audios.PlayOneShot(pop);
    }


    //---------돈 처리--------------

    //현재돈 반환
    public string CurrentMoney()
    {
        return BigInteger.ChangeMoney(Coin);
    }

    //돈 충분한지 체크
    public bool EnoughMoney(BigInteger value)
    {
        // A null cost counts as unaffordable; a cost equal to Coin is affordable.
        if (value == null)
        {
            return false;
        }
        if (value <= Coin)
        {
            return true;
        }
        return false;
    }

    public string CurrentFish()
    {
        return BigInteger.ChangeMoney(Fish);
    }




    public void AddCoin(string value)
    {
        // Every overload converts to BigInteger and goes through addCoin; this one parses number
        // text.
        addCoin(new BigInteger(value));
    }
    public void AddCoin(int value)
    {
        addCoin(new BigInteger(value));
    }
    public void AddCoin(long value)
    {
        addCoin(new BigInteger(value));
    }
    public void AddCoin(ulong value)
    {
        addCoin(new BigInteger(value));
    }
    public void AddCoin(BigInteger value)
    {
        addCoin(value);
    }


    private void addCoin(BigInteger value)
    {
        // Raises UpdateCoin rather than UpdateRes and does not save; negative values spend.
        Coin += value;
        EventManager.TriggerEvent(MyEvent.UpdateCoin);
    }

    //---------체력 처리--------------
    public void AddHp(BigInteger value)
    {
        // Health stays between 0 and Armor. On a lethal hit Dead fires before Damage, and a value
        // of 0 counts as damage because only positive values raise Heal.
        CurrentHP += value;

        if (CurrentHP > Armor)      //체력을 넘어가면 체력만큼 채워줘
        {
            CurrentHP = Armor;
        }
        else if (CurrentHP <= 0)
        {
            CurrentHP = 0;
            EventManager.TriggerEvent(MyEvent.Dead);
        }
        if (value > 0)
        {
            EventManager.TriggerEvent(MyEvent.Heal);
        }
        else
        {
            EventManager.TriggerEvent(MyEvent.Damage);
        }
    }

    //버프 남은 시간 반환
    public string RemainBuffTime(int type)
    {
        // 0 is speed, 1 attack, 2 coin; any other type gives an empty string.
        switch (type)
        {
            case 0:
                return showTime(buffTime_speed);
            case 1:
                return showTime(buffTime_Atk);
            case 2:
                return showTime(buffTime_Coin);
        }
        return string.Empty;
    }
    private string showTime(float t)
    {
        // Example: 125.7 seconds gives 2 minutes and 5 seconds, shown as 2:05; zero or negative
        // time shows 00:00.
        if (t > 0)
        {
            int min = Mathf.FloorToInt(t / 60);
            int sec = Mathf.FloorToInt(t - (min * 60));

            return string.Format("{0:0}:{1:00}", min, sec);
        }
        return "00:00";
    }



    //몬스터 스탯 설정
    public void SetMonStatus()
    {
        // Monster health is (F² − F + 4)·5: floor 5 gives 24·5 = 120.
        BigInteger mf = new BigInteger(Floor * Floor - Floor + 4);
        BigInteger sechp = 5;
        MonHp = BigInteger.Multiply(mf, sechp);      //몬스터의 체력 계산 (층수*층수-층수+4)*5
        BigInteger mfl = new BigInteger(Floor);
        // Attack is F·(1 + (F − 1)·0.5): floor 5 gives 5·3 = 15.
        MonAtk = mfl * (1 + BigInteger.Multiply((mfl - 1), 0.5f));      //몬스터의 공격력 계산
        // Base coin is 4F plus 20 for every full 5 floors (integer division): floor 5 gives 20 +
        // 20 = 40.
        BigInteger SG = mfl * 4 + (BigInteger.Divide(mfl, 5) * 20);
        float ENG = 0;
        if (Pets[0])
        {
            ENG = 0.03f;
        }
        // Adds 50% per Ascend_Coin_Lv plus 3% when pet 0 is equipped: Ascend_Coin_Lv 1 without the
        // pet turns 40 into 60.
        MonCoin = SG + BigInteger.Multiply(SG, (0.5f * Ascend_Coin_Lv) + ENG);     //몬스터 드랍 골드 = 층수*4 + 5층당 20
    }


    //체력 풀충전
    public void FullHP()
    {
        // Uses the current Armor, so statusInit must already have computed it.
        CurrentHP = Armor;
        EventManager.TriggerEvent(MyEvent.Heal);
    }

    //도전과제 몇개 받을수 있는지 체크
    private void LateUpdate()
    {
        // Runs every frame. For each of seven tracks the claim flag is true only while the tier is
        // 0 to 9 and its counter reaches that tier's goal; tier 10 or above keeps it false.
        if (AchieveLv[0] <= 9)
        {
            int i = AchieveLv[0];
            if (AscendMaxF >= achGoal1[i])
            {
                AchieveCanGet[0] = true;
            }
            else
            {
                AchieveCanGet[0] = false;
            }
        }
        else
        {
            AchieveCanGet[0] = false;
        }

        if (AchieveLv[1] <= 9)
        {
            int i = AchieveLv[1];
            if (SkillUseNum >= achGoal2[i])
            {
                AchieveCanGet[1] = true;
            }
            else
            {
                AchieveCanGet[1] = false;
            }
        }
        else
        {
            AchieveCanGet[1] = false;
        }


        if (AchieveLv[2] <= 9)
        {
            int i = AchieveLv[2];
            if (KillMonNum >= achGoal3[i])
            {
                AchieveCanGet[2] = true;
            }
            else
            {
                AchieveCanGet[2] = false;
            }
        }
        else
        {
            AchieveCanGet[2] = false;
        }

        if (AchieveLv[3] <= 9)
        {
            int i = AchieveLv[3];
            if (KillBossNum >= achGoal4[i])
            {
                AchieveCanGet[3] = true;
            }
            else
            {
                AchieveCanGet[3] = false;
            }
        }
        else
        {
            AchieveCanGet[3] = false;
        }

        if (AchieveLv[4] <= 9)
        {
            int i = AchieveLv[4];
            if (CharacterLv >= achGoal5[i])
            {
                AchieveCanGet[4] = true;
            }
            else
            {
                AchieveCanGet[4] = false;
            }
        }
        else
        {
            AchieveCanGet[4] = false;
        }

        if (AchieveLv[5] <= 9)
        {
            int i = AchieveLv[5];
            // cosnum and petnum recount the lists and the pet array on every frame.
            if (cosnum() >= achGoal6[i])
            {
                AchieveCanGet[5] = true;
            }
            else
            {
                AchieveCanGet[5] = false;
            }
        }
        else
        {
            AchieveCanGet[5] = false;
        }

        if (AchieveLv[6] <= 9)
        {
            int i = AchieveLv[6];
            if (petnum() >= achGoal7[i])
            {
                AchieveCanGet[6] = true;
            }
            else
            {
                AchieveCanGet[6] = false;
            }
        }
        else
        {
            AchieveCanGet[6] = false;
        }
    }

    public int cosnum()
    {
        // Counts entries in both owned lists, so repeated ids count more than once.
        return MyHelmets.Count + MyTails.Count;
    }

    public int petnum()
    {
        int i = 0;
        // Counts purchased pets, whether or not they are equipped.
        for (int j = 0; j < BuyPets.Length; j++)
        {
            if (BuyPets[j])
            { i++; }
        }
        return i;
    }





    //나갔을때 시간 계산 및 보상 지급
    public int ReRewardT;
    /// <summary>
    /// Seconds since LastTime go into ReRewardT before ReReward fires; an absence of 300 seconds or
    /// less leaves it at 0. The save afterwards moves LastTime to now, so the same absence is not
    /// rewarded twice.
    /// </summary>
    public void ReCalTime()
    {
        // LastTime is parsed from the text Save wrote.
        TimeSpan calTime = UnbiasedTime.Instance.Now() - Convert.ToDateTime(LastTime);
        int second = (int)calTime.TotalSeconds;
        ReRewardT = 0;

        if (second > 300)       //5분이상 나갔으면
        {
            ReRewardT = second;
            EventManager.TriggerEvent(MyEvent.ReReward);
            Save();
        }
    }

    private ObscuredString lastday;
    public ObscuredInt day10;
    /// <summary>
    /// Compares today's date text with lastday. On a change, day10 advances through 1 to 10 and
    /// wraps from 10 to 1, and lastday is updated; nothing is saved here, so the change persists
    /// only on the next Save.
    /// </summary>
    public bool isNewDay()
    {
        string nowday = UnbiasedTime.Instance.Now().Date.ToString();
        bool r = false;

        if (!nowday.Equals(lastday))
        {
            day10 += 1;
            if (day10 > 10)
            {
                day10 = 1;
            }

            r = true;

            lastday = UnbiasedTime.Instance.Now().Date.ToString();
        }
        else
        {
            r = false;
        }

        return r;
    }


    //------------------세이브 로드 처리----------------------
    public void Save()
    {
        // Stamped first, so the saved copy records this save moment, which ReCalTime later
        // measures from.
        LastTime = UnbiasedTime.Instance.Now().ToString();
        Data.isVIP = isVIP;
        Data.isSaveBattery = isSaveBattery;
        Data.skipAds = skipAds;
        Data.isFail = isFail;

        Data.Gift1 = Gift1;
        Data.Gift2 = Gift2;

        // Data shares these arrays and lists rather than copying them, and the JSON reflects their
        // contents at this moment.
        Data.Pets = Pets;
        Data.BuyPets = BuyPets;

        Data.AchieveLv = AchieveLv;

        Data.FxOn = FxOn;
        Data.BgmOn = BgmOn;


        Data.buffTime_speed = buffTime_speed;
        Data.buffTime_Atk = buffTime_Atk;
        Data.buffTime_Coin = buffTime_Coin;

        Data.KillMonNum = KillMonNum;
        Data.KillBossNum = KillBossNum;
        Data.SkillUseNum = SkillUseNum;
        Data.MaxFloor = MaxFloor;
        Data.MapType = MapType;
        Data.Floor = Floor;
        Data.CharacterLv = CharacterLv;
        Data.Battle = (int)Battle;

        Data.Lv_Weapon = Lv_Weapon;
        Data.Lv_Armor = Lv_Armor;
        Data.Lv_Hood = Lv_Hood;

        Data.Helmet = Helmet;
        Data.Tail = Tail;
        Data.Aura = Aura;
        Data.MyHelmets = MyHelmets;
        Data.MyTails = MyTails;

        Data.Gem = Gem;
        Data.Can = Can;
        Data.AscendNum = AscendNum;
        Data.AscendMaxF = AscendMaxF;

        Data.Ascend_Atk_Lv = Ascend_Atk_Lv;
        Data.Ascend_Skill_Lv = Ascend_Skill_Lv;
        Data.Ascend_Armor_Lv = Ascend_Armor_Lv;
        Data.Ascend_Coin_Lv = Ascend_Coin_Lv;

        Data.LastTime = LastTime;
        Data.lastday = lastday;
        Data.day10 = day10;

        Data.Mastery_Offense = Mastery_Offense;
        Data.Mastery_Defense = Mastery_Defense;

        Data.Mastery_Utility = Mastery_Utility;


        Data.TutoComplete = TutoComplete;
        Data.Tutoprogress = Tutoprogress;

        // Arbitrary-size values are stored as decimal strings and parsed back by the BigInteger
        // string constructor in Load.
        Data.Fish = Fish.ToString();
        Data.Coin = Coin.ToString();
        Data.CharacterExpCurrent = CharacterExpCurrent.ToString();

        // AchieveCanGet, CurrentHP, derived stats and monster values are not written; after the
        // first load in Awake, health starts full.
        string jsonData = JsonUtility.ToJson(Data);

        // The whole save is one ObscuredPrefs entry under DataJson; an empty value there means no
        // save exists.
        ObscuredPrefs.SetString("DataJson", jsonData);
        Debug.Log("저장");
    }


    public void Load()
    {
        string jsonData = ObscuredPrefs.GetString("DataJson", string.Empty);

        if (jsonData != string.Empty)
        {
            Data = JsonUtility.FromJson<CatData>(jsonData);

            // A missing or empty array gets a fresh one with the sizes SetDefault uses: 10 pets, 8
            // mastery slots and 7 achievement tracks.
            if (Data.Pets == null)
            {
                Data.Pets = new ObscuredBool[10];
            }
            else if (Data.Pets.Length <= 0)
            {
                Data.Pets = new ObscuredBool[10];
            }
            if (Data.BuyPets == null)
            {
                Data.BuyPets = new ObscuredBool[10];
            }
            else if (Data.BuyPets.Length <= 0)
            {
                Data.BuyPets = new ObscuredBool[10];
            }

            Debug.Log(Data.Mastery_Offense?.Length);
            if (Data.Mastery_Offense == null)
            {
                Data.Mastery_Offense = new ObscuredInt[8];
            }
            else if (Data.Mastery_Offense.Length <= 0)
            {
                Data.Mastery_Offense = new ObscuredInt[8];
            }

            if (Data.Mastery_Defense == null)
            {
                Data.Mastery_Defense = new ObscuredInt[8];
            }
            else if (Data.Mastery_Defense.Length <= 0)
            {
                Data.Mastery_Defense = new ObscuredInt[8];
            }

            if (Data.Mastery_Utility == null)
            {
                Data.Mastery_Utility = new ObscuredInt[8];
            }
            else if (Data.Mastery_Utility.Length <= 0)
            {
                Data.Mastery_Utility = new ObscuredInt[8];
            }

            if (Data.AchieveLv == null)
            {
                Data.AchieveLv = new int[7];
            }
            else if (Data.AchieveLv.Length <= 0)
            {
                Data.AchieveLv = new int[7];
            }

            // Values below 1 are raised to 1 so the stat and cost formulas start from their first
            // step.
            if (Data.MapType < 1)
            {
                Data.MapType = 1;
            }
            if (Data.Floor < 1)
            {
                Data.Floor = 1;
            }
            if (Data.CharacterLv < 1)
            {
                Data.CharacterLv = 1;
            }
            if (Data.MaxFloor < 1)
            {
                Data.MaxFloor = 1;
            }

            if (Data.Lv_Weapon < 1)
            {
                Data.Lv_Weapon = 1;
            }

            if (Data.Lv_Armor < 1)
            {
                Data.Lv_Armor = 1;
            }

            if (Data.Lv_Hood < 1)
            {
                Data.Lv_Hood = 1;
            }

            // Empty number text becomes 0 so the BigInteger parsing below has a number to read.
            if (Data.Fish == (ObscuredString)string.Empty)
            {
                Data.Fish = "0";
            }

            if (Data.Coin == (ObscuredString)string.Empty)
            {
                Data.Coin = "0";
            }


            if (Data.CharacterExpCurrent == (ObscuredString)string.Empty)
            {
                Data.CharacterExpCurrent = "0";
            }

            // A missing exit time becomes now, so ReCalTime finds no absence to reward.
            if (Data.LastTime == (ObscuredString)string.Empty)
            {
                Data.LastTime = UnbiasedTime.Instance.Now().ToString();
            }

            if (Data.lastday == (ObscuredString)string.Empty)
            {
                Data.lastday = "01/01/2017 00:00:00";
            }

            isVIP = Data.isVIP;
            isSaveBattery = Data.isSaveBattery;
            skipAds = Data.skipAds;

            isFail = Data.isFail;

            Gift1 = Data.Gift1;
            Gift2 = Data.Gift2;

            FxOn = Data.FxOn;
            BgmOn = Data.BgmOn;

            TutoComplete = Data.TutoComplete;
            Tutoprogress = Data.Tutoprogress;

            // Saved values are copied element by element into the arrays SetDefault allocated, so
            // those arrays must exist and be at least as long as the saved ones.
            for (int i = 0; i < Data.Pets.Length; i++)
            {
                Pets[i] = Data.Pets[i];
            }
            for (int i = 0; i < Data.BuyPets.Length; i++)
            {
                BuyPets[i] = Data.BuyPets[i];
            }
            for (int i = 0; i < Data.AchieveLv.Length; i++)
            {
                AchieveLv[i] = Data.AchieveLv[i];
            }

            for (int i = 0; i < Data.Mastery_Offense.Length; i++)
            {
                Mastery_Offense[i] = Data.Mastery_Offense[i];
            }
            for (int i = 0; i < Data.Mastery_Defense.Length; i++)
            {
                Mastery_Defense[i] = Data.Mastery_Defense[i];
            }
            for (int i = 0; i < Data.Mastery_Utility.Length; i++)
            {
                Mastery_Utility[i] = Data.Mastery_Utility[i];
            }

            buffTime_speed = Data.buffTime_speed;
            buffTime_Atk = Data.buffTime_Atk;
            buffTime_Coin = Data.buffTime_Coin;

            KillMonNum = Data.KillMonNum;
            KillBossNum = Data.KillBossNum;
            SkillUseNum = Data.SkillUseNum;
            MaxFloor = Data.MaxFloor;
            MapType = Data.MapType;
            Floor = Data.Floor;
            CharacterLv = Data.CharacterLv;
            // Battle is restored from its saved int position.
            Battle = (BattleStatus)(int)Data.Battle;

            Lv_Weapon = Data.Lv_Weapon;
            Lv_Armor = Data.Lv_Armor;
            Lv_Hood = Data.Lv_Hood;

            Helmet = Data.Helmet;
            Tail = Data.Tail;
            Aura = Data.Aura;

            // The costume lists are replaced by the deserialized list objects.
            MyHelmets = Data.MyHelmets;
            MyTails = Data.MyTails;

            Gem = Data.Gem;
            Can = Data.Can;
            AscendNum = Data.AscendNum;
            AscendMaxF = Data.AscendMaxF;
            Ascend_Atk_Lv = Data.Ascend_Atk_Lv;
            Ascend_Skill_Lv = Data.Ascend_Skill_Lv;
            Ascend_Armor_Lv = Data.Ascend_Armor_Lv;
            Ascend_Coin_Lv = Data.Ascend_Coin_Lv;

            Fish = new BigInteger(Data.Fish);
            Coin = new BigInteger(Data.Coin);
            CharacterExpCurrent = new BigInteger(Data.CharacterExpCurrent);
            LastTime = Data.LastTime;
            lastday = Data.lastday;
            day10 = Data.day10;
            Debug.Log("불러오기");
        }
        else
        {
            isVIP = false;
            isSaveBattery = false;
            skipAds = false;
            isFail = false;

            Gift1 = false;
            Gift2 = false;

            // New game: fresh arrays and starting values, sound on and tutorial not done.
            Pets = new ObscuredBool[10] { false, false
                , false, false
                , false, false
                , false, false
                , false, false};
            BuyPets = new ObscuredBool[10] { false, false
                , false, false
                , false, false
                , false, false
                , false, false};
            buffTime_speed = 0f;
            buffTime_Atk = 0f;
            buffTime_Coin = 0f;
            Battle = BattleStatus.Normal;
            MapType = 1;
            Floor = 1;
            CharacterLv = 1;
            MaxFloor = 1;
            Lv_Weapon = 1;
            Lv_Armor = 1;
            Lv_Hood = 1;

            Helmet = 0;
            Tail = 0;
            Aura = 0;

            Gem = 0;
            Can = 0;
            AscendNum = 0;
            AscendMaxF = 0;
            Ascend_Atk_Lv = 0;
            Ascend_Skill_Lv = 0;
            Ascend_Armor_Lv = 0;
            Ascend_Coin_Lv = 0;

            Mastery_Offense = new ObscuredInt[8];
            Mastery_Defense = new ObscuredInt[8];

            Mastery_Utility = new ObscuredInt[8];

            AchieveLv = new int[7];

            AchieveCanGet = new bool[7];

            SkillUseNum = 0;
            KillMonNum = 0;
            KillBossNum = 0;

            Fish = 0;
            Coin = 0;
            CharacterExpCurrent = 0;
            LastTime = UnbiasedTime.Instance.Now().ToString();
            lastday = "01/01/2017 00:00:00";
            day10 = 0;

            FxOn = true;
            BgmOn = true;

            TutoComplete = false;
            Tutoprogress = 0;
            Debug.Log("파일없음");
        }
        // Both branches end by deriving CharacterExpToNext from the level and rebuilding damage,
        // skill damage and health; monster stats are not set here.
        SetExp();
        statusInit();
    }
    //앱을 처음 키면 각종 변수 초기화
    private void SetDefault()
    {
        // Must run before Load, which copies saved values into these arrays when a save exists.
        Pets = new ObscuredBool[10];
        BuyPets = new ObscuredBool[10];
        buffTime_speed = 0f;
        buffTime_Atk = 0f;
        buffTime_Coin = 0f;
        Battle = BattleStatus.Normal;
        MapType = 1;
        Floor = 1;
        CharacterLv = 1;
        MaxFloor = 1;
        Lv_Weapon = 1;
        Lv_Armor = 1;
        Lv_Hood = 1;

        Mastery_Offense = new ObscuredInt[8];
        Mastery_Defense = new ObscuredInt[8];

        Mastery_Utility = new ObscuredInt[8];

        AchieveLv = new int[7];
        AchieveCanGet = new bool[7];
    }
    private DateTime lastPause;
    //일시정지나 종료할 때 저장, 복귀하면 시간 계산
    public void OnApplicationPause(bool pause)
    {
        // Going to the background saves and stamps LastTime. On return, and only after the
        // tutorial, ReCalTime runs 2 seconds later through Invoke, which finds it by name, so the
        // string must match the method name.
        if (pause)
        {
            Save();
            lastPause = DateTime.Now;
        }
        else
        {
            if (TutoComplete == true)   //튜토 다하고 나면 시간계산 실행
            {
                Invoke("ReCalTime", 2);
            }
        }
    }

    private static MNPopup.MNPopupAction fk;
    private UnityAction upgradeInit;


    public void OnApplicationQuit()
    {
        // Quitting also saves, so LastTime records the exit moment.
        Save();
    }



    //데이터 삭제
    [ContextMenu("DELETE DATA")]
    private void Delete()
    {
        // Removes every ObscuredPrefs entry, including the save; the in-memory state remains and
        // is written again by the next Save.
        ObscuredPrefs.DeleteAll();
        Debug.Log("데이터 삭제");
    }
}
