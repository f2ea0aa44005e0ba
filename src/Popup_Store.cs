/*
 * Drives the store popup's tabs: buying buffs with gems or rewarded ads, converting gems to coins
 * or cans, and passing in-app purchase IDs on. GameManager holds all balances and buff timers.
 * This class checks and spends gems and sets the timers, and LateUpdate turns the timers into lock
 * overlays and countdown text while the first tab is open. Coin pack labels are recomputed from
 * current gear upgrade costs on enable, on opening tab 1, and whenever UpdateRes fires while the
 * popup is enabled.
 */
using UnityEngine;
using DG.Tweening;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.UI;
using SA.Analytics.Google;
using ScottGarland;

/// <summary>Speed, attack and coin, as GameManager.RemainBuffTime reads them.</summary>
public enum Buff_type { Speed, Atk, Coin }

public class Popup_Store : MonoBehaviour
{

	public Image bg;
	public Transform popup;
	public GameObject[] Taps;
	public Text CanLabel;
	GameManager GM;
	public Text[] GemToCoinLabel;
	public GameObject[] upfx1;
	public GameObject[] upfx2;
	int currentTap;

	/// <summary>
	/// Created once in Awake and kept, so StopListening receives the same delegate instance that
	/// StartListening registered.
	/// </summary>
	UnityEngine.Events.UnityAction updateRes;

	public GameObject[] buffLock;
	public Text[] buffTime;
	public GameObject[] buffLock2;
	public Text[] buffTime2;
	void Awake()
	{
		GM = GameManager.Instance;

		updateRes = new UnityEngine.Events.UnityAction(ShowRes);
		OpenTap(0);

	}
	private void OnEnable()
	{

		bg.DOKill();
		bg.DOFade(0, 0);
		bg.DOFade(0.6f, 0.5f);

		popup.DOKill();
		popup.localScale = Vector3.one;
		popup.DOScale(0, 0.5f).From().SetEase(Ease.OutBack);

		ShowRes();
		// The popup listens only while enabled, and OnDisable removes the same delegate.
		EventManager.StartListening(MyEvent.UpdateRes, updateRes);
	}
	private void OnDisable()
	{
		EventManager.StopListening(MyEvent.UpdateRes, updateRes);
	}
	void ShowRes()
	{
		GemToCoinLabel[0].text = BigInteger.ChangeMoney(gemCoin(3));
		GemToCoinLabel[1].text = BigInteger.ChangeMoney(gemCoin(15));
		GemToCoinLabel[2].text = BigInteger.ChangeMoney(gemCoin(60));
		CanLabel.text = GM.Can.ToString();
	}
	public void Buy_IAP(string productID)
	{
		ThirdPartyManager.instance.BuyProduct(productID);
	}

