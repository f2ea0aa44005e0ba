/*
 * Plays the open and close animations for the pet popup: on enable the background fades to 0.6
 * alpha and the popup scales in, and Close reverses both before deactivating it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Popup_Pet : MonoBehaviour {
    public Image bg;
    public Transform popup;


	
    private GameManager GM;
    private MyCharacter MC;
	// Use this for initialization
	void Awake () {
        GM = GameManager.Instance;
        MC = FindObjectOfType<MyCharacter>();
	}

    void OnEnable()
    {
        bg.DOKill();
        bg.DOFade(0f, 0f);
        bg.DOFade(0.6f, .5f);
        popup.DOKill();
        popup.localScale = Vector3.one;
        popup.DOScale(0f, .5f).From().SetEase(Ease.OutBack);
        
    }

    public void Close()
    {
        bg.DOKill();
        bg.DOFade(0f, .5f);
        popup.DOKill();
        popup.DOScale(0f, .5f).SetEase(Ease.InBack).OnComplete(() => gameObject.SetActive(false));
    }

}
