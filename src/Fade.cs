/*
 * Slides a full-screen cover in and out between scenes with DOTween. Up moves fadeBody from y 3000
 * to 0 over 1 s after a 0.5 s delay, while both labels fade in. Down fades the labels out in 0.5
 * s, then after 1 s slides the body to -3000 and deactivates it.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
public class Fade : MonoBehaviour {

	public Image loadLabel;
	public Text loadLabel2;
	public Transform fadeBody;
	private GameManager GM;
	void Awake()
	{
		GM = GameManager.Instance;
	}
	float y = 3000;
	public void Up()
	{
		fadeBody.gameObject.SetActive (true);
		// DOKill stops running tweens, so a call made mid-transition starts from a known state.
		loadLabel.DOKill ();
		loadLabel.DOFade (0, 0);
		loadLabel.DOFade (1, 1).SetDelay (0.5f);
		loadLabel2.DOKill ();
		loadLabel2.DOFade (0, 0);
		loadLabel2.DOFade (1, 1).SetDelay (0.5f);
		fadeBody.DOKill();
		fadeBody.DOLocalMoveY (y, 0);
		fadeBody.DOLocalMoveY (0,1).SetDelay(0.5f).OnComplete(()=>{});
	}
	public void Down()
	{
		loadLabel.DOKill ();
		loadLabel.DOFade (1, 0);
		loadLabel.DOFade (0, 0.5f);
		loadLabel2.DOKill ();
		loadLabel2.DOFade (1, 0);
		loadLabel2.DOFade (0, 0.5f);


		fadeBody.gameObject.SetActive (true);
		fadeBody.DOKill();
		fadeBody.localPosition = Vector3.zero;
		fadeBody.DOLocalMoveY (-y,1).SetDelay(1).OnComplete(()=>{fadeBody.gameObject.SetActive(false);});
	}
}
