/*
 * Shows a floating number for a value at a world position. It picks the pool and height offset for
 * each HudType, prefixes coin amounts with "+" and formats the value through
 * BigInteger.ChangeMoney before handing it to HUD.Init.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using EZObjectPools;
using ScottGarland;
using UnityEngine;

public class HUDGen : MonoBehaviour
{
    public Camera cam;
    public EZObjectPool pool1,pool2, pool3,pool4,pool5,pool6;
    /// <summary>
    /// Holds the pool picked by the last call. A type the switch does not match reuses it, and on
    /// the first call that is null.
    /// </summary>
    EZObjectPool pool;

    public void GenHUD(BigInteger value, Vector3 pos, HudType type)
    {
        // DMG, SKL and Cri keep the 1.5 offset; COIN sits lower at 0.5, while DMG2 and Heal rise
        // to 2.
        float height = 1.5f;
        string str = string.Empty;
        switch (type)
        {
            case HudType.DMG:
                pool = pool1;
                break;
            case HudType.SKL :
                pool = pool5;
                break;
            case HudType.DMG2:
                pool = pool4;
                height = 2f;
                break;
            case HudType.COIN:
                pool = pool2;
                height = 0.5f;
                str = "+";
                break;
            case HudType.Cri:
                pool = pool3;
                break;
            case HudType.Heal:
                pool = pool6;
                height = 2f;
                break;
        }

        pos.y += height;

        GameObject tempPrefab;
        pool.TryGetNextObject(pos, Quaternion.identity, out tempPrefab);
        // Scale is reset before activation because HUD.Init tweens it from an enlarged size.
        tempPrefab.transform.localScale = Vector3.one;
        tempPrefab.SetActive(true);
        tempPrefab.GetComponent<HUD>().Init(str + BigInteger.ChangeMoney(value));
    }
}