	public void BuyBuffAtk(bool isAd)
	{
		// A buff can be bought only while its timer is at or below zero, so an active buff is
		// never extended. The ad path only starts the video. The gem path costs 10 gems and sets
		// the timer to 3600. With too few gems, NoGem is raised instead.
		if (GM.buffTime_Atk <= 0)
		{
			if (isAd)
			{

				ThirdPartyManager.instance.ShowVideoAds(RewardType.buff2);
			}
			else
			{
				if (GM.Gem >= 10)
				{

					GM.AddGem(-10);

					GM.buffTime_Atk = 3600;
					Manager.Client.SendEventHit("보석 사용", "타입 : 공격력 2배", "환생 횟수 : " + GM.AscendNum);
					ThirdPartyManager.instance.SendEvent(TrackingEventType.BuyBuff,"BuffAtk");
				}
				else
				{
					EventManager.TriggerEvent(MyEvent.NoGem);
				}
			}
		}
	}
	public void BuyBuffCoin(bool isAd)
	{
		if (GM.buffTime_Coin <= 0)
		{
			if (isAd)
			{

				ThirdPartyManager.instance.ShowVideoAds(RewardType.buff3);
			}
			else
			{
				if (GM.Gem >= 10)
				{

					GM.AddGem(-10);

					GM.buffTime_Coin = 3600;
					Manager.Client.SendEventHit("보석 사용", "타입 : 코인획득 2배", "환생 횟수 : " + GM.AscendNum);
					ThirdPartyManager.instance.SendEvent(TrackingEventType.BuyBuff,"BuffCoin");
				}
				else
				{
					EventManager.TriggerEvent(MyEvent.NoGem);
				}
			}
		}
	}
	public void BuyBuffSpeed(bool isAd)
	{
		if (GM.buffTime_speed <= 0)
		{
			if (isAd)
			{

				ThirdPartyManager.instance.ShowVideoAds(RewardType.buff1);
			}
			else
			{

				if (GM.Gem >= 10)
				{

					GM.AddGem(-10);

					GM.buffTime_speed = 3600;
					Manager.Client.SendEventHit("보석 사용", "타입 : 스피드 2배", "환생 횟수 : " + GM.AscendNum);
					ThirdPartyManager.instance.SendEvent(TrackingEventType.BuyBuff, "BuffSpeed");
				}
				else
				{
					EventManager.TriggerEvent(MyEvent.NoGem);
				}
			}
		}

	}
	public void OpenTap(int n)
	{
		for (int i = 0; i < Taps.Length; i++)
		{
			Taps[i].SetActive(false);
		}
		// n must be a valid index into Taps. currentTap decides whether LateUpdate refreshes the
		// buff timers.
		Taps[n].SetActive(true);
		currentTap = n;
		if (n.Equals(1))
		{
			ShowRes();
			// The exchange tab's purchase effects are hidden on opening so none carry over from an
			// earlier visit.
			for (int i = 0; i < upfx1.Length; i++)
			{
				upfx1[i].SetActive(false);
			}

			for (int i = 0; i < upfx2.Length; i++)
			{
				upfx2[i].SetActive(false);
			}
		}
		GM.PopSound();
	}

	void LateUpdate()
	{
		// Buff_type values index both the lock arrays and the timer arrays, so these arrays must
		// be filled in the order Speed, Atk, Coin.
		if (currentTap.Equals(0))
		{
			//speed
			if (GM.buffTime_speed > 0)
			{
				buffLock[(int)Buff_type.Speed].SetActive(true);
				buffTime[(int)Buff_type.Speed].text = GM.RemainBuffTime((int)Buff_type.Speed);
				buffLock2[(int)Buff_type.Speed].SetActive(true);
				buffTime2[(int)Buff_type.Speed].text = GM.RemainBuffTime((int)Buff_type.Speed);
			}
			else
			{
				buffLock[(int)Buff_type.Speed].SetActive(false);
				buffLock2[(int)Buff_type.Speed].SetActive(false);
			}

			//atk
			if (GM.buffTime_Atk > 0)
			{
				buffLock[(int)Buff_type.Atk].SetActive(true);
				buffTime[(int)Buff_type.Atk].text = GM.RemainBuffTime((int)Buff_type.Atk);
				buffLock2[(int)Buff_type.Atk].SetActive(true);
				buffTime2[(int)Buff_type.Atk].text = GM.RemainBuffTime((int)Buff_type.Atk);
			}
			else
			{
				buffLock[(int)Buff_type.Atk].SetActive(false);
				buffLock2[(int)Buff_type.Atk].SetActive(false);
			}

			//coin
			if (GM.buffTime_Coin > 0)
			{ 
				buffLock[(int)Buff_type.Coin].SetActive(true);
				buffTime[(int)Buff_type.Coin].text = GM.RemainBuffTime((int)Buff_type.Coin);
				buffLock2[(int)Buff_type.Coin].SetActive(true);
				buffTime2[(int)Buff_type.Coin].text = GM.RemainBuffTime((int)Buff_type.Coin);
			}
			else
			{ 
				buffLock[(int)Buff_type.Coin].SetActive(false);
				buffLock2[(int)Buff_type.Coin].SetActive(false);
			}

		}
	}

