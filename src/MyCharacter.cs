/*
 * Drives the player character: each physics tick it either chases and attacks the closest enemy
 * through MoveToTarget or, while lifting, waiting, dead or stunned, halts and lowers the weapon.
 * Incoming weapon triggers roll dodge and reflect chances before damage is applied through the
 * shared GameManager, which holds HP, masteries, pets, buffs and costume choices. Awake builds the
 * event delegates once so that OnEnable and OnDisable add and remove the same instances on
 * EventManager. Death either revives through bornAction and Born or hands off to the Lift. Kill
 * counts, talk bubbles and buff timers are kept as per-tick timers inside FixedUpdate.
 */
using UnityEngine;
using CreativeSpore.SuperTilemapEditor;
using DG.Tweening;
using TMPro;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using ScottGarland;
using System.Collections.Generic;
using UnityEngine.UI;
using SA.Analytics.Google;

/// <summary>
/// Selects which message pool Talk picks from.
/// </summary>
public enum Msg { Dmg, Atk, Dead, Win, Start }

public class MyCharacter : MonoBehaviour
{
    /// <summary>
    /// Copied into remainEnemyN in Start.
    /// </summary>
    public int EnemyNDefault = 30;

    public Color StunColor;
    public bool isDead;
    public bool isLifting;
    public bool isWait;
    public int remainEnemyN;

    public Transform HpGage;
    public Transform HpGageBack;

    public Animator Anim, Anim_Weapon, tail_Anim;

    public bool isNearEnemy;
    public bool isLeft;
    public Transform Body;
    public Transform wpBody;
    public Transform Direction;
    public Transform wp;
    public GameObject LvFx;
    public GameObject MadFx;
    public GameObject DeadPanel;

    private Rigidbody2D rigid;

    public MoveToTarget MTT;
    private Transform myT;

    private Generator GR;

    private AudioSource audios;

    public AudioClip sound_sword, sound_hit;

    public SpriteRenderer Eq_Body, Eq_Weapon, Eq_Hood, Eq_Head, Eq_Tail;

    public UnityEngine.UI.Text MsgTalk;
    public UnityEngine.UI.Image TalkBg;

    public GameObject BossWarn;

    public GameObject stunFx;
    [Header("콤보관련")]
    public GameObject Combo;
    private Transform comboTrans;

    public TextMeshProUGUI ComboLabel, ComboKillLabel;

    public TMP_ColorGradient[] gradients;

    private SkillManager SM;

    private Lift lift;

    private HUDGen HG;

    public GameObject reflectFx;

    [Header("무기")]
    public Sprite[] Eq_Weapons;

    [Header("갑옷")]
    public Sprite[] Eq_Armors;

    [Header("망토")]
    public Sprite[] Eq_Hoods;
    [Header("헬멧")]
    public Sprite[] Eq_Helmet;
    [Header("꼬리")]
    public Sprite[] Eq_Tails;

    [Header("후광")]
    public GameObject[] BackLight;

    [Header("etc")]
    public string[] Msg_Dmg;
    public string[] Msg_Atk, Msg_Dead, Msg_Win, Msg_Start;
    public GameObject ascfx1, ascfx2;

    public Transform Chabody;

    /// <summary>
    /// leftVec leaves Body unmirrored and RightVec flips it on x; CharacterMoveAndAtk picks one
    /// from isLeft every tick.
    /// </summary>
    private Vector3 leftVec = new Vector3(1, 1, 1), RightVec = new Vector3(-1f, 1, 1);

    public Sprite[] monHeads, monBodys, monBows, monArrows, monWeapons;
    public Sprite[] monHeadsBoss, monBodysBoss, monWeaponsBoss;

    public Tileset[] maps;
    public STETilemap TileData;

    public GameObject[] PetObj;

    /// <summary>
    /// Filled in Awake from every SpriteRenderer under Body; ToRed, ToStunColor and ToNormal tint
    /// all of them together.
    /// </summary>
    private SpriteRenderer[] myRenderer;

    public Material flash;

    /// <summary>
    /// Last HP fraction written by setHpBar; FixedUpdate compares it with 0.5 for the mad state,
    /// and it starts at 1 so the character counts as full until the first setHpBar call.
    /// </summary>
    private float h = 1;

    /// <summary>
    /// Runs after Awake, so lift is already resolved; DirCo started here loops for the object's
    /// lifetime.
    /// </summary>
    void Start()
    {
        isLifting = false;
        remainEnemyN = EnemyNDefault;

        lift.TakeOff();
        SetCostume();
        PetSet();
        StartCoroutine(DirCo());
    }

    public void HitSound()
    {
        audios.PlayOneShot(sound_hit);
    }

    /// <summary>
    /// GM.MapType must be a valid index into maps.
    /// </summary>
    public void MapSet()
    {
        TileData.Tileset = maps[GM.MapType];
    }

    /// <summary>
    /// PetObj[i] is shown exactly when GM.Pets[i] is set, so GM.Pets needs at least PetObj.Length
    /// entries; mastery data is reapplied because pet 6 changes attack speed.
    /// </summary>
    private void PetSet()
    {
        for (int i = 0; i < PetObj.Length; i++)
        {
            PetObj[i].SetActive(GM.Pets[i]);
        }
        applyMasteryData();
    }

