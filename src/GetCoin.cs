/*
 * Spawns Num pooled coin sprites at worldPos and hands each one the UI Target through CoinMove. It
 * then credits the whole value to GameManager once, 0.7 s later, instead of once per coin.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using EZObjectPools;
using ScottGarland;
using UnityEngine;
using UnityEngine.Events;

public class GetCoin : MonoBehaviour
{
    public EZObjectPool pool;
    private GameManager GM;
    public RectTransform Target;

    /// <summary>
    /// One cached WaitForSeconds is shared by every addMoney coroutine, so no new wait object is
    /// allocated on each pickup.
    /// </summary>
    private WaitForSeconds sec = new WaitForSeconds(0.7f);
    void Awake()
    {
        GM = GameManager.Instance;
    }

    void Start()
    {
    }

    public void GenCoin(Vector3 worldPos, int Num, BigInteger value)
    {
        for (int i = 0; i < Num; i++)
        {
            GameObject tempPrefab;
            pool.TryGetNextObject(worldPos, Quaternion.identity, out tempPrefab);
            tempPrefab.SetActive(true);
            tempPrefab.GetComponent<CoinMove>().Init(Target);
        }

        // The credit runs even when Num is 0, so the value is still added with no visible coins.
        StartCoroutine(addMoney(value));
    }

    private IEnumerator addMoney(BigInteger value)
    {
        yield return sec;
        GM.AddCoin(value);
    }
}