	BigInteger gemCoin(int n)
	{
		// Coin yield scales with the combined upgrade cost of armor, hood and weapon at their
		// current levels. Example: costs of 200, 300 and 500 sum to 1000, so the 3x pack pays 3000
		// coins.
		BigInteger getCoin = GM.UpgradeCost(GM.Lv_Armor) + GM.UpgradeCost(GM.Lv_Hood) + GM.UpgradeCost(GM.Lv_Weapon);
		return getCoin * n;
	}
	public void GemtoCoin(int n)
	{
		// Packs cost 10, 30 and 100 gems for 3x, 15x and 60x the gear cost, matching the labels
		// set in ShowRes. With too few gems, the method returns before any analytics are sent.
		switch (n)
		{
			case 0:
				if (GM.Gem >= 10)
				{
					GM.AddGem(-10);
					GM.CoinSound2();
					// Switching the effect off and then on restarts it, even while it is still
					// showing from the previous purchase.
					upfx1[n].SetActive(false);
					upfx1[n].SetActive(true);
					GM.AddCoin(gemCoin(3));
				}
				else
				{
					return;
				}
				break;

			case 1:
				if (GM.Gem >= 30)
				{
					GM.AddGem(-30);
					GM.CoinSound2();
					upfx1[n].SetActive(false);
					upfx1[n].SetActive(true);
					GM.AddCoin(gemCoin(15));
				}
				else
				{
					return;
				}
				break;
			case 2:
				if (GM.Gem >= 100)
				{
					GM.AddGem(-100);
					GM.CoinSound2();
					upfx1[n].SetActive(false);
					upfx1[n].SetActive(true);
					GM.AddCoin(gemCoin(60));
				}
				else
				{
					return;
				}
				break;

		}
		Manager.Client.SendEventHit("보석 사용", "타입 : 코인 구매", "환생 횟수 : " + GM.AscendNum);
		ThirdPartyManager.instance.SendEvent(TrackingEventType.BuyCoin, n.ToString());
	}
	public void GemtoCan(int n)
	{
		// Packs trade 10, 30 and 200 gems for 1, 5 and 50 cans. With too few gems nothing happens,
		// and no NoGem event is raised.
		switch (n)
		{
			case 0:
				if (GM.Gem >= 10)
				{
					GM.AddGem(-10);
					GM.BuffSound(0.3f);
					GM.AddCan(1);
					upfx2[n].SetActive(false);
					upfx2[n].SetActive(true);
					Manager.Client.SendEventHit("보석 사용", "타입 : 통조림", "환생 횟수 : " + GM.AscendNum);
				}
				break;

			case 1:
				if (GM.Gem >= 30)
				{
					GM.AddGem(-30);
					GM.BuffSound(0.3f);
					GM.AddCan(5);
					upfx2[n].SetActive(false);
					upfx2[n].SetActive(true);
					Manager.Client.SendEventHit("보석 사용", "타입 : 통조림", "환생 횟수 : " + GM.AscendNum);
				}
				break;
			case 2:
				if (GM.Gem >= 200)
				{
					GM.AddGem(-200);
					GM.BuffSound(0.3f);
					GM.AddCan(50);
					upfx2[n].SetActive(false);
					upfx2[n].SetActive(true);
					Manager.Client.SendEventHit("보석 사용", "타입 : 통조림", "환생 횟수 : " + GM.AscendNum);
				}
				break;

		}
	}
	public void Close()
	{

		bg.DOKill();
		bg.DOFade(0, 0.5f);

		popup.DOKill();
		// The popup is deactivated only when the shrink tween completes. Reopening before then
		// lets OnEnable kill this tween.
		popup.DOScale(0, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
		{
			gameObject.SetActive(false);
		});

	}


}