    /// <summary>
    /// Skipped while stunned so the stun tint is not replaced; the red tint is cleared 0.2 seconds
    /// later by a by-name Invoke of ToNormal.
    /// </summary>
    private void ToRed()
    {
        if (!isStun)
        {
            for (int i = 0; i < myRenderer.Length; i++)
            {
                myRenderer[i].color = Color.red;
            }
            Invoke("ToNormal", 0.2f);
        }
    }


    private void ToStunColor()
    {
        for (int i = 0; i < myRenderer.Length; i++)
        {
            myRenderer[i].color = StunColor;
        }
    }

    private void ToNormal()
    {
        for (int i = 0; i < myRenderer.Length; i++)
        {
            myRenderer[i].color = Color.white;
        }
    }


    /// <summary>
    /// Resolves scene dependencies and wraps handlers in delegates kept in fields, because
    /// StopListening in OnDisable must receive the same instances StartListening got; Unity runs
    /// Awake before OnEnable, so they exist in time.
    /// </summary>
    void Awake()
    {
        GM = GameManager.Instance;

        SM = FindObjectOfType<SkillManager>();
        UM = FindObjectOfType<UIManager>();
        rigid = GetComponent<Rigidbody2D>();
        myT = transform;


        GR = FindObjectOfType<Generator>();

        audios = GetComponent<AudioSource>();

        HG = FindObjectOfType<HUDGen>();

        // Needs a scene object named CloneGenerator with an EZObjectPool; dash draws its
        // afterimages from it.
        clonePool = GameObject.Find("CloneGenerator").GetComponent<EZObjectPools.EZObjectPool>();

        NextTarget = new UnityEngine.Events.UnityAction(GetEnemy);
        mastery_update = new UnityEngine.Events.UnityAction(applyMasteryData);
        MDead = new UnityEngine.Events.UnityAction(MonDead);
        ImDead = new UnityEngine.Events.UnityAction(Dead);
        Lvup = new UnityEngine.Events.UnityAction(LvUP);
        heal = new UnityEngine.Events.UnityAction(setHpBar);
        costume = new UnityEngine.Events.UnityAction(SetCostume);
        petset = new UnityEngine.Events.UnityAction(PetSet);

        DeadPanel.SetActive(false);
        Combo.SetActive(false);
        reflectFx.SetActive(false);
        MadFx.SetActive(false);
        rebornFx.SetActive(false);

        ascfx1.SetActive(false);
        ascfx2.SetActive(false);

        comboTrans = Combo.transform;

        lift = FindObjectOfType<Lift>();

        myRenderer = Body.GetComponentsInChildren<SpriteRenderer>();

        LvFx.SetActive(false);

        applyMasteryData();

        // Replaces any inspector values with localized lines; the leading empty entry means one
        // damage roll in eight (Random.Range(0, 8) returning 0) shows no text, and Talk then
        // leaves the bubble background hidden.
        Msg_Dmg = new string[8]{string.Empty,LocalizeManager.Instance.translate("msg_dmg1"), LocalizeManager.Instance.translate("msg_dmg2"),
            LocalizeManager.Instance.translate("msg_dmg3"), LocalizeManager.Instance.translate("msg_dmg4"), LocalizeManager.Instance.translate("msg_dmg5"),
            LocalizeManager.Instance.translate("msg_dmg6"), LocalizeManager.Instance.translate("msg_dmg7")};

        // Attack talk has only an empty line, so Msg.Atk never shows text.
        Msg_Atk = new string[1] { string.Empty };

        Msg_Dead = new string[4] {LocalizeManager.Instance.translate("msg_die1"), LocalizeManager.Instance.translate("msg_die2"), LocalizeManager.Instance.translate("msg_die3"), LocalizeManager.Instance.translate("msg_die4") };

        Msg_Win = new string[3] {  LocalizeManager.Instance.translate("msg_win1"), LocalizeManager.Instance.translate("msg_win2"), LocalizeManager.Instance.translate("msg_win3") };

        Msg_Start = new string[4] {LocalizeManager.Instance.translate("msg_start1"),LocalizeManager.Instance.translate("msg_start2"), LocalizeManager.Instance.translate("msg_start3"),
        LocalizeManager.Instance.translate("msg_start4")};
    }

    /// <summary>
    /// Subscriptions live only while the component is enabled.
    /// </summary>
    void OnEnable()
    {
        EventManager.StartListening(MyEvent.ReTarget, NextTarget);
        EventManager.StartListening(MyEvent.MonDead, MDead);
        EventManager.StartListening(MyEvent.Dead, ImDead);
        EventManager.StartListening(MyEvent.LvUp, Lvup);
        EventManager.StartListening(MyEvent.Mastery_Update, mastery_update);
        EventManager.StartListening(MyEvent.Heal, heal);
        EventManager.StartListening(MyEvent.CostumeUpdate, costume);
        EventManager.StartListening(MyEvent.PetUpdate, petset);
    }

