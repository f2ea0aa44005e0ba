/*
 * Death popup that fades in and counts down ten seconds on a fill gauge, then ends in one of two
 * outcomes. Reborn spends one Can to revive the character, and KeepDie accepts death when time
 * runs out. isdone lets only the first outcome happen per opening, and both outcomes close with a
 * shrink tween that deactivates the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PanelDead : MonoBehaviour
{
    public Image bg;
    public Transform popup;
    public Text RemainCan;

    GameManager GM;
    MyCharacter MC;

    public Image gage;
    private float RemainT;

    private void Awake()
    {
        GM = GameManager.Instance;
        MC = FindObjectOfType<MyCharacter>();
    }
    private bool isdone;

    private void OnEnable()
    {
        bg.DOKill();
        bg.DOFade(0f, 0f);
        bg.DOFade(0.6f, 0.5f);

        popup.DOKill();
        popup.localScale = Vector3.one;
        popup.DOScale(0, 0.5f).From().SetEase(Ease.OutBack);
        RemainT = 10f;
        isdone = false;
    }

    public void Reborn()
    {
        if (GM.Can > 0)
        {
            if (!isdone)
            {
                isdone = true;
                GM.AddCan(-1);
                MC.Reborn();
                Close();
            }
        }
        else
        {
            // With no Can left nothing is spent, isdone stays false and the panel stays open with
            // the countdown still running.
            EventManager.TriggerEvent(MyEvent.NoCan);
        }
    }

    private void LateUpdate()
    {

        RemainCan.text = LocalizeManager.Instance.translate("remaincan") + " : " + GM.Can;

        if (!isdone)
        {
            // Dividing by timeScale undoes time scaling, so the countdown runs at real speed: at
            // timeScale 0.5 a 0.01 delta counts as 0.02.
            RemainT -= Time.deltaTime / Time.timeScale;
            if (RemainT > 0f)
            {
                gage.fillAmount = RemainT / 10f;
            }
            else
            {
                gage.fillAmount = 0f;
                isdone = true;
                KeepDie();
            }
        }
    }


    public void KeepDie()
    {
        MC.AcceptDie();
        Close();
    }
    

    public void Close()
    {
        bg.DOKill();
        bg.DOFade(0f, 0.5f);

        popup.DOKill();
        popup.DOScale(0, 0.5f).OnComplete(() => { gameObject.SetActive(false); }).SetEase(Ease.InBack);
    }
}
