/*
 * Spawns Num pooled experience icons at worldPos, each driven toward the UI Target by CoinMove. It
 * then calls GameManager.AddExp after a fixed 0.7 s delay.
 */
using System.Collections;
using System.Collections.Generic;
using EZObjectPools;
using ScottGarland;
using UnityEngine;
using UnityEngine.Events;

public class GetExp : MonoBehaviour
{
    public EZObjectPool pool;
    private GameManager GM;
    public RectTransform Target;

    /// <summary>
    /// Shared cached wait, reused by every addExp coroutine.
    /// </summary>
    private WaitForSeconds sec = new WaitForSeconds(0.7f);
    void Awake()
    {
        GM = GameManager.Instance;
    }


    /// <summary>
    /// Num only sets how many icons fly to Target; the experience added does not depend on it.
    /// </summary>
    public void GenExp(Vector3 worldPos, int Num, BigInteger value)
    {
        for (int i = 0; i < Num; i++)
        {
            GameObject tempPrefab;
            pool.TryGetNextObject(worldPos, Quaternion.identity, out tempPrefab);
            tempPrefab.SetActive(true);
            tempPrefab.GetComponent<CoinMove>().Init(Target);
        }

        StartCoroutine(addExp(value));
    }

    private IEnumerator addExp(BigInteger value)
    {
        yield return sec;
        GM.AddExp(value);
    }
}