    /// <summary>
    /// Time.timeScale is put back to 1 because SetBuff may have left it at 1.5 during a speed buff.
    /// </summary>
    void OnDisable()
    {
        EventManager.StopListening(MyEvent.ReTarget, NextTarget);
        EventManager.StopListening(MyEvent.MonDead, MDead);
        EventManager.StopListening(MyEvent.Dead, ImDead);
        EventManager.StopListening(MyEvent.LvUp, Lvup);
        EventManager.StopListening(MyEvent.Mastery_Update, mastery_update);
        EventManager.StopListening(MyEvent.Heal, heal);
        EventManager.StopListening(MyEvent.CostumeUpdate, costume);
        EventManager.StopListening(MyEvent.PetUpdate, petset);
        Time.timeScale = 1;

    }


    /// <summary>
    /// Deactivating first lets the level-up effect replay even when it is still active from a
    /// previous level.
    /// </summary>
    private void LvUP()
    {
        LvFx.SetActive(false);
        LvFx.SetActive(true);
    }



    /// <summary>
    /// The isDead guard makes repeated Dead events do nothing until Born clears it. In a boss
    /// battle, Insurance mastery slot 7 grants a revive as long as isRebornByMastery is false;
    /// failing that, if no paid revive was used, DeadPanel is shown and waits for Reborn or
    /// AcceptDie; once a paid revive was used, death goes to lift.Dead. Outside boss battles death
    /// always goes to lift.Dead.
    /// </summary>
    private void Dead()
    {
        if (!isDead)
        {
            isDead = true;
            isStun = false;
            Anim.SetBool("isdead", true);
            tail_Anim.enabled = false;
            GM.DeadSounds();
            if (GM.Battle.Equals(BattleStatus.Boss))
            {
                if (GM.Mastery_Point((int)MasteryType.Insurance)[7] > 0 && !isRebornByMastery)
                {
                    isRebornByMastery = true;
                    StartCoroutine(bornAction());
                }
                else if (!isRebornByCan)
                {
                    DeadPanel.SetActive(true);
                }
                else
                {
                    lift.Dead();
                }
            }
            else
            {
                lift.Dead();
            }
        }
    }

    /// <summary>
    /// Reborn effect, hidden in Awake and replayed by bornAction.
    /// </summary>
    public GameObject rebornFx;
    /// <summary>
    /// Set when the Insurance mastery revive is taken, so Dead does not grant it again while it
    /// stays true.
    /// </summary>
    public bool isRebornByMastery;
    /// <summary>
    /// Set by Reborn, so a later boss death skips DeadPanel and goes to lift.Dead.
    /// </summary>
    public bool isRebornByCan;

    /// <summary>
    /// Marks the paid revive as used before the revive sequence runs.
    /// </summary>
    public void Reborn()
    {
        isRebornByCan = true;
        StartCoroutine(bornAction());
    }

    public void AcceptDie()
    {
        lift.Dead();
    }

    /// <summary>
    /// Turning the effect off first lets it replay; Born runs two seconds after the call, one
    /// second after the effect appears.
    /// </summary>
    IEnumerator bornAction()
    {
        rebornFx.SetActive(false);
        yield return new WaitForSeconds(1f);
        rebornFx.SetActive(true);
        yield return new WaitForSeconds(1f);
        Born();

    }

    /// <summary>
    /// Indices come from Born, which clamps them to each array.
    /// </summary>
    public void ChangeBody()
    {
        Eq_Body.sprite = Eq_Armors[CurrentArmorN];
        Eq_Hood.sprite = Eq_Hoods[CurrentHoodN];
        Eq_Weapon.sprite = Eq_Weapons[CurrentWeaponN];
    }

    /// <summary>
    /// Equipment tiers chosen in Born and read by ChangeBody.
    /// </summary>
    public int CurrentHelmetN, CurrentArmorN, CurrentHoodN, CurrentWeaponN;

    /// <summary>
    /// Weapon animation speed is 1 plus 0.05 when pet 6 is owned plus attack-speed mastery, for
    /// example 1 + 0.05 + 0.2 = 1.25; the critical rate is written back into GM for other code to
    /// read.
    /// </summary>
    public void applyMasteryData()
    {
        float petValue = 0;

        if (GM.Pets[6])
        {
            petValue = 0.05f;//라이트 애완동물
        }

        Anim_Weapon.speed = 1 + petValue + GM.m_value(0,0);//공속

        GM.Status_Cri = GM.m_value(0, 1);//치명타

    }



    /// <summary>
    /// Linear scan that ignores inactive objects; returns null for an empty list or when all are
    /// inactive, and on equal distances keeps the earlier entry.
    /// </summary>
    Transform GetClosestEnemy(List<GameObject> enemies)
    {
        Transform tMin = null;
        float minDist = Mathf.Infinity;
        Vector3 currentPos = transform.position;
        for (int i = 0; i < enemies.Count; i++)
        {
            float dist = Vector3.Distance(enemies[i].transform.position, currentPos);

            if (dist < minDist && enemies[i].activeInHierarchy)
            {
                tMin = enemies[i].transform;

                minDist = dist;
            }
        }
        return tMin;
    }

    /// <summary>
    /// Current target, cleared by DeGetEnemy and set once an enemy is found.
    /// </summary>
    public Transform NearEnemys;

    /// <summary>
    /// Ignored while lifting or waiting; any running search is stopped first so only one DeGetEnemy
    /// coroutine runs at a time.
    /// </summary>
    private void GetEnemy()
    {
        if (!isLifting && !isWait)
        {
            if (getCo != null)
            {
                StopCoroutine(getCo);
            }
            getCo = StartCoroutine(DeGetEnemy());
        }
    }

