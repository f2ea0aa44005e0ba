/*
 * Spawns waves of pooled enemies, and a pooled boss, around one of the scene's MobGenPos points,
 * and records every spawned object in Enemys. Init must run once per floor: it refreshes the spawn
 * points, picks one that differs from the previous wave's (a lone point is taken again), spawns
 * the wave and then raises ReTarget. Later BossGen and GenFamiliar calls reuse that chosen
 * point. On the NextFloor event all tracked enemies are switched off after half a second.
 */
using System.Collections.Generic;
using EZObjectPools;
using UnityEngine;
using UnityEngine.Events;

public class Generator : MonoBehaviour
{

    public EZObjectPool pool;
    public EZObjectPool BossPool;
    /// <summary>
    /// Gen, BossGen and GenFamiliar all add what they spawn here; off is the only place that
    /// deactivates these objects and empties the list.
    /// </summary>
    public List<GameObject> Enemys;
    
    // 소환 프리팹, 최대 개수, 소환 반경 중심, 소환 반경
    public int Number;
    public int Range;

    public GameObject[] GenPos;
    
    private MyCharacter MC;
    private GameManager GM;

    /// <summary>
    /// The delegate is cached so the same instance is passed to StartListening and StopListening;
    /// otherwise unsubscribing would not match.
    /// </summary>
    private UnityAction nextF;

    private Transform tempGenPos;

    private Transform lastPos;

    private Collider2D checkResult;
    void Awake()
    {
        GM = GameManager.Instance;
        MC = FindObjectOfType<MyCharacter>();
        nextF = AllOff;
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

    public void Init() // 층 마다 생성 장소가 바뀜
    {
        GenPos = GameObject.FindGameObjectsWithTag("MobGenPos");

        // Re-rolls until the drawn point is not the previous wave's, so consecutive waves spawn in
        // different places. The first call has no previous point and takes any; a lone point is
        // taken again.
        if (lastPos != null)
        {
            do
            {
                tempGenPos = GenPos[Random.Range(0, GenPos.Length)].transform;
            } while (tempGenPos == lastPos && GenPos.Length > 1);
        }
        else
        {
            tempGenPos = GenPos[Random.Range(0, GenPos.Length)].transform;
        }
        lastPos = tempGenPos;
        Gen();
        // Raised only after the wave exists, so listeners that pick targets can see the new
        // enemies.
        EventManager.TriggerEvent(MyEvent.ReTarget);
    }
    public void AllOff()
    {
        // Deactivation is deferred 0.5 s through Invoke; off then disables every tracked enemy and
        // clears the list.
        Invoke(nameof(off), 0.5f);
    }
    
    public void off()
    {
        for (int i = 0; i < Enemys.Count; i++)
        {
            Enemys[i].SetActive(false);
        }

        Enemys.Clear();
    }

    void Gen()
    {
        // Nothing spawns while the lift is moving, because Lift keeps isLifting true for the whole
        // ride.
        if (MC.isLifting == false)
        {
            int genNum = Number;
            // In a normal battle the wave shrinks to the enemies still left on the floor: with
            // Number 5 and remainEnemyN 3, only 3 spawn.
            if (GM.Battle.Equals(BattleStatus.Normal))
            {
                if (Number > MC.remainEnemyN)
                {
                    genNum = MC.remainEnemyN;
                }
            }

            for (int i = 0; i < genNum; i++)
            {
                GameObject tempPrefab;
                if (!pool.TryGetNextObject(ranPos(tempGenPos.position, Range), Quaternion.identity, out tempPrefab))
                {
                    break;
                }
                tempPrefab.SetActive(true);
                Enemys.Add(tempPrefab);
            }
        }
    }

    public void BossGen()
    {
        // With no live enemies the boss gets a freshly drawn spawn point; otherwise it appears
        // within 3 units of the first enemy in Enemys.
        if (Enemys.Count <= 0)
        {
            if (lastPos != null)
            {
                do
                {
                    tempGenPos = GenPos[Random.Range(0, GenPos.Length)].transform;
                } while (tempGenPos == lastPos && GenPos.Length > 1);
            }
            else
            {
                tempGenPos = GenPos[Random.Range(0, GenPos.Length)].transform;
            }
            lastPos = tempGenPos;
        }
        else
        {
            tempGenPos = Enemys[0].transform;
        }
        GameObject tempPrefab;
        if (!BossPool.TryGetNextObject(ranPos(tempGenPos.position, 3f), Quaternion.identity, out tempPrefab))
        {
            return;
        }
        tempPrefab.SetActive(true);
        Enemys.Add(tempPrefab);
    }

    /// <summary>
    /// Uses the tempGenPos left by the last Init or BossGen and ignores the remainEnemyN cap, so N
    /// enemies spawn unless the pool runs out.
    /// </summary>
    public void GenFamiliar(int N)
    {
        for (int i = 0; i < N; i++)
        {
            GameObject tempPrefab;
            if (!pool.TryGetNextObject(ranPos(tempGenPos.position, Range), Quaternion.identity, out tempPrefab))
            {
                break;
            }
            tempPrefab.SetActive(true);
            Enemys.Add(tempPrefab);
        }
    }
    
    /// <summary>
    /// Draws a point in the square pos ± range on x and y and retries while a 1×1 box there
    /// overlaps any 2D collider. There is no retry limit, so the method returns only once it finds
    /// a free spot.
    /// </summary>
    private Vector3 ranPos(Vector3 pos, float range) // 랜덤 포스에 벽이 있으면 다시 추첨
    {
        Vector3 result = Vector3.zero;
        do
        {
            result = pos + new Vector3(Random.Range(-range, range), Random.Range(-range, range), 0);
            checkResult = Physics2D.OverlapBox(result, Vector2.one, 0);

        } while (checkResult != null);
        return result;
    }
    
    /// <summary>
    /// Returns the spawn point nearest the character, skipping Current. Distance is measured to MC,
    /// not to Current. Returns null when no other point exists.
    /// </summary>
    Transform GetClosestPos(GameObject[] GenPos, Transform Current)
    {
        Transform tMin = null;
        float minDist = Mathf.Infinity;
        foreach (GameObject t in GenPos) // 팩토리 포지션 중에서
        {
            float dist = Vector3.Distance(t.transform.position, MC.transform.position); // 플레이어와 가장 가까운 곳을
            if (dist < minDist && t.transform != Current) // 현재 플레이어 포지션과 다른 곳에서 리스폰 (연달아 전투될 가능성을 줄임)
            {
                tMin = t.transform;
                minDist = dist;
            }
        }
        return tMin;
    }
    
}
