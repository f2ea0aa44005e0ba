/*
 * Shows the daily gem reward popup, marks the days already claimed in a ten-entry cycle, and
 * grants one day's gems on a single button press.
 */
using UnityEngine;
using DG.Tweening;

public class Popup_daily : MonoBehaviour
{
	public UnityEngine.UI.Image bg;
	public Transform popup;
	GameManager GM;
	MyCharacter MC;
	int[] reward = new int[] { 5, 10,15,20,25,30,35,40,50,100 };
	public GameObject[] donelist;
	public GameObject btn;
	bool isdone;
	void Awake()
	{
		GM = GameManager.Instance;

	}
	private void OnEnable()
	{

		isdone = false;

		bg.DOKill();
		bg.DOFade(0, 0);
		bg.DOFade(0.6f, 0.5f);

		popup.DOKill();
		popup.localScale = Vector3.one;
		popup.DOScale(0, 0.5f).From().SetEase(Ease.OutBack);
		btn.SetActive(true);
		Init();
	}

	public void Init()
	{
		for (int i = 0; i < donelist.Length; i++)
		{
			donelist[i].SetActive(false);
		}
		// GM.day10 counts days from 1, and the days before it are marked done. Example: day10 = 3
		// marks entries 0 and 1, then GetReward marks entry 2 and grants 15 gems.
		for (int i = 0; i < GM.day10 -1; i++)
		{
			donelist[i].SetActive(true);
		}
	}
	public void GetReward()
	{
		btn.SetActive(false);
		// isdone is reset in OnEnable and limits the grant to one per opening. The popup closes
		// after a one-second delay.
		if (!isdone)
		{
			isdone = true;
			donelist[GM.day10-1].SetActive(true);

			GM.AddGem(reward[GM.day10 - 1]);

			bg.DOKill();
			bg.DOFade(0, 0.5f).SetDelay(1f);

			popup.DOKill();
			popup.DOScale(0, 0.5f).SetDelay(1f).SetEase(Ease.InBack).OnComplete(() =>
			{
				gameObject.SetActive(false);
			});
		}
	}
}