    /// <summary>
    /// Read by FixedUpdate to block combat and show stunFx, and by ToRed to keep the stun tint.
    /// </summary>
    public bool isStun;
    private Coroutine stunco, getCo;
    /// <summary>
    /// Restarting the coroutine means a second stun resets the two-second timer instead of
    /// stacking.
    /// </summary>
    public void Stun()
    {
        if (stunco != null)
        {
            StopCoroutine(stunco);
        }
        stunco = StartCoroutine(stunStart());

    }

    IEnumerator stunStart()
    {

        isStun = true;
        ToStunColor();


        yield return new WaitForSeconds(2f);
        ToNormal();
        isStun = false;


    }



    /// <summary>
    /// Index 0 means nothing equipped and clears the sprite; any positive GM.Helmet or GM.Tail must
    /// be below its sprite array length.
    /// </summary>
    public void SetCostume()
    {
        if (GM.Helmet > 0)
        {
            Eq_Head.sprite = Eq_Helmet[GM.Helmet];//네임드 헬멧코드
        }
        else
        {
            Eq_Head.sprite = null;
        }

        if (GM.Tail > 0)
        {
            Eq_Tail.sprite = Eq_Tails[GM.Tail];

        }
        else
        {
            Eq_Tail.sprite = null;
        }
    }

    /// <summary>
    /// Unlike SetCostume this can pick index 0, showing that sprite instead of clearing it.
    /// </summary>
    public void RandomCostume()
    {
        Eq_Head.sprite = Eq_Helmet[UnityEngine.Random.Range(0, Eq_Helmet.Length)];
        Eq_Tail.sprite = Eq_Tails[UnityEngine.Random.Range(0, Eq_Tails.Length)];
    }

    public void SwordSound()
    {
        // Played at 0.05 volume, much quieter than HitSound.
        audios.PlayOneShot(sound_sword, 0.05f);
    }

    /// <summary>
    /// Boss sequence runs as a coroutine so the warning can play before the spawn.
    /// </summary>
    public void StartBoss()
    {
        StartCoroutine(GenBossStart());
    }

    /// <summary>
    /// Same off-then-on replay as LvUP.
    /// </summary>
    void Reflect()
    {
        reflectFx.SetActive(false);
        reflectFx.SetActive(true);
    }

    /// <summary>
    /// isWait blocks movement in FixedUpdate, damage in Hit and retargeting in GetEnemy for the
    /// 3.5-second warning; HP and skill cooldowns are refilled, and ReTarget is raised after isWait
    /// clears so GetEnemy is no longer ignored.
    /// </summary>
    IEnumerator GenBossStart()
    {
        GR.off();
        isWait = true;
        GM.FullHP();
        SM.ResetSkillCool();
        BossWarn.SetActive(false);
        BossWarn.SetActive(true);
        GM.ReBGM();
        yield return new WaitForSeconds(3.5f);
        GR.BossGen();
        isWait = false;
        EventManager.TriggerEvent(MyEvent.ReTarget);

    }

    /// <summary>
    /// Resets targeting state, including localT so the retarget timer in CharacterMoveAndAtk starts
    /// over. With no enemies left, HP is refilled outside boss battles and GR.Init is called, then
    /// the coroutine waits for the list to fill; the second wait holds MTT.MoveTo until NearEnemys
    /// is non-null.
    /// </summary>
    IEnumerator DeGetEnemy()
    {

        NearEnemys = null;
        isNearEnemy = false;
        localT = 0;
        if (GR.Enemys.Count <= 0)
        {
            if (GM.Battle != BattleStatus.Boss)
            {
                GM.FullHP();
            }
            GR.Init();
        }
        yield return new WaitUntil(() => GR.Enemys.Count > 0);
        NearEnemys = GetClosestEnemy(GR.Enemys);
        yield return new WaitUntil(() => (NearEnemys != null));

        MTT.MoveTo(NearEnemys);
    }



    private EZObjectPools.EZObjectPool clonePool;
    private GameManager GM;
    private UIManager UM;
    private UnityEngine.Events.UnityAction petset;
    private UnityEngine.Events.UnityAction heal;
    private UnityEngine.Events.UnityAction NextTarget;
    private UnityEngine.Events.UnityAction MDead;
    private UnityEngine.Events.UnityAction ImDead;
    private UnityEngine.Events.UnityAction Lvup;
    private UnityEngine.Events.UnityAction mastery_update, costume;

    /// <summary>
    /// Equipment tier is level divided by five, clamped to the last sprite: Lv_Weapon 23 gives 23 /
    /// 5 = 4, and with three weapon sprites that becomes index 2. Also refills HP and cooldowns and
    /// clears the dead, wait and stun flags so FixedUpdate resumes combat.
    /// </summary>
    public void Born()
    {

        if (GM.AscendNum.Equals(1) && GM.Floor.Equals(1))
        {
            ThirdPartyManager.instance.AskReview();
        }
        GM.ReBGM();
        GM.TempMuteBGM(true);
        int levelsPerTier = 5;
        int newWeapon = GM.Lv_Weapon / levelsPerTier;
        int newArmor = GM.Lv_Armor / levelsPerTier;
        int newHood = GM.Lv_Hood / levelsPerTier;
        CurrentWeaponN = newWeapon < Eq_Weapons.Length ? newWeapon : Eq_Weapons.Length - 1;
        CurrentArmorN = newArmor < Eq_Armors.Length ? newArmor : Eq_Armors.Length - 1;
        CurrentHoodN = newHood < Eq_Hoods.Length ? newHood : Eq_Hoods.Length - 1;
        ChangeBody();
        SM.ResetSkillCool();//쿨타임초기화
        GM.FullHP();

        isWait = false;
        isDead = false;
        isStun = false;
        wpBody.gameObject.SetActive(true);
        tail_Anim.enabled = true;

        Anim.SetBool("isdead", false);

    }

