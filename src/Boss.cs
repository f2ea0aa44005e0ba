/*
 * Runs one boss enemy. Each enable resets its looks, health and status from GameManager data.
 * FixedUpdate chases and faces the player and drives the weapon animation, and Hit applies damage
 * with critical, stun and heal rolls. While the boss is first in the generator's enemy list and in
 * melee range, a five-second countdown starts a coroutine that shows a warning effect, waits two
 * seconds, then casts the skill chosen by GM.BossSkill. Slow and stun run as restartable
 * coroutines whose flags gate movement, tint and attacks. At zero health, Dead grants rewards,
 * fires events and deactivates the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EZObjectPools;
using MEC;
using DG.Tweening;
using ScottGarland;
public class Boss : MonoBehaviour {
    public SpriteRenderer img_Head;
    public SpriteRenderer img_Body;
    public SpriteRenderer img_Weapon;
    Generator generator;
    public SpriteRenderer body;
    public GameObject Shadow;
    /// <summary>
    /// Current and full health. The gauge fraction h is HP / HPOrigin, recomputed after every
    /// damage or heal.
    /// </summary>
    BigInteger HP, HPOrigin;
    MyCharacter MC;
    Vector3 mypos;
    Transform myT;
    public GameObject Fx;
    HUDGen HG;
    Transform chT;
    bool isTarget;
    public bool isLeft;
    /// <summary>
    /// Body x-scale of +1 or -1, used to mirror the sprite toward the player; isLeft picks which
    /// one.
    /// </summary>
    Vector3 leftVec = new Vector3(1, 1, 1), RightVec = new Vector3(-1, 1, 1);
    public Transform Body;
    Rigidbody2D rigid;
    public bool isDead;
    public PhysicsMaterial2D pm, pm0;



    public Transform HpGage;
    public GameObject HPObj;
    public Transform Arrow;
    GetCoin getCoin;
    GetExp getExp;
    /// <summary>
    /// Body's resting local position, captured in Awake. Hit and Init restore it before tweening so
    /// repeated shakes don't drift the sprite.
    /// </summary>
    Vector3 oriPos;
    GameManager GM;
    EZObjectPool DeadFx;
    public GameObject Weapon;
    public Animator wpAnim;
    public Animator LegAnim;
    public SpriteRenderer[] myRenderer;
    public GameObject MissObj;
    public GameObject StunObj;
    bool isMelee;
    /// <summary>
    /// Small upward offset added to the player's position when aiming the arrow and weapon.
    /// </summary>
    Vector3 magPos = new Vector3(0, 0.1f, 0);
    Generator GR;
    /// <summary>
    /// Seconds of close-range time left before the next skill cast. isSkill blocks a second cast
    /// and freezes the weapon's aim.
    /// </summary>
    float skillT;
    bool isSkill;
    private void Awake() {
        GM = GameManager.Instance;
        GR = FindObjectOfType<Generator>();
        rigid = GetComponent<Rigidbody2D> ();
        generator = FindObjectOfType<Generator>();
        MC = FindObjectOfType<MyCharacter>();
        chT = MC.transform;
        HG = FindObjectOfType<HUDGen>();
        myT = transform;
        getCoin = FindObjectOfType<GetCoin>();
        getExp = FindObjectOfType<GetExp>();

        // Must be captured before Init or Hit run, since both reset Body to this value.
        oriPos = Body.localPosition;
        DeadFx = GameObject.Find("BoneGenerator").GetComponent<EZObjectPool>();
        // Replaces the inspector array with the sprite renderers found under Body; ToWhite and
        // ToNormal tint these.
        myRenderer = Body.GetComponentsInChildren<SpriteRenderer>();
    }
    void Start()
    {

    }
    private void OnEnable()
    {
        // Init runs on every activation, so each reactivation starts from a full reset.
        Init();
    }
    void Init()
    {
        // The map type indexes MyCharacter's boss sprite arrays, so it must lie within their
        // bounds.
        mapType = GM.MapType;
        img_Head.sprite = MC.monHeadsBoss[mapType];
        img_Body.sprite = MC.monBodysBoss[mapType];
        img_Weapon.sprite = MC.monWeaponsBoss[mapType];
        // Coin flip between a boss that always shows its weapon and one that can switch to the
        // aiming arrow (see MeleeAtk).
        isMelee = Random.value < 0.5f;
        gameObject.layer = 9;
        body.DOKill();
        body.color = Color.white;
        MissObj.SetActive(false);
        StunObj.SetActive(false);
        // Boss health is ten times the current monster HP from GameManager.
        HPOrigin = GM.MonHp * 10;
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
        h = 1;
        skillT = 5;
        isSkill = false;
        // Clears leftover skill effects, slow or stun flags, and tint, so nothing from an earlier
        // life carries over.
        StopSkill();
        SetNormal();
    }
    /// <summary>
    /// Chooses the hit tint. Stun colour takes priority over blue for slow. With neither state
    /// active, a red flash is shown and ToNormal clears it 0.1 s later.
    /// </summary>
    void ToWhite()
    {
        if (isStun)
        {
            for (int i = 0; i < myRenderer.Length; i++)
            {
                myRenderer[i].color = MC.StunColor;
            }
        }
        else if(isSlow)
        {
            for (int i = 0; i < myRenderer.Length; i++)
            {
                myRenderer[i].color = Color.blue;
            }
        }
        else
        {
            for (int i = 0; i < myRenderer.Length; i++)
            {
                myRenderer[i].color = Color.red;
            }
            // Invoke looks the method up by name, so renaming ToNormal stops the flash from
            // clearing.
            this.Invoke("ToNormal", 0.1f);
        }
       
    }
    void ToNormal()
    {
        for (int i = 0; i < myRenderer.Length; i++)
        {
            myRenderer[i].color = Color.white;
        }
    }
    /// <summary>
    /// Any collider tagged Weapon deals GameManager's base damage as a normal hit.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Weapon"))
        {
            Hit(GM.Damage, DmgType.Normal, EffectType.None, EffectType.None);
        }
    }
    /// <summary>
    /// Shakes the body even when the boss is already dead. For a live boss, it scales damage
    /// randomly, applies type-specific bonuses and effects, subtracts from HP, updates the gauge
    /// and tint, and calls Dead at zero.
    /// </summary>
    public void Hit(BigInteger dmg, DmgType type, EffectType effect1, EffectType effect2)
    {
        Body.DOKill();
        Body.localPosition = oriPos;
        Body.DOShakePosition(0.1f, 0.3f, 5, 90, false, true);
        if (!isDead)
        {
            float rand = UnityEngine.Random.Range(0.45f, 0.55f);
            // Roughly halves the damage. For example, 100 with rand 0.5 becomes 50 before any
            // bonus.
            dmg = BigInteger.Multiply(dmg, rand);
            if (type.Equals(DmgType.Skill))
            {
                HG.GenHUD(dmg, myT.position, HudType.SKL);
                Vector2 dir = chT.position - myT.position;

                // dir points from the boss to the player, so it is negated to knock the boss away.
                rigid.AddForce(dir.normalized * -1000);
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
                // Normal hits get crit and bonus multipliers only when the player's nearest target
                // is this boss. Otherwise the scaled damage is shown as is. With no target at all,
                // no number is shown, but HP still drops.
                if (MC.NearEnemys != null)
                {
                    if (MC.NearEnemys.Equals(myT))
                    {
                        HPObj.SetActive(true);
                        Fx.SetActive(false);
                        // Turning the effect off and on restarts it even if it is still playing.
                        Fx.SetActive(true);
                        float cri = 0;
                        if (GM.Pets[4]) 
                            cri = 0.03f;
                        // Crit chance is Status_Cri, plus 0.03 when pet 4 is owned.
                        if (UnityEngine.Random.value < GM.Status_Cri + cri)
                        {
                            if (GM.Mastery_Point(0)[7] > 0)
                                dmg = dmg + dmg;
                            if (MC.isBuffAtk)
                                dmg = dmg + dmg;
                            if (MC.isMad)
                                dmg = dmg + BigInteger.Multiply(dmg, GM.m_value(1, 3));
                            float cri0 = 0;
                            if (GM.Pets[9])
                                cri0 = 0.15f;
                            // Triples the damage, then adds 2 × (cri0 + m_value) of it. Example:
                            // base 50, doubled by mastery to 100, with cri0 0.15 and m_value 0.1,
                            // gives 100 + 200 + 50 = 350.
                            dmg = dmg + dmg * 2 + BigInteger.Multiply(dmg, 2 * (cri0 + GM.m_value(0, 3)));
                            GM.CriSound();
                            HG.GenHUD(dmg, myT.position, HudType.Cri);
                            EventManager.TriggerEvent(MyEvent.Critical);
                        }
                        else
                        {
                            if (GM.Mastery_Point(0)[7] > 0)
                                dmg = dmg + dmg;
                            if (MC.isBuffAtk)
                                dmg = dmg + dmg;
                            if (MC.isMad)
                                dmg = dmg + BigInteger.Multiply(dmg, GM.m_value(1, 3));
                            // The non-crit path ends with a final doubling. Example: 50 doubled by
                            // mastery to 100 ends at 200.
                            dmg = dmg + dmg;
                            HG.GenHUD(dmg, myT.position, HudType.DMG);
                        }
                    }
                    else
                    {
                        HPObj.SetActive(false);
                        HG.GenHUD(dmg, myT.position, HudType.DMG);
                    }
                }
                float stun = 0;
                if (GM.Pets[3])
                    stun = 0.03f;
                // Normal hits can also stun (pet 3 adds 0.03) and heal the player by the final
                // damage (pet 8 adds 0.1). The two rolls are independent.
                if (UnityEngine.Random.value < stun + GM.m_value(1, 2))
                {
                    Stun();
                }
                float heal = 0;
                if (GM.Pets[8])
                    heal = 0.1f;
                if (UnityEngine.Random.value < heal + GM.m_value(0, 2))
                {
                    MC.Heal(dmg);
                }
            }

            HP -= dmg;
            // Clamps HP at zero so the gauge fraction stays between 0 and 1.
            if (HP < 0)
            {
                HP = 0;
            }
            h = BigInteger.FloatDivde(HP , HPOrigin);
            // A zero-duration tween sets the scale immediately, while still letting Init's DOKill
            // cancel it.
            HpGage.DOScaleX(h, 0.0f);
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
    /// <summary>
    /// BossSkillgen
    /// </summary>
    public GameObject[] skillFx1;
    public GameObject[] skillFx2;
    void ActiveSkill()
    {
        skillco = StartCoroutine(skill());
    }
    int mapType;
    Coroutine skillco;
    /// <summary>
    /// Hides all skill effects and raises the weapon's skill animation. If the player is already
    /// dead, it aborts. Otherwise it shows the warning effect, casts after two seconds, and ends
    /// the animation 0.2 s later. skillFx2 must be at least as long as skillFx1.
    /// </summary>
    IEnumerator skill()
    {
        isSkill = true;
        skillT = 5;
        for (int i = 0; i < skillFx1.Length; i++)
        {
            skillFx1[i].SetActive(false);
            skillFx2[i].SetActive(false);
        }
        if(wpAnim.gameObject.activeSelf)
            wpAnim.SetBool("SkillActive", true);
        if (MC.isDead)
        {
            if(wpAnim.gameObject.activeSelf)
                wpAnim.SetBool("SkillActive", false);
            isSkill = false;
            yield break;
        }
            
        // The BossSkill enum value indexes both effect arrays, so their order must match the enum.
        skillFx1[(int)GM.BossSkill].SetActive(true);
        yield return new WaitForSeconds(2.0f);
        BossSkills();
        yield return new WaitForSeconds(0.2f);
        if (wpAnim.gameObject.activeSelf)
            wpAnim.SetBool("SkillActive", false);
        isSkill = false;
    }
    void BossSkills()
    {
        skillFx2[(int)GM.BossSkill].SetActive(true);
        switch (GM.BossSkill)
        {
            case BossSkill.Clone:
                GR.BossGen();
                break;
            case BossSkill.Summon:
                GR.GenFamiliar(10);
                break;
            case BossSkill.Heal:
                // Restores half of max health, capped at max. At 30 of 100, HP becomes 80; from 70
                // it would reach 120 and is cut to 100.
                HP = HP + BigInteger.Multiply(HPOrigin, 0.5f);
                if (HP > HPOrigin)
                {
                    HP = HPOrigin;
                }
                h = BigInteger.FloatDivde(HP, HPOrigin);
                HpGage.DOScaleX(h, 0.0f);
                break;
            case BossSkill.Stun:
                MC.Stun();
                break;
        }
    }
    void McHeal(BigInteger value)
    {
        MC.Heal(value);
    }
    public void Reflect()
    {
        // Returned damage is ten times monster attack. It goes through Hit as a normal hit, so it
        // gets the same random scaling and target bonuses.
        Hit(GM.MonAtk * 10, DmgType.Normal, EffectType.None, EffectType.None);
    }
    public void Miss()
    {
        // Turning the popup off and on restarts its animation on repeated misses.
        MissObj.SetActive(false);
        MissObj.SetActive(true);
    }

    bool isSlow, isStun;
    Coroutine slowco;
    Coroutine stunco;
    void Slow()
    {
        // Stopping the running slow makes a repeat slow restart the five-second timer instead of
        // stacking timers.
        if(slowco != null)
        {
            StopCoroutine(slowco);
        }    
        slowco = StartCoroutine(slowStart());
    }
    void Stun()
    {
        if (stunco != null)
        {
            StopCoroutine(stunco);
        }
        // Restarts the two-second stun and the stun icon. It also cancels any skill in progress
        // and resets its countdown to five seconds.
        stunco = StartCoroutine(StunStart());
        StunObj.SetActive(false);
        StunObj.SetActive(true);
        StopSkill();
    }
    void SetNormal()
    {
        if (slowco != null)
        {
            StopCoroutine(slowco);
        }
        if (stunco != null)
        {
            StopCoroutine(stunco);
        }
        // 0.3 is the base weapon animation speed; slow halves it.
        wpAnim.speed = 0.3f;
        isSlow = false;
        isStun = false;
        StunObj.SetActive(false);
        ToNormal();
    }
    IEnumerator slowStart()
    {
        isSlow = true;
        wpAnim.speed = 0.15f;
        yield return new WaitForSeconds(5.0f);
        wpAnim.speed = 0.3f;
        isSlow = false;
        ToNormal();
    }
    IEnumerator StunStart()
    {
        isStun = true;
        // While isStun is set, Move halts the boss and MeleeAtk hides both the weapon and the
        // arrow.
        yield return new WaitForSeconds(2);
        isStun = false;
        StunObj.SetActive(false);
        ToNormal();
    }
    /// <summary>
    /// Safe to call when no skill is running. It resets the countdown and hides every skill effect.
    /// </summary>
    void StopSkill()
    {
        if (skillco != null)
        {
            StopCoroutine(skillco);
        }
        skillT = 5;
        isSkill = false;
        if(wpAnim.gameObject.activeSelf)
            wpAnim.SetBool("SkillActive", false);
        for (int i = 0; i < skillFx1.Length; i++)
        {
            skillFx1[i].SetActive(false);
            skillFx2[i].SetActive(false);
        }
    }

    void Dead()
    {
        GM.KillBossNum++;
        StopSkill();
        isDead = true;
        // Removing itself from the generator's list keeps later skill gating and targeting from
        // seeing the dead boss.
        if(generator.Enemys.Contains(gameObject))
            generator.Enemys.Remove(gameObject);
        if(GM.BossSkill.Equals(BossSkill.Summon))
        {
            GR.off();
        }
        EventManager.TriggerEvent(MyEvent.MonDead);
        EventManager.TriggerEvent(MyEvent.ReTarget);
        Arrow.gameObject.SetActive(false);
        HPObj.SetActive(false);
        rigid.drag = 4;
        rigid.sharedMaterial = pm;
        GM.DropCoinSound();
        // Example: MonCoin 100 and rand 1.2 give 120 × 5 = 600, doubled to 1200 with the coin
        // buff. The HUD shows 1200, while GenCoin receives 6000 with a count of 5 to 9, since the
        // integer Range excludes its max.
        BigInteger coin = BigInteger.Multiply(GM.MonCoin, UnityEngine.Random.Range(1f, 1.5f)) * 5;
        if (MC.isBuffCoin)
            coin = coin + coin;
        HG.GenHUD(coin, myT.position, HudType.COIN);
        gameObject.layer = 12;
        Shadow.SetActive(false);
        getCoin.GenCoin(myT.position, UnityEngine.Random.Range(5, 10), coin * 5);
        // Integer Range gives 2 to 4 exp pickups, with a value of Floor × 5.
        getExp.GenExp(myT.position, UnityEngine.Random.Range (2, 5), GM.Floor * 5);
        GameObject go;
        // The bone effect plays only if the pool has a free object.
        if (DeadFx.TryGetNextObject(myT.position, Quaternion.identity, out go))
            go.SetActive(true);
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Health gauge fraction from 0 to 1, used as the HP bar's x-scale.
    /// </summary>
    public float h;
    void FixedUpdate()
    {
        mypos = myT.position;
        // Copies y into z every step so depth follows vertical screen position.
        mypos.z = mypos.y;
        myT.position = mypos;
        if (!isDead)
        {
            float dist = Vector2.Distance(myT.position, chT.position);
            // The boss reacts only while the player is within 10 units.
            isTarget = dist < 10;
            if (isTarget)
            {
                isLeft = chT.position.x <= myT.position.x;
                if (isLeft)
                {
                    Body.localScale = leftVec;
                }
                else
                {
                    Body.localScale = RightVec;
                }
                if(!isSkill)
                {
                    Arrow.eulerAngles = GetAngle(Arrow.position, chT.position + magPos);
                    Weapon.transform.eulerAngles = GetAngle(chT.position + magPos, Weapon.transform.position);
                }
                else
                {
                    Weapon.transform.eulerAngles = Vector3.zero;
                }
                
               

                // Distance bands: 1.2 to 5 chases with the near-attack animation off; under 1.2
                // stops and attacks; 5 to 10 just chases. Move's speed drops from 7 to 3 under 3
                // units.
                if (dist < 5)
                {
                    if(dist > 1.2f)
                    {
                        Move(chT);
                        MeleeAtkStart(false);
                    }
                    else
                    {
                        // Only the first entry of GR.Enemys counts down toward a skill, so the
                        // list must be non-empty here.
                        if(GR.Enemys[0].Equals(gameObject))
                        {
                            if (!isSkill)
                            {
                                if (skillT > 0)
                                {
                                    // In FixedUpdate, Time.deltaTime is the fixed step. At the
                                    // default 0.02 s, five seconds takes 250 steps in range.
                                    skillT -= Time.deltaTime;
                                    MeleeAtkStart(true);
                                }
                                else
                                {
                                    // isSkill is set before the coroutine starts so the next step
                                    // doesn't count down again.
                                    isSkill = true;
                                    skillT = 5;
                                    ActiveSkill();
                                }
                            }
                            else
                            {
                                MeleeAtkStart(true);
                            }
                        }
                        else
                        {
                            MeleeAtkStart(true);
                        }
                        StopMove();
                    }
                    MeleeAtk(true);
                }

                else
                {
                    MeleeAtk(true);
                    Move(chT);
                }
            }
        }

        // While the player is dead, any skill is cancelled every physics step, even after the boss
        // has died.
        if(MC.isDead)
        {
            StopSkill();
        }
    }
    void MeleeAtkStart(bool yes)
    {
        if(wpAnim.gameObject.activeSelf)
            wpAnim.SetBool("isNearEnemy", yes);
    }
    /// <summary>
    /// Stun or a dead player hides both attacks. A melee boss keeps its weapon; otherwise yes picks
    /// the weapon over the arrow.
    /// </summary>
    void MeleeAtk(bool yes)
    {
        if (MC.isDead || isStun)
        {
            Weapon.SetActive(false);
            Arrow.gameObject.SetActive(false);
        }
        else
        {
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
    }
    /// <summary>
    /// Heads straight at the target at speed 7, slowing to 3 within 3 units; a stunned boss stops
    /// instead.
    /// </summary>
    void Move(Transform target)
    {
        if (!isStun)
        {
            Vector2 dir = target.position - myT.position;
            float dist = Vector2.Distance(target.position, myT.position);
            float speed = 7;
            if (dist < 3)
                speed = 3;
            rigid.velocity = dir.normalized * speed;
        }
        else
        {
            StopMove();
        }
    }
    void StopMove()
    {
        rigid.velocity = Vector2.zero;
    }
    /// <summary>
    /// Returns a z rotation pointing from vStart to vEnd. Facing right mirrors the sprite, so 180
    /// is subtracted. Example: a target straight up gives 90 facing left and -90 facing right.
    /// </summary>
    Vector3 GetAngle(Vector3 vStart, Vector3 vEnd)
    {
        Vector2 v2 = vEnd - vStart;
        Vector3 R = Vector3.zero;
        if(isLeft)
            R.z = Mathf.Atan2(v2.y, v2.x) * Mathf.Rad2Deg;
        else
            R.z = Mathf.Atan2(v2.y, v2.x) * Mathf.Rad2Deg - 180;
        return R;
    }
}
