/*
 * Press feedback for UI buttons: the button grows to 1.2× on pointer down, settles back on release
 * or exit, and plays the pop sound on click. DOKill before each tween stops an earlier scale
 * animation from fighting the new one.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
public class ButtonTransition : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IPointerExitHandler
{
    Transform myT;
    GameManager GM;
    private void Awake()
    {
        myT = transform;
        GM = GameManager.Instance;
    }
    private void OnEnable()
    {
        // Resetting on enable keeps a button that was disabled mid-press from reappearing
        // enlarged.
        myT.DOKill();
        myT.localScale = Vector3.one;
    }

    public void OnPointerDown(PointerEventData data)
    {
        myT.DOKill();
        myT.localScale = Vector3.one;
        myT.DOScale(Vector3.one * 1.2f, 0.3f).SetEase(Ease.OutBack);
    }
    public void OnPointerClick(PointerEventData data)
    {
        GM.PopSound();
    }
    public void OnPointerUp(PointerEventData data)
    {
        myT.DOKill();
        myT.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack);
    }

    public void OnPointerExit(PointerEventData data)
    {
        myT.DOKill();
        myT.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack);
    }
}