    /// <summary>
    /// Hidden when an ascend starts.
    /// </summary>
    public GameObject ascendPanel;

    /// <summary>
    /// Ignored while waiting, dead or lifting. The double option costs 300 gems; with fewer, NoGem
    /// is raised and nothing else changes. Otherwise isWait stops combat and the spawner is turned
    /// off before the ascend animation starts.
    /// </summary>
    public void AscendStart(bool isdouble)
    {
        if (!isWait && !isDead && !isLifting)
        {

            if (isdouble)
            {
                if (GM.Gem >= 300)
                {
                    GM.AddGem(-300);
                    SA.Analytics.Google.Manager.Client.SendEventHit("보석 사용", "타입 : 물고기 2배", "환생 횟수 : " + GM.AscendNum, 1, false);
                }
                else
                {
                    EventManager.TriggerEvent(MyEvent.NoGem);
                    return;
                }
            }

            UM.HideUI();
            GM.DoubleAscend = isdouble;
            isWait = true;
            ascendPanel.SetActive(false);
            GM.StopBgm();
            GR.off();
            GM.FullHP();
            SA.Analytics.Google.Manager.Client.SendEventHit("환생", "층수 : " + GM.Floor, "환생 횟수 : " + GM.AscendNum, 1, false);
            ThirdPartyManager.instance.SendEvent(TrackingEventType.Ascend, GM.Floor.ToString());
            StartCoroutine(ascend());
        }
    }

    /// <summary>
    /// At two seconds the body is tweened 1000 local units up over half a second; both effects are
    /// hidden two seconds after that.
    /// </summary>
    IEnumerator ascend()
    {
        ascfx1.SetActive(true);
        lift.Ascend();
        yield return new WaitForSeconds(2f);
        Chabody.DOLocalMoveY(1000, 0.5f);
        ascfx2.SetActive(true);

        yield return new WaitForSeconds(2f);
        ascfx1.SetActive(false);
        ascfx2.SetActive(false);
    }

    /// <summary>
    /// True while a line is on its cooldown; FixedUpdate clears it once talkT passes talkT2.
    /// </summary>
    private bool talking;


    /// <summary>
    /// Dead, Win and Start clear talking so they always speak and replace any current line; Dmg and
    /// Atk speak only when no line is active. Each line sets a random 3 to 8 second cooldown, and
    /// text and background fade out over 0.5 seconds after a 2 second delay.
    /// </summary>
    public void Talk(Msg type)
    {
        switch (type)
        {
            case Msg.Dead:
                talking = false;
                break;
            case Msg.Win:
                talking = false;
                break;
            case Msg.Start:
                talking = false;
                break;
        }
        if (!talking)
        {
            talking = true;
            talkT = 0;
            talkT2 = UnityEngine.Random.Range(3f, 8f);
            MsgTalk.text = string.Empty;
            MsgTalk.DOKill();
            MsgTalk.DOFade(1, 0);
            string[] messages = null;


            switch (type)
            {
                case Msg.Dmg:
                    messages = Msg_Dmg;
                    break;
                case Msg.Atk:
                    messages = Msg_Atk;
                    break;
                case Msg.Dead:
                    messages = Msg_Dead;
                    break;
                case Msg.Win:
                    messages = Msg_Win;
                    break;
                case Msg.Start:
                    messages = Msg_Start;
                    break;


            }

            // The background is raised only for non-empty text, so a blank pick shows no bubble.
            MsgTalk.text = messages[UnityEngine.Random.Range(0, messages.Length)];
            if (MsgTalk.text != string.Empty)
            {
                TalkBg.DOKill();
                TalkBg.DOFade(0.4f, 0);
            }
            MsgTalk.DOFade(0, 0.5f).SetDelay(2f);
            TalkBg.DOFade(0, 0.5f).SetDelay(2f);
        }
    }

    /// <summary>
    /// Ignored while waiting or lifting. Damage is GM.MonAtk times a random 0.8 to 1.2 times N.
    /// When MonAtk prints as six digits or fewer the product is taken through int with rounding up,
    /// for example 1000 × 1.07 = 1070; larger values use BigInteger.Multiply with the float factor.
    /// Boss weapons pass N = 5.
    /// </summary>
    public void Hit(int N)
    {
        if (!isWait && !isLifting)
        {

            Talk(Msg.Dmg);

            float ran = UnityEngine.Random.Range(0.8f, 1.2f);

            BigInteger result = 0;

            string atkText = GM.MonAtk.ToString();
            if (atkText.Length <= 6)
            {
                result = new BigInteger(Mathf.CeilToInt(int.Parse(atkText) * ran));
            }
            else
            {
                result = BigInteger.Multiply(GM.MonAtk, ran);
            }

            result *= N;
            GM.AddHp(-result);

            setHpBar();
            HG.GenHUD(result, myT.position, HudType.DMG2);
        }


    }

