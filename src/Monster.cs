/*
 * Runs one pooled enemy from spawn to death. OnEnable resets it whenever the pool reactivates it,
 * and FixedUpdate picks each physics step, by distance to the player, whether it chases, stops,
 * swings or aims its arrow. Hit is the one entry point for damage: trigger contacts, Reflect and
 * outside callers all go through it. Hit scales the damage, may roll slow, stun and heal, and
 * updates the HP gauge, calling Dead at zero. Dead drops coins and experience, spawns a pooled
 * effect and deactivates the object, so the next OnEnable starts it clean.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public enum DmgType { Normal, Skill }

public enum EffectType { None, Slow, Stun, Vamp }

public class Monster : MonoBehaviour
{
    public SpriteRenderer img_Head;
    public SpriteRenderer img_Body;
    public SpriteRenderer img_Bow;
    public SpriteRenderer img_Weapon;
    public SpriteRenderer img_Arrow;

    #region 레퍼런스 설정
    private Generator generator;
    #endregion
    public GameObject Shadow; //그림자
    #region 최종 수치


    /// <summary>
    /// Current and full HP; full HP is taken from the game manager on every Init, so the gauge
    /// ratio HP/HPOrigin runs from 1 down to 0.
    /// </summary>
    private ScottGarland.BigInteger HP;
    private ScottGarland.BigInteger HPOrigin;
    private MyCharacter MC;
    private Vector3 mypos;
    private Transform myT;
    public GameObject Fx;
    private HUDGen HG;
    private Transform chT;
    private bool isTarget;
    public bool isLeft;
    public Transform Body;
    private Rigidbody2D rigid;
    #endregion
    #region 움직임
    /// <summary>
    /// Body scale while the player is to the left; the right-facing vector mirrors the sprites by
    /// negating x.
    /// </summary>
    private Vector3 leftVec = new Vector3(1, 1, 1);
    private Vector3 RightVec = new Vector3(-1, 1, 1);

    private Vector3 magPos = new Vector3(0, 0.1f, 0); //게임매니저에서 총구 위치 옮길때 따라 옮겨야함!!
    #endregion
    #region 만두할 일

    public bool isDead;
    public PhysicsMaterial2D pm; //붙는 것
    public PhysicsMaterial2D pm0; //통통 튀는 것
    public Transform HpGage;

    #endregion
    #region 노티 분리(아웃라인 없으면 가장 나중에 만두에 쌓이기 때문, 바텀으로 배치한다.)
    public GameObject HPObj;
    #endregion
    #region 화살 분리(spr안에 있으면 방향 바뀔때 방향을 찾지 못함)
    public Transform Arrow;
    #endregion
    #region 코인 분리(숨겨져 있을떄는 isdead를 또 만들어야 하기 때문)
    private GetCoin getCoin;
    private GetExp getExp;
    #endregion






    private Vector3 oriPos;
    private GameManager GM;
    private int mapType;
    /// <summary>
    /// Scene lookups are cached once here and not repeated in Init, so the character, generator,
    /// HUD, coin, experience, shooter and "BoneGenerator" pool must exist before the first spawn.
    /// oriPos is the body's rest position, used later to undo shake offsets.
    /// </summary>
    private void Awake()
    {
        GM = GameManager.Instance;
        rigid = GetComponent<Rigidbody2D>();
        generator = FindObjectOfType<Generator>();
        MC = FindObjectOfType<MyCharacter>();
        chT = MC.transform;
        HG = FindObjectOfType<HUDGen>();
        myT = transform;
        getCoin = FindObjectOfType<GetCoin>();
        getExp = FindObjectOfType<GetExp>();
        oriPos = Body.localPosition;
        DeadFx = GameObject.Find("BoneGenerator").GetComponent<EZObjectPools.EZObjectPool>();
        ST = FindObjectOfType<Shoot>();
        myRenderer = Body.GetComponentsInChildren<SpriteRenderer>();
    }
    void Start()
    {

    }
    private void OnEnable()
    {

        Init();
    }
    /// <summary>
    /// Called on every activation, so all per-life state (HP, layer, physics material, drag, gauge,
    /// tweens, slow/stun) is reset here rather than in Awake.
    /// </summary>
    private void Init()
    {
        mapType = GM.MapType;


        // Sprite arrays are indexed by the current map type, so each array needs an entry for
        // every map type value.
        img_Head.sprite = MC.monHeads[mapType];
        img_Body.sprite = MC.monBodys[mapType];
        img_Bow.sprite = MC.monBows[mapType];
        img_Weapon.sprite = MC.monWeapons[mapType];
        img_Arrow.sprite = MC.monArrows[mapType];


        // Melee or ranged is rolled again on every spawn, 50/50.
        isMelee = Random.value < 0.5f;

        gameObject.layer = 9;
        MissObj.SetActive(false);
        StunObj.SetActive(false);
        HPOrigin = GM.MonHp;
        HP = HPOrigin;
        Fx.SetActive(false);
        isTarget = false;
        isDead = false;
        Shadow.SetActive(true);
        rigid.sharedMaterial = pm0;
        rigid.drag = 0;
        HPObj.SetActive(false);
        HpGage.DOKill();
        HpGage.localScale = Vector3.one;
        Body.DOKill();
        Body.localPosition = oriPos;
        Arrow.gameObject.SetActive(false);
        SetNormal();

    }
    /// <summary>
    /// Stun tint wins over slow tint, and both return before the red flash is scheduled, so a
    /// stunned or slowed enemy keeps its status colour instead of flashing red.
    /// </summary>
    void ToWhite()
    {
        if (isStun)
        {
            for (int i = 0; i < myRenderer.Length; i++)
            {
                myRenderer[i].color = MC.StunColor;
            }
            return;
        }
        if (isSlow)
        {
            for (int i = 0; i < myRenderer.Length; i++)
            {
                myRenderer[i].color = Color.blue;
            }
            return;
        }
        for (int i = 0; i < myRenderer.Length; i++)
        {
            myRenderer[i].color = Color.red;
        }
        // Red lasts 0.1 s, then ToNormal restores white.
        Invoke("ToNormal", 0.1f);
    }
    void ToNormal()
    {
        for (int i = 0; i < myRenderer.Length; i++)
        {
            myRenderer[i].color = Color.white;
        }
    }
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Weapon"))
        {
            Hit(GM.Damage, DmgType.Normal, EffectType.None, EffectType.None);
        }
    }
    /// <summary>
    /// The shake runs even on a dead enemy, because it comes before the isDead check. DOKill and
    /// the position reset stop overlapping shakes from drifting the body away from oriPos.
    /// </summary>
    public void Hit(ScottGarland.BigInteger dmg, DmgType type, EffectType effect1, EffectType effect2)
    {
        Body.DOKill();
        Body.localPosition = oriPos;
        Body.DOShakePosition(0.1f, 0.3f, 5, 90, false, true);
        if (!isDead)
        {
            // Every hit keeps 45% to 55% of the incoming damage; for example 1000 becomes 500 when
            // the roll is 0.5.
            float rand = Random.Range(0.45f, 0.55f);
            dmg = ScottGarland.BigInteger.Multiply(dmg, rand);


            if (type.Equals(DmgType.Skill))
            {
                HG.GenHUD(dmg, myT.position, HudType.SKL);
                // Skill hits push the enemy directly away from the player, since dir points from
                // enemy to player and is negated.
                Vector2 dir = chT.position - myT.position;
                rigid.AddForce(dir.normalized * -1000.0f);
                GM.CriSound();
                if (effect1.Equals(EffectType.Slow) || effect2.Equals(EffectType.Slow))
                {
                    Slow();
                }
                if (effect1.Equals(EffectType.Stun) || effect2.Equals(EffectType.Stun))
                {
                    Stun();
                }
                if (effect1.Equals(EffectType.Vamp) || effect2.Equals(EffectType.Vamp))
                {
                    McHeal(dmg);
                }
            }
            else
            {
                // Only the enemy the character is currently targeting gets the gauge, the hit
                // effect, crit rolls and buffs. Other enemies take the scaled damage with no
                // bonus, and if nothing is targeted no HUD number appears.
                if (MC.NearEnemys != null)
                {
                    if (MC.NearEnemys.Equals(myT))
                    {



                        HPObj.SetActive(true);
                        Fx.SetActive(false);
                        // Turning Fx off and on again restarts its effect even if it was still
                        // active.
                        Fx.SetActive(true);



                        float cri = 0;
                        if (GM.Pets[4])
                        {
                            cri = 0.03f;
                        }
                        bool isCri = Random.value < GM.Status_Cri + cri;

                        if (MC.isBuffAtk)
                        {
                            dmg += dmg;
                        }
                        if (MC.isMad)
                        {
                            // Mad mode adds dmg times GM.m_value(1, 3) on top of the attack-buff
                            // doubling.
                            dmg += ScottGarland.BigInteger.Multiply(dmg, GM.m_value(1, 3));
                        }


                        float petvalue = 0;
                        if (GM.Pets[9])
                        {
                            petvalue = 0.15f;
                        }
                        if (isCri)
                        {
                            // A crit gives dmg × (3 + 2 × (petvalue + m_value(0, 3))). With dmg
                            // 1000, Pets[9] owned and m_value returning 0, that is 3000 + 300 =
                            // 3300, while a non-crit would give 2000.
                            dmg += dmg * 2 + ScottGarland.BigInteger.Multiply(dmg, 2f * (petvalue + GM.m_value(0, 3)));
                            GM.CriSound();
                            HG.GenHUD(dmg, myT.position, HudType.Cri); 
                            EventManager.TriggerEvent(MyEvent.Critical);
                        }
                        else
                        {
                            dmg += dmg;
                            HG.GenHUD(dmg, myT.position, HudType.DMG);
                        }
                    }
                    else
                    {
                        HPObj.SetActive(false);

                        HG.GenHUD(dmg, myT.position, HudType.DMG);
                    }
                }
                // Pet and status rolls below apply to every non-skill hit, targeted or not. Each
                // uses its own Random.value draw.
                float slow = 0;
                if (GM.Pets[5])
                {
                    slow = 0.05f;
                }
                //슬로우
                if (Random.value < slow)
                {
                    Slow();
                }
                float stun = 0;
                if (GM.Pets[3])
                {
                    stun = 0.03f;
                }
                //스턴
                if (Random.value < stun + GM.m_value(1, 2))
                {
                    Stun();
                }

                float heal = 0;
                if (GM.Pets[8])
                {
                    heal = 0.1f;
                }
                //회복
                if (Random.value < heal + GM.m_value(0, 2))
                {
                    // The heal uses the fully scaled damage, after crit and buffs.
                    MC.Heal(dmg);
                }
            }
            // HP is clamped at 0 so the gauge ratio never goes negative.
            HP -= dmg;
            if (HP < 0)
            {
                HP = 0;
            }
            float value = ScottGarland.BigInteger.FloatDivde(HP, HPOrigin);

            // Zero duration makes the gauge scale jump at once instead of tweening.
            HpGage.DOScaleX(value, 0);
            ToWhite();
            if (HP <= 0)
            {
                Dead();
            }
            else
            {
                GM.HitSound();
            }
        }

    }
    void McHeal(ScottGarland.BigInteger value)
    {
        MC.Heal(value);
    }
    public void Miss()
    {
        MissObj.SetActive(false);
        MissObj.SetActive(true);
    }
    /// <summary>
    /// Reflected damage uses the monster's own attack value and goes through the normal-hit path,
    /// so on the targeted enemy it can still crit and get the buff bonuses.
    /// </summary>
    public void Reflect()
    {
        Hit(GM.MonAtk, DmgType.Normal, EffectType.None, EffectType.None);
    }
    Coroutine slowco, stunco;
    /// <summary>
    /// Re-slowing stops the running coroutine and starts a fresh one, so the 5 s timer restarts
    /// instead of stacking.
    /// </summary>
    void Slow()
    {

        if (slowco != null)
            StopCoroutine(slowco);
        slowco = StartCoroutine(slowStart());

    }
    void Stun()
    {
        if (stunco != null)
            StopCoroutine(stunco);
        stunco = StartCoroutine(StunStart());
        // Toggling StunObj restarts its activation so the stun marker replays on each new stun.
        StunObj.SetActive(false);
        StunObj.SetActive(true);
    }
    /// <summary>
    /// Cancels both status coroutines and restores the default weapon animator speed of 0.3, white
    /// colour and a hidden stun marker; Init calls it on each spawn.
    /// </summary>
    void SetNormal()
    {
        if (slowco != null)
            StopCoroutine(slowco);
        if (stunco != null)
            StopCoroutine(stunco);
        wpAnim.speed = 0.3f;
        isSlow = false;
        isStun = false;
        StunObj.SetActive(false);
        ToNormal();
    }
    IEnumerator slowStart()
    {
        isSlow = true;
        // Slow halves the weapon animation speed from 0.3 to 0.15 for 5 seconds.
        wpAnim.speed = 0.15f;
        yield return new WaitForSeconds(5);
        wpAnim.speed = 0.3f;
        isSlow = false;
        ToNormal();
    }
    bool isSlow, isStun; //슬로우,스턴 전에 호출하지 않을 수 있기 때문에 여기서 초기화
    /// <summary>
    /// While isStun is set, Move stops the enemy, MeleeAtk hides the weapon and arrow, and ToWhite
    /// keeps the stun tint.
    /// </summary>
    IEnumerator StunStart()
    {
        isStun = true;
        yield return new WaitForSeconds(2);
        isStun = false;
        StunObj.SetActive(false);
        ToNormal();
    }
    private void Dead()
    {

        GM.KillMonNum += 1;
        isDead = true;
        // Removing itself from the generator's list keeps it out of the living-enemy set before
        // the ReTarget event is raised.
        if (generator.Enemys.Contains(gameObject))
        {
            generator.Enemys.Remove(gameObject);
        }
        EventManager.TriggerEvent(MyEvent.MonDead);
        EventManager.TriggerEvent(MyEvent.ReTarget);

        Arrow.gameObject.SetActive(false);
        HPObj.SetActive(false);
        // Higher drag and the sticky material make the body stop quickly while it stays briefly
        // visible.
        rigid.drag = 4;
        rigid.sharedMaterial = pm;
        GM.DropCoinSound();
        // The coin value is MonCoin times 1.0 to 1.5, doubled under the coin buff. The integer
        // Random.Range excludes its upper bound, so 5 to 9 coins and 2 to 4 experience pieces
        // split the amounts.
        ScottGarland.BigInteger value = ScottGarland.BigInteger.Multiply(GM.MonCoin, Random.Range(1.0f, 1.5f));
        if (MC.isBuffCoin)
        {
            value += value;
        }

        HG.GenHUD(value, myT.position, HudType.COIN);
        gameObject.layer = 12;
        Shadow.SetActive(false);
        getCoin.GenCoin(myT.position, Random.Range(5, 10), value);
        getExp.GenExp(myT.position, Random.Range(2, 5), new ScottGarland.BigInteger(GM.Floor));

        GameObject getObj;
        if (DeadFx.TryGetNextObject(myT.position, Quaternion.identity, out getObj))
            getObj.SetActive(true);
        // Deactivating returns the object to its inactive state; reactivation runs OnEnable and
        // Init again.
        gameObject.SetActive(false);
    }
    void FixedUpdate()
    {
        mypos = myT.position;
        // Copies y into z every physics step, so depth follows the vertical position.
        mypos.z = mypos.y;
        myT.position = mypos;

        if (!isDead)
        {
            float dis = Vector2.Distance(myT.position, chT.position);
            // Beyond 10 units nothing below runs, so facing, aim and velocity keep their last
            // values.
            isTarget = dis < 10.0f;
            if (isTarget)
            {
                //왼쪽일때
                isLeft = chT.position.x <= myT.position.x;
                if (isLeft)
                {
                    Body.transform.localScale = leftVec;
                }
                //오른쪽일때
                else
                {
                    Body.transform.localScale = RightVec;
                }
                Arrow.eulerAngles = GetAngle(Arrow.position, chT.position + magPos);
                Weapon.transform.eulerAngles = GetAngle(chT.position + magPos, Weapon.transform.position);

                // Bands: at most 1.2 it stops and swings; 1.2 to 3 it chases and swings; 3 to 5 a
                // ranged enemy stops to show its arrow when ST.isOK is true and otherwise chases,
                // while a melee enemy chases; 5 to 10 it chases with the weapon off for ranged
                // enemies.
                if (dis < 5)
                {
                    if (dis < 3)
                    {

                        if (dis > 1.2f)
                        {
                            Move(chT);
                            MeleeAtkStart(false);
                        }
                        else
                        {
                            MeleeAtkStart(true);
                            StopMove();
                        }
                        MeleeAtk(true);
                    }
                    else
                    {
                        if (!isMelee)
                        {
                            if (ST.isOK)
                            {
                                MeleeAtk(false);
                                StopMove();
                            }
                            else
                            {
                                Move(chT);
                            }
                        }
                        else
                        {
                            Move(chT);
                        }
                    }

                }

                else
                {
                    MeleeAtk(false);
                    Move(chT);
                }
            }
        }



    }
    void MeleeAtkStart(bool yes)
    {
        if (wpAnim.gameObject.activeSelf)
            wpAnim.SetBool("isNearEnemy", yes);
    }
    /// <summary>
    /// Melee enemies always show the weapon. Ranged ones show the weapon when yes is true and the
    /// arrow otherwise, and both are hidden while the player is dead or waiting or the enemy is
    /// stunned.
    /// </summary>
    void MeleeAtk(bool yes)
    {
        if (MC.isDead || MC.isWait || isStun)
        {
            Weapon.SetActive(false);
            Arrow.gameObject.SetActive(false);
            return;
        }
        if (isMelee)
        {

            Weapon.SetActive(true);
            Arrow.gameObject.SetActive(false);
        }
        else
        {
            Weapon.SetActive(yes);
            Arrow.gameObject.SetActive(!yes);
        }

    }
    void Move(Transform target)
    {
        if (!isStun)
        {
            LegAnim.SetBool("isMove", true);
            Vector2 dir = target.position - myT.position;
            float distance = Vector2.Distance(target.position, myT.position);
            // Speed drops from 7 to 3 inside 3 units; for example at distance 2 the velocity is
            // the unit direction times 3.
            float speed = 7;
            if (distance < 3)
            {
                speed = 3;
            }
            rigid.velocity = dir.normalized * speed;
        }
        else
        {
            StopMove();
        }

    }
    void StopMove()
    {
        LegAnim.SetBool("isMove", false);
        rigid.velocity = Vector2.zero;
    }
    /// <summary>
    /// Returns a z rotation pointing from vStart to vEnd, in degrees from Atan2. When facing right,
    /// 180 is subtracted because the body is mirrored; for example a vector (1, 0) gives 0 facing
    /// left and -180 facing right.
    /// </summary>
    private Vector3 GetAngle(Vector3 vStart, Vector3 vEnd)
    {


        Vector2 v2 = vEnd - vStart;
        Vector3 v3 = Vector3.zero;
        if (isLeft)
        {

            v3.z = Mathf.Atan2(v2.y, v2.x) * Mathf.Rad2Deg;
        }
        else
        {
            v3.z = (Mathf.Atan2(v2.y, v2.x) * Mathf.Rad2Deg) - 180;
        }

        return v3;

    }


    public GameObject Weapon;
    public Animator wpAnim, LegAnim;
    public SpriteRenderer[] myRenderer;
    Shoot ST;
    bool isMelee; //true=근접, false = 원거리
    public GameObject MissObj;
    public GameObject StunObj;

    EZObjectPools.EZObjectPool DeadFx;
}
