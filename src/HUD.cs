/*
 * Drives one pooled floating-number label. It sets the text, pops the scale down to normal and
 * fades the label out. It also lifts the label 2 units and deactivates the object when the fade
 * ends, which returns it to its pool.
 */
using System;
using TMPro;
using DG.Tweening;
using UnityEngine;

public enum HudType { DMG, SKL, DMG2, COIN, Cri, Heal }

public class HUD : MonoBehaviour
{
    public HudType Type;

    public TextMeshPro Label;

    private Transform myT;

    private void Awake()
    {
        myT = transform;
    }

    private void OnEnable()
    {
    }

    private float fadeT;
    private float moveT;

    private float delayT;
    private float moveDelayT;
    
    private float size;

    /// <summary>
    /// Each HudType sets fade length, fade delay and starting pop size. A type not listed keeps the
    /// values from this object's previous call.
    /// </summary>
    public void Init(string Value)
    {
        switch (Type)
        {
            case HudType.DMG:
                fadeT = 0.4f;
                delayT = 0.1f;
                size = 1f;
                break;
            case HudType.SKL:
                fadeT = 0.4f;
                delayT = 0.1f;
                size = 1f;
                break;
            case HudType.DMG2:
                fadeT = 1f;
                delayT = 0f;
                size = 1f;
                break;
            case HudType.COIN:
                fadeT = 1f;
                delayT = 0.3f;
                size = 1.3f;
                break;
            case HudType.Cri:
                fadeT = 1f;
                delayT = 0.3f;
                size = 1.3f;
                break;
            case HudType.Heal:
                fadeT = 1f;
                delayT = 0.3f;
                size = 1.3f;
                break;
        }

        // Movement ends 0.1 s sooner than the fade and starts 0.1 s later. For COIN the fade runs
        // 0.3–1.3 s and the rise runs 0.4–1.3 s, so both finish together.
        moveT = fadeT - 0.1f;
        moveDelayT = delayT + 0.1f;

        if (delayT < 0)
        {
            delayT = 0;
        }

        if (moveDelayT < 0)
        {
            moveDelayT = 0;
        }
        Label.text = Value;
        // Killing earlier tweens first matters because pooled objects are reused mid-animation.
        // The instant fade to 1 then makes the label fully opaque again.
        Label.DOKill();
        Label.DOFade(1f, 0f);
        Label.DOFade(0f, fadeT).SetDelay(delayT).OnComplete(()=> {gameObject.SetActive(false);});
        myT.DOKill();
        myT.localScale = Vector3.one;
        // From() makes the scale animate from size back to 1 with an InBack ease, so coin, crit
        // and heal labels start 1.3× larger.
        myT.DOScale(Vector3.one * size, 0.2f).From().SetEase(Ease.InBack);
        myT.DOLocalMoveY(2f, moveT).SetDelay(moveDelayT).SetRelative();

    }
}