    /// <summary>
    /// Fill is GM.CurrentHP divided by GM.Armor; the back gage snaps to it at once while the front
    /// gage tweens over one second, and the fraction is kept in h for the mad check.
    /// </summary>
    public void setHpBar()
    {

        float ngageSizeX = BigInteger.FloatDivde(GM.CurrentHP, GM.Armor);

        HpGage.DOKill();
        HpGageBack.DOKill();

        HpGage.DOScaleX(ngageSizeX, 1f);
        HpGageBack.DOScaleX(ngageSizeX, 0);
        h = ngageSizeX;
    }

    /// <summary>
    /// Set by FixedUpdate while Insurance mastery slot 3 is owned and HP is under half; shows
    /// MadFx.
    /// </summary>
    public bool isMad;

    /// <summary>
    /// Each kill adds to the count and reopens a 0.2-second window for the next kill to extend the
    /// combo.
    /// </summary>
    private void MonDead()
    {
        MonDeadN++;
        MonDeadT = 0.2f;
    }

    private float MonDeadT;
    private int MonDeadN;
    private float talkT, talkT2;


    /// <summary>
    /// Magic mastery slot 7 resets skill cooldowns on each combo. ComboCheck only calls this with
    /// more than two kills, so labels run 3 WOW, 4 GOOD, 5 AWESOME, 6 or more PERFECT, and
    /// gradients needs four entries. The label pops down from 1.2 scale, shrinks to zero after 1.5
    /// seconds and is then hidden; the count and window are cleared at the end.
    /// </summary>
    private void ShowCombo()
    {
        if (GM.Mastery_Point((int)MasteryType.Magic)[7] > 0)
        {
            SM.ResetSkillCool();
        }
        Combo.SetActive(false);
        Combo.SetActive(true);
        comboTrans.DOKill();

        comboTrans.localScale = Vector3.one;

        comboTrans.DOScale(Vector3.one * 1.2f, 0.5f)
            .From()
            .SetEase(Ease.InBack);

        comboTrans.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).SetDelay(1.5f).OnComplete(() =>
        {

            Combo.SetActive(false);
        });

        if (MonDeadN <= 3)
        {
            ComboLabel.text = "WOW!";
            ComboLabel.colorGradientPreset = gradients[0];
        }
        else if (MonDeadN <= 4)
        {
            ComboLabel.text = "GOOD!";
            ComboLabel.colorGradientPreset = gradients[1];
        }
        else if (MonDeadN <= 5)
        {
            ComboLabel.text = "AWESOME!";
            ComboLabel.colorGradientPreset = gradients[2];
        }
        else
        {
            ComboLabel.text = "PERFECT!";
            ComboLabel.colorGradientPreset = gradients[3];
        }

        ComboKillLabel.text = MonDeadN + " KILL!";



