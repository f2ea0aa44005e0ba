/*
 * Plays the boss-warning overlay each time the object is enabled. It snaps every image and label
 * to its hidden start, fades the dim background in, flashes the eyes, then slides both labels to
 * centre with the red background. It holds for one second, reverses, and disables itself after
 * about 3.5 seconds. Restarting the coroutine on enable drops any run still in progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EZObjectPools;
using DG.Tweening;
using MEC;
public class BossWarnEffect : MonoBehaviour
{
    public Image bg,bgRed;
    public Image eye1, eye2;
    public Transform label1, label2;
    private void OnEnable()
    {
        if(co != null)
        {
            StopCoroutine(co);
        }
        co = StartCoroutine(ShowEf());
    }
    Coroutine co;
    IEnumerator ShowEf()
    {
        bg.DOKill();
        // Zero-duration tweens set the start state instantly, after DOKill has stopped any tweens
        // left over from an earlier run.
        bg.DOFade(0, 0);
        eye1.DOKill();
        eye2.DOKill();
        eye1.DOFade(0, 0);
        eye2.DOFade(0, 0);
        bgRed.DOKill();
        bgRed.DOFade(0, 0);
        label1.DOKill();
        label2.DOKill();
        label1.DOLocalMoveX(-1000, 0);
        label2.DOLocalMoveX(1000, 0);

        bg.DOFade(0.5f, 0.5f);
        yield return new WaitForSeconds(0.5f);
        eye1.DOFade(1, 0.5f);
        eye2.DOFade(1, 0.5f);
        yield return new WaitForSeconds(0.5f);
        eye1.DOFade(0, 0.5f);
        eye2.DOFade(0, 0.5f);
        yield return new WaitForSeconds(0.5f);
        bgRed.DOFade(1, 0.5f);
        // OutBack overshoots slightly before settling at the centre.
        label1.DOLocalMoveX(0, 0.5f).SetEase(Ease.OutBack);
        label2.DOLocalMoveX(0, 0.5f).SetEase(Ease.OutBack);
        
        yield return new WaitForSeconds(1.0f);
        bgRed.DOFade(0, 0.5f);
        label1.DOLocalMoveX(-1000, 0.5f).SetEase(Ease.InBack);
        label2.DOLocalMoveX(1000, 0.5f).SetEase(Ease.InBack);
        yield return new WaitForSeconds(0.5f);
        bg.DOFade(0, 0.5f);
        yield return new WaitForSeconds(0.5f);
        gameObject.SetActive(false);
    }
}
