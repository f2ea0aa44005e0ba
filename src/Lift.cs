/*
 * Plays the lift animation and runs the floor-change sequences. On NextFloor, TakeOn saves and
 * runs up(true): the lift drops in, the hero boards, the lift leaves, the screen fades and Floor
 * is incremented. After that, TakeOff runs up(false), which rebuilds the map and lowers the lift
 * so the hero steps out. Dead and Ascend use the same helpers to restart the current floor or to
 * reward Fish and reload the Intro scene. MC.isLifting stays true from the start of each ride
 * until the arrival ends, and Generator checks it.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using ScottGarland;
using EZObjectPools;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class Lift : MonoBehaviour
{
    public SpriteRenderer rope1, rope2;
    public Transform body, gear, shadow, doorL, doorR;
    /// <summary>
    /// Local x of doorL when open (doorX) and when closed (doorX0). doorR uses the same values
    /// mirrored to negative x.
    /// </summary>
    float doorX = -0.7f;
    float doorX0 = -0.27f;
    MyCharacter MC;
    public Transform Chabody;
    public Transform liftPos;
    GameManager GM;
    UIManager UM;
    SkillManager SM;

    public SpriteRenderer dL, dR;

    Fade fade;
    Generator GR;
    
    public EZObjectPool potPool;
    public Sprite[] potimgs;

    /// <summary>
    /// Cached so the same delegate is passed to StartListening and StopListening.
    /// </summary>
    UnityAction nextF;
    
    Collider2D checkResult;
    
    void Awake()
    {
        GM = GameManager.Instance;
        MC = FindObjectOfType<MyCharacter>();
        UM = FindObjectOfType<UIManager>();
        fade = FindObjectOfType<Fade>();
        SM = FindObjectOfType<SkillManager>();
        GR = FindObjectOfType<Generator>();
        nextF = TakeOn;
    }

    private void OnEnable()
    {
        EventManager.StartListening(MyEvent.NextFloor,nextF);
    }

    private void OnDisable()
    {
        EventManager.StopListening(MyEvent.NextFloor, nextF);
    }

    void Start()
    {
    }

    [ContextMenu("Test")]
    public void TakeOn()
    {
        // Progress is saved before the ride starts.
        GM.Save();
        MC.Talk(Msg.Win);
        SM.ResetSkillCool();
        StartCoroutine(up(true));
    }

    public void Dead()
    {
        StartCoroutine(dead());
    }

    IEnumerator dead()
    {
        MC.Talk(Msg.Dead);

        // isFail is set only for a death during a boss fight.
        if (GM.Battle.Equals(BattleStatus.Boss))
        {
            GM.isFail = true;
        }
        
        yield return new WaitForSeconds(1f);
        fade.Up();
        yield return new WaitForSeconds(1f);
        // Floor is not incremented here, so after this reset the lift returns the hero to the same
        // floor.
        GR.AllOff();
        MC.remainEnemyN = MC.EnemyNDefault;
        GM.SetMonStatus();
        GM.FullHP();
        UM.Init();
        yield return new WaitForSeconds(1f);
        UM.CloseBtns();
        fade.Down();
        SM.ResetSkillCool();
        StartCoroutine(up(false));
    }

    public void Ascend()
    {
        StartCoroutine(asc());
    }

    IEnumerator asc()
    {
        UM.CloseBtns();
        yield return new WaitForSeconds(2f);
        fade.Up();
        yield return new WaitForSeconds(1f);
        // DoubleAscend doubles the Fish reward.
        if (GM.DoubleAscend)
        {
            GM.AddFish(GM.AscendFish(true, GM.Floor)*2);
        }
        else
        {
            GM.AddFish(GM.AscendFish(true, GM.Floor));
        }
        
        // The reward reads GM.Floor before AscendReset is called.
        GM.AscendReset();
        MC.remainEnemyN = MC.EnemyNDefault;
        GM.SetMonStatus();
        GM.FullHP();
        UM.Init();
        
        yield return new WaitForSeconds(1f);
        
        SceneManager.LoadScene("Intro");
    }

    /// <summary>
    /// Arrival entry point, called at the end of up(true). It resets the enemy count and UI, then
    /// lowers the lift.
    /// </summary>
    public void TakeOff()
    {
        MC.remainEnemyN = MC.EnemyNDefault;
        GM.SetMonStatus();
        UM.Init();
        fade.Down();
        StartCoroutine(up(false));
    }
    /// <summary>
    /// TakeOn true means the hero boards and rides away. False means the new map is built, the lift
    /// descends with the hero inside and the hero steps out.
    /// </summary>
    IEnumerator up(bool TakeOn)
    {
        if (!TakeOn)
        {
            System.GC.Collect();
            yield return new WaitForSeconds(0.1f);
            NewMapSetting();
            UM.ShowUI();
            // A floor re-entered during a boss fight returns to BeforeBoss, and the buttons are
            // closed for that state.
            if (GM.Battle.Equals(BattleStatus.Boss))
            {
                GM.Battle =BattleStatus.BeforeBoss;
            }
            MC.Born();
            MC.transform.position = Vector3.zero;
            if (GM.Battle.Equals(BattleStatus.BeforeBoss))
            {
                UM.CloseBtns();
            }

            MC.isRebornByMastery = false;
            MC.isRebornByCan = false;
        }
        // Set before any animation, so Generator.Gen spawns nothing until the arrival clears it.
        MC.isLifting = true;
        Vector3 pos = new Vector3(0, 10f, 0.2f);
        Vector2 size = new Vector2(0.09375f, 5f);
        Vector2 size2 = new Vector2(0.09375f, 30f);

        Vector3 scale = Vector3.zero;

        Vector3 rot = new Vector3(0, 0, -10f);

        shadow.localScale = scale;

        doorL.DOLocalMoveX(doorX0, 0f).SetEase(Ease.OutBack);

        doorR.DOLocalMoveX(-doorX0, 0f).SetEase(Ease.OutBack);
        
        if (!TakeOn)
        {
            Chabody.SetParent(liftPos);
            Chabody.DOLocalMove(Vector3.zero, 0f).SetEase(Ease.OutBack);
            // Sorting order 3 draws the doors over the hero while it is inside the lift; 0 lets
            // the hero show in front.
            dL.sortingOrder = 3;
            dR.sortingOrder = 3;
        }
        else
        {
            dL.sortingOrder = 0;
            dR.sortingOrder = 0;
            Chabody.SetParent(MC.transform);
            Chabody.DOLocalMove(Vector3.zero, 0f).SetEase(Ease.OutBack);
        }

        // Lowering: about 100 fixed steps lengthen rope1 from 5 to 15 and move the body from y 10
        // to 0. The shadow grows from 0 to scale 1 and the gear turns 10° each step.
        while (size.y < 15f)
        {
            size.y += 0.1f;
            size2.y -= 0.1f;

            pos.y -= 0.1f;

            scale += 0.01f * Vector3.one;

            rope1.size = size;
            rope2.size = size2;
            body.localPosition = pos;

            shadow.localScale = scale;

            gear.localEulerAngles += rot;

            yield return new WaitForFixedUpdate();
        }

        // The doors open, the hero is moved between the lift and MC, and then the doors close.
        doorL.DOLocalMoveX(doorX, 0.5f).SetEase(Ease.OutBack);

        doorR.DOLocalMoveX(-doorX, 0.5f).SetEase(Ease.OutBack);

        yield return new WaitForSeconds(0.5f);
        if (!TakeOn)
        {
            Chabody.SetParent(MC.transform);
            Chabody.DOLocalMove(Vector3.zero, 0.5f).SetEase(Ease.OutBack);
            MC.Talk(Msg.Start);
        }
        else
        {
            Chabody.SetParent(liftPos);
            Chabody.DOLocalMove(Vector3.zero, 0.5f).SetEase(Ease.OutBack);
        }
        

        yield return new WaitForSeconds(1f);

        if (!TakeOn)
        {
            dL.sortingOrder = 0;
            dR.sortingOrder = 0;
        }
        else
        {
            dL.sortingOrder = 3;
            dR.sortingOrder = 3;
        }
        
        doorL.DOLocalMoveX(doorX0, 0.5f).SetEase(Ease.InBack);

        doorR.DOLocalMoveX(-doorX0, 0.5f).SetEase(Ease.InBack);

        yield return new WaitForSeconds(0.7f);

        pos = new Vector3(0, 0.165f, 0.2f);
        size = new Vector2(0.09375f, 15f);
        size2 = new Vector2(0.09375f, 20f);

        if (TakeOn)
        {
            fade.Up();
        }
        
        // Raising: about 50 steps of 0.2 shorten rope1 back to 5. They lift the body by about 10,
        // shrink the shadow from 1 to 0 and spin the gear 20° each step in the other direction.
        while (size.y > 5f)
        {

            size.y -= 0.2f;
            size2.y += 0.2f;

            pos.y += 0.2f;

            scale -= 0.02f * Vector3.one;

            rope1.size = size;
            rope2.size = size2;
            body.localPosition = pos;

            shadow.localScale = scale;

            gear.localEulerAngles -= rot * 2;

            yield return new WaitForFixedUpdate();
        }
        yield return new WaitForSeconds(0.1f);

        if (!TakeOn)
        {
            // Only an arrival frees the hero, shows the boss button and asks listeners to pick
            // targets again.
            MC.isLifting = false;
            UM.ShowBossBtn();
            EventManager.TriggerEvent(MyEvent.ReTarget);
        }
        else
        {
            // MaxFloor is a high-water mark that only grows.
            GM.Floor++;
            if (GM.MaxFloor < GM.Floor)
            {
                GM.MaxFloor = GM.Floor;
            }
            
            ThirdPartyManager.instance.SubmitFloor();
            
            yield return new WaitForSeconds(1f);
            // The departure chains into TakeOff, so one NextFloor cycle ends with the lift
            // arriving on the next floor.
            TakeOff();
        }
    }
    

    public void NewMapSetting()
    {
        MC.MapSet();
        
        for (int i = 0; i < potPool.ObjectList.Count; i++)
        {
            potPool.ObjectList[i].SetActive(false);
        }

        // All pots are hidden, then 20 are placed at collider-free points within 40 units of the
        // origin, each with a random sprite.
        for (int i = 0; i < 20; i++)
        {
            GameObject tempPrefab;
            potPool.TryGetNextObject(ranPos(Vector3.zero, 40f), Quaternion.identity, out tempPrefab);
            tempPrefab.SetActive(true);
            tempPrefab.GetComponent<SpriteRenderer>().sprite = potimgs[Random.Range(0, potimgs.Length)];
        }
    }
    
    /// <summary>
    /// Same draw-and-retry as Generator.ranPos: it repeats until a 1×1 box at the point overlaps no
    /// 2D collider, with no limit.
    /// </summary>
    private Vector3 ranPos(Vector3 pos, float range)
    {
        Vector3 result = Vector3.zero;
        do
        {
            result = pos+new Vector3(Random.Range(-range, range), Random.Range(-range, range), 0);
            
            checkResult = Physics2D.OverlapBox(result, Vector2.one, 0);

        } while (checkResult != null);

        return result;
    }
}
