/*
 * Shakes the camera on the Critical event, listening only while enabled. Each shake restarts from
 * the stored local position so overlapping crits don't shift the camera.
 */
using UnityEngine;
using DG.Tweening;
public class CamMove : MonoBehaviour
{
    Transform myT;
    Vector3 oriPos;
    UnityEngine.Events.UnityAction shake;
    private void Awake()
    {
        myT = transform;
        oriPos = myT.localPosition;
        // The delegate is stored once so StopListening receives the same instance that was
        // registered.
        shake = new UnityEngine.Events.UnityAction(Shake);
    }
    private void OnEnable()
    {
        EventManager.StartListening(MyEvent.Critical, shake);
    }
    private void OnDisable()
    {
        EventManager.StopListening(MyEvent.Critical, shake);
    }
    void Shake()
    {
        myT.DOKill();
        myT.localPosition = oriPos;
        myT.DOPunchPosition(Vector3.one * 0.2f, 0.5f, 10, 1, false);
    }
}