        MonDeadN = 0;
        MonDeadT = 0;
    }

    /// <summary>
    /// Zero or negative amounts show nothing and change nothing.
    /// </summary>
    public void Heal(BigInteger value)
    {
        if (value > 0)
        {
            HG.GenHUD(value, myT.position, HudType.Heal);
            GM.AddHp(value);
        }
    }

    /// <summary>
    /// Inside FixedUpdate, Time.deltaTime returns the fixed step, so every timer here advances once
    /// per physics tick. Combat runs only when not lifting, dead, waiting or stunned; otherwise
    /// movement is stopped, the weapon lowered and the direction marker hidden.
    /// </summary>
    void FixedUpdate()
    {
        ComboCheck();



        if (talking)
        {
            talkT += Time.deltaTime;
        }
        if (talkT > talkT2)
        {
            talking = false;
        }
        if (isDead)
        {
            wpBody.gameObject.SetActive(false);
            isMad = false;
        }
        else
        {
            if (GM.Mastery_Point((int)MasteryType.Insurance)[3] > 0)
            {
                if (h < 0.5f)
                {
                    isMad = true;
                }
                else
                {
                    isMad = false;
                }
            }
            else
            {
                isMad = false;

            }
        }
        stunFx.SetActive(isStun);
        MadFx.SetActive(isMad);

        if (!isLifting && !isDead && !isWait && !isStun)
        {

            CharacterMoveAndAtk();
            RotDir();
            Direction.gameObject.SetActive(true);
        }

        else
        {
            if (MTT.isMoving)
            {
                MTT.StopMove();
            }
            SetWeapon(false);
            wpBody.eulerAngles = Vector3.zero;
            Anim.SetBool("isMove", false);
            Direction.gameObject.SetActive(false);
        }

        SetBuff();

    }

    /// <summary>
    /// Flags read elsewhere, refreshed by SetBuff every tick.
    /// </summary>
    public bool isBuffAtk, isBuffCoin, isBuffSpeed;

    /// <summary>
    /// Dividing by timeScale makes the timers count real seconds: at 1.5 scale each tick removes
    /// its step divided by 1.5, and ticks come 1.5 times as often. Time.timeScale is set on every
    /// tick, so any other change to it is overwritten here.
    /// </summary>
    private void SetBuff()
    {
        if (GM.buffTime_Atk > 0)
        {
            GM.buffTime_Atk -= Time.deltaTime / Time.timeScale;
            isBuffAtk = true;
        }
        else
        {
            isBuffAtk = false;
        }

        if (GM.buffTime_speed > 0)
        {
            GM.buffTime_speed -= Time.deltaTime / Time.timeScale;
            Time.timeScale = 1.5f;
            isBuffSpeed = true;
        }
        else
        {
            Time.timeScale = 1;
            isBuffSpeed = false;
        }
        if (GM.buffTime_Coin > 0)
        {
            GM.buffTime_Coin -= Time.deltaTime / Time.timeScale;
            isBuffCoin = true;
        }
        else
        {

            isBuffCoin = false;
        }
    }

    /// <summary>
    /// Near an enemy the marker takes the angle from the enemy to the weapon; otherwise it eases
    /// toward tempDir, the angle from DirCo.
    /// </summary>
    private void RotDir()
    {
        if (isNearEnemy)
        {
            Direction.eulerAngles = SeeAngle(NearEnemys.position, wpBody.position);
        }
        else
        {
            Direction.rotation = Quaternion.Lerp(Direction.rotation, Quaternion.AngleAxis(tempDir.z, Vector3.forward), Time.deltaTime * 2f);
        }
    }

    /// <summary>
    /// dir1 and dir2 are the current and previous sampled positions; tempDir is the angle from the
    /// current to the previous one.
    /// </summary>
    Vector3 dir1, dir2, tempDir;

    private Vector3 mypos;
    private Vector3 lastpos;
    /// <summary>
    /// Samples every 0.05 seconds and updates tempDir only when the character has moved, so
    /// standing still keeps the last heading. Both DirCo and RotDir point Direction's right axis
    /// away from the travel or enemy side, which is why dash pushes along its negative.
    /// </summary>
    IEnumerator DirCo()
    {
        while (true)
        {
            dir1 = myT.position;
            if (dir2 != dir1)
            {

                tempDir = SeeAngle(dir1, dir2);
            }
            dir2 = myT.position;
            yield return new WaitForSeconds(0.05f);
        }
    }

    /// <summary>
    /// Three kills each within 0.2 seconds of the last leave MonDeadN at 3, so ShowCombo runs as
    /// the window closes; when the window has already expired the count resets.
    /// </summary>
    private void ComboCheck()
    {
        if (MonDeadT > 0)
        {
            MonDeadT -= Time.deltaTime;
            if (MonDeadN > 2 && MonDeadT < 0.01f)
            {
                ShowCombo();
            }
        }
        else
        {
            MonDeadN = 0;
        }
    }

    /// <summary>
    /// Copying y into z puts lower objects in front. Facing comes from MTT while moving and from
    /// the target's x side when within 1.2 units, where the weapon swings and movement stops. Being
    /// stuck on the same position while moving, or idle with no enemy in reach, grows two timers:
    /// past 0.5 seconds ReTarget is raised on every tick until DeGetEnemy resets localT, and past 3
    /// seconds the character is moved to the origin.
    /// </summary>
    void CharacterMoveAndAtk()
    {
        mypos = myT.position;
        mypos.z = mypos.y;
        myT.position = mypos;
        if (isLeft)
        {
            Body.localScale = leftVec;
        }
        else
        {
            Body.localScale = RightVec;
        }

        if (MTT.isMoving)
        {
            Anim.SetBool("isMove", true);
            isLeft = MTT.isLeft;
            wpBody.eulerAngles = Vector3.zero;
        }
        else
        {
            Anim.SetBool("isMove", false);

        }
        if (NearEnemys != null)
        {
            float dis = Vector2.Distance(wpBody.position, NearEnemys.position);
            isNearEnemy = dis < 1.2f;
            if (isNearEnemy)
            {
                SetWeapon(true);


                isLeft = NearEnemys.position.x <= myT.position.x;

                wpBody.eulerAngles = GetAngle(NearEnemys.position, wpBody.position);
                if (MTT.isMoving)
                {
                    MTT.StopMove();
                }
            }
            else
            {
                SetWeapon(false);
            }
        }
        else
        {
            isNearEnemy = false;
            SetWeapon(false);
        }
        // Vector3.Equals compares components exactly, so any movement at all counts as not stuck.
        isStuck = mypos.Equals(lastpos) && MTT.isMoving && !isNearEnemy;

        isFind = !MTT.isMoving && !isNearEnemy;

        if (isStuck || isFind)
        {
            localT += Time.deltaTime;
            stuckT += Time.deltaTime;

            if (localT > 0.5f)
            {
                EventManager.TriggerEvent(MyEvent.ReTarget);
            }
            if (stuckT > 3f)
            {
                myT.position = Vector3.zero;
                stuckT = 0;
            }
        }
        else
        {
            stuckT = 0;
        }
        lastpos = mypos;
    }


    /// <summary>
    /// Retarget timer, reset to zero by DeGetEnemy.
    /// </summary>
    private float localT;

    /// <summary>
    /// Does nothing while the weapon body is hidden, as FixedUpdate keeps it after death until
    /// Born; otherwise each call also zeroes the rigidbody velocity.
    /// </summary>
    void SetWeapon(bool yes)
    {
        if (wpBody.gameObject.activeSelf)
        {
            rigid.velocity = Vector2.zero;
            Anim_Weapon.SetBool("isNearEnemy", yes);
        }

    }


    /// <summary>
    /// Stuck timer; cleared when progress is made or after the origin teleport.
    /// </summary>
    private float stuckT;
    private float FindT;
    public bool isStuck;
    private bool isFind;

    /// <summary>
    /// Dodge chance is 0.03 with pet 2 plus mastery evasion, for example 0.03 + 0.1 = 13%; reflect
    /// is rolled independently only when dodge fails. Weapons with no Monster or Boss parent skip
    /// both rolls and always hit. Boss weapons also flash red and deal five times damage.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {
        float dodge = 0;
        if (GM.Pets[2])//보스 애완동물
        {
            dodge = 0.03f;
        }
        if (other.CompareTag("Weapon"))
        {
            if (other.transform.GetComponentInParent<Monster>() != null)
            {
                if (UnityEngine.Random.value < dodge + GM.m_value(1, 0))//회피
                {
                    other.transform.GetComponentInParent<Monster>().Miss();
                    return;
                }
                else if (UnityEngine.Random.value < GM.m_value(1, 1))//반사율
                {
                    other.transform.GetComponentInParent<Monster>().Reflect();
                    Reflect();
                    return;
                }
            }
            Hit(1);


        }
        else if (other.CompareTag("WeaponBoss"))
        {
            if (other.transform.GetComponentInParent<Boss>() != null)
            {
                if (UnityEngine.Random.value < dodge + GM.m_value(1, 0))//회피
                {
                    other.transform.GetComponentInParent<Boss>().Miss();
                    return;
                }
                else if (UnityEngine.Random.value < GM.m_value(1, 1))//반사율
                {
                    other.transform.GetComponentInParent<Boss>().Reflect();
                    Reflect();
                    return;
                }
            }
            ToRed();
            Hit(5);
        }
    }


    /// <summary>
    /// Signed shortest difference, from -180 to 180 degrees, between the polar angles of the two
    /// vectors taken from the origin, stored in z.
    /// </summary>
    private Vector3 angle(Vector3 source, Vector3 target)
    {
        Vector3 r = Vector3.zero;
        r.z = Mathf.DeltaAngle(Mathf.Atan2(source.y, source.x) * Mathf.Rad2Deg, Mathf.Atan2(target.y, target.x) * Mathf.Rad2Deg);
        return r;
    }

    /// <summary>
    /// Angle from vStart to vEnd, minus 180 when facing right because Body is mirrored. Called with
    /// the enemy first: an enemy straight left gives 0, and an enemy straight right gives 180 - 180
    /// = 0, so the weapon keeps the same swing angle on both sides.
    /// </summary>
    Vector3 GetAngle(Vector3 vStart, Vector3 vEnd)
    {
        Vector2 v2 = vEnd - vStart;
        Vector3 r = Vector3.zero;
        if (isLeft)
        {
            r.z = Mathf.Atan2(v2.y, v2.x) * Mathf.Rad2Deg;
        }
        else
        {
            r.z = Mathf.Atan2(v2.y, v2.x) * Mathf.Rad2Deg - 180;
        }
        return r;
    }

    /// <summary>
    /// Unadjusted angle from vStart to vEnd, in degrees on z.
    /// </summary>
    Vector3 SeeAngle(Vector3 vStart, Vector3 vEnd)
    {
        Vector2 v2 = vEnd - vStart;
        Vector3 r = Vector3.zero;

        r.z = Mathf.Atan2(v2.y, v2.x) * Mathf.Rad2Deg;

        return r;
    }

    public void Skill_Dash()
    {
        StartCoroutine(dash());
    }

    /// <summary>
    /// The list is copied first so spawn or death changes do not affect the loop; every enemy
    /// within 8 units is tweened to the weapon point over 0.3 seconds.
    /// </summary>
    public void Skill_Grap()
    {
        var enemies = GR.Enemys.ToArray();

        for (int i = 0; i < enemies.Length; i++)
        {
            if (Vector2.Distance(myT.position, enemies[i].transform.position) < 8f)
            {
                enemies[i].transform.DOMove(wp.position, 0.3f);
            }
        }
    }

    /// <summary>
    /// Movement is stopped before the push so MoveToTarget does not steer against it. Ten
    /// afterimages are placed one per physics step, each fading from 0.5 to 0 over a second before
    /// returning to the pool; then velocity is cleared and ReTarget picks a new target.
    /// </summary>
    IEnumerator dash()
    {

        MTT.StopMove();
        rigid.AddForce(Direction.right * -1000);

        int limit = 10;
        while (limit > 0)
        {
            limit--;
            GameObject em;
            clonePool.TryGetNextObject(myT.position, Quaternion.identity, out em);
            em.SetActive(true);
            var sr = em.transform.Find("sprite").GetComponent<SpriteRenderer>();
            sr.DOKill();
            sr.DOFade(0.5f, 0);
            sr.DOFade(0f, 1f).OnComplete(() =>
            {
                em.SetActive(false);
            });
            yield return new WaitForFixedUpdate();
        }

        rigid.velocity = Vector2.zero;
        EventManager.TriggerEvent(MyEvent.ReTarget);

    }




}
