/*
 * Runs an upgrade screen for three lines: weapon, armor, and a skill tied to the hood level. Each
 * purchase checks and spends coins through GameManager, raises a level, plays a flash and a colour
 * tween, then fires the Upgrade event. This component listens for that event while enabled, so
 * showText redraws levels, values, costs and equipment pictures. Every five levels form a tier,
 * and the tier picks the character's current and next sprites.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using UnityEngine.UI;
using ScottGarland;
using DG.Tweening;

public class UpgradeMenu : MonoBehaviour {
	public GameObject[] Contents;
	public GameObject[] tapFront;
	private GameManager GM;
	private MyCharacter MC;

	public Color upColor;

	[Header("The Body")]
	public Text Level_wp;
	public Text Value_wp;
	public Text Cost_wp;
	public Image effect_Wp;

	public Text Level_skill;
	public Text Value_skill;
	public Text Cost_skill;
	public Image effect_skill;

	public Text[] subLv;

	public Text Level_armor;
	public Text Value_armor;
	public Text Cost_armor;
	public Image effect_armor;

	public Image CurrentWeapon;
	public Image NextWeapon;

	public Image CurrentArmor;
	public Image NextArmor;

	public Image CurrentHood;
	public Image NextHood;

	public GameObject[] nexts;


	public Image Button_WpUp;
	public Image Button_ArUp;
	public Image Button_HoodUp;
	public Color ColorBuy;
	public Color ColorNoMoney;


	UnityAction upgradeInit;

	void Awake()
	{
		GM = GameManager.Instance;
		MC = FindObjectOfType<MyCharacter> ();

		// Stored once so the same delegate is passed to both StartListening and StopListening.
		upgradeInit = new UnityAction (showText);
	}

	void OnEnable(){
		showText ();

		EventManager.StartListening (MyEvent.Upgrade, upgradeInit);
	}

	void OnDisable(){
		EventManager.StopListening (MyEvent.Upgrade, upgradeInit);
	}


	public void OpenTab(int n)
	{
		showText ();
	}

	void showText()
	{
		// For Lv_Weapon 12, m_wp is 12/5 = 2 by integer division, so the label reads Lv.3 and the
		// sub-level reads 2/5.
		int levelsPerTier = 5;
		int m_wp = GM.Lv_Weapon / levelsPerTier;
		int m_amr = GM.Lv_Armor / levelsPerTier;
		int m_hood = GM.Lv_Hood / levelsPerTier;

		Level_wp.text = "Lv."+(m_wp+1);
		Value_wp.text = BigInteger.ChangeMoney (GM.Damage);
		Cost_wp.text = BigInteger.ChangeMoney (GM.DamageCost);

		Level_armor.text = "Lv."+(m_amr+1);
		Value_armor.text = BigInteger.ChangeMoney (GM.Armor);
		Cost_armor.text = BigInteger.ChangeMoney (GM.ArmorCost);

		Level_skill.text = "Lv."+(m_hood+1);
		Value_skill.text = BigInteger.ChangeMoney (GM.SkillDamage);
		Cost_skill.text = BigInteger.ChangeMoney (GM.SkillDamageCost);

		subLv [0].text = (GM.Lv_Weapon - (m_wp*levelsPerTier) )+"/" + levelsPerTier;
		subLv [1].text = (GM.Lv_Armor - (m_amr*levelsPerTier) )+"/" + levelsPerTier;
		subLv [2].text = (GM.Lv_Hood - (m_hood*levelsPerTier) )+"/" + levelsPerTier;

		// Tiers past the last sprite stay on the final sprite, so the index never runs off the
		// array.
		if(m_wp < MC.Eq_Weapons.Length)
		{
			MC.CurrentWeaponN = m_wp;
		}
		else
		{
			MC.CurrentWeaponN = MC.Eq_Weapons.Length-1;
		}

		if(m_amr < MC.Eq_Armors.Length)
		{
			MC.CurrentArmorN = m_amr;
		}
		else
		{
			MC.CurrentArmorN = MC.Eq_Armors.Length-1;
		}

		if(m_hood < MC.Eq_Hoods.Length)
		{
			MC.CurrentHoodN = m_hood;
		}
		else
		{
			MC.CurrentHoodN = MC.Eq_Hoods.Length-1;
		}

		CurrentWeapon.sprite = MC.Eq_Weapons [MC.CurrentWeaponN];
		CurrentArmor.sprite = MC.Eq_Armors [MC.CurrentArmorN];
		CurrentHood.sprite = MC.Eq_Hoods [MC.CurrentHoodN];

		// The next picture is hidden once the current tier already uses the last sprite.
		if(m_wp+1 < MC.Eq_Weapons.Length)
		{
			NextWeapon.sprite = MC.Eq_Weapons [m_wp+1];
			nexts [0].SetActive (true);
		}
		else
		{
			nexts[0].SetActive(false);
		}

		if(m_amr+1 < MC.Eq_Armors.Length)
		{
			NextArmor.sprite = MC.Eq_Armors [m_amr+1];
			nexts [1].SetActive (true);
		}
		else
		{
			nexts[1].SetActive(false);
		}

		if(m_hood+1 < MC.Eq_Hoods.Length)
		{
			NextHood.sprite = MC.Eq_Hoods [m_hood+1];
			nexts [2].SetActive (true);
		}
		else
		{
			nexts[2].SetActive(false);
		}


		// Called after the three indices are set so the character shows the new tiers.
		MC.ChangeBody ();
	}


	void ColorEffect(Text Label)
	{
		// Killing the running tween first lets rapid purchases restart the flash from upColor.
		Label.DOKill ();
		Label.color = upColor;
		Label.DOColor (Color.white, 0.5f).SetDelay(0.1f);
	}


	public void UpgradeWeapon(int type)
	{
		/*------Weapon-------------------------*/
		if(type == 0)
		{
			if(GM.EnoughMoney (GM.DamageCost)) {
				GM.AddCoin(-GM.DamageCost);
				GM.Lv_Weapon +=1;
				Effect(effect_Wp);
				ColorEffect (Value_wp);
				EventManager.TriggerEvent (MyEvent.Upgrade);
			}else {
			}
		}

		/*------Armor-------------------------*/
		if(type == 1)
		{
			if(GM.EnoughMoney (GM.ArmorCost)) {
				GM.AddCoin(-GM.ArmorCost);
				GM.Lv_Armor +=1;
				Effect(effect_armor);
				ColorEffect (Value_armor);
				EventManager.TriggerEvent (MyEvent.Upgrade);
			}else {
			}

		}

		/*------Skill-------------------------*/
		if(type == 2)
		{
			if(GM.EnoughMoney (GM.SkillDamageCost)) {
				GM.AddCoin(-GM.SkillDamageCost);
				GM.Lv_Hood +=1;
				Effect(effect_skill);
				ColorEffect (Value_skill);
				EventManager.TriggerEvent (MyEvent.Upgrade);
			}else {
			}

		}

		// Fires even when nothing was bought, so the screen is redrawn either way.
		EventManager.TriggerEvent (MyEvent.Upgrade);
	}

	void Effect(Image ef)
	{
		ef.DOKill ();
		ef.transform.DOKill ();

		// Alpha jumps to 1, then fades to 0 while the image scales from 1 to 3 over half a second.
		ef.DOFade (1, 0f);
		ef.DOFade (0, 0.5f);
		ef.transform.localScale = Vector3.one;
		ef.transform.DOScale (Vector3.one*3, 0.5f);
	}

	bool isPress;
	Coroutine goCo;
	WaitForSeconds ms = new WaitForSeconds(0.1f);

	public void PressUpgrade(int type)
	{
		isPress = true;
		// Only the latest coroutine is kept, and Up stops it when the button is released.
		goCo = StartCoroutine (pressBuyBtn (type));
	}

	public void Up()
	{
		isPress = false;
		if(goCo != null) StopCoroutine (goCo);
	}

	/// <summary>
	/// Buys once at once, waits 0.2 seconds, then repeats every 0.1 seconds while held; once coins
	/// run out, the attempts spend nothing.
	/// </summary>
	IEnumerator pressBuyBtn(int type)
	{
		UpgradeWeapon (type);

		yield return new WaitForSeconds (0.2f);

		while (isPress) {
			UpgradeWeapon (type);
			yield return ms;
		}
	}


	/// <summary>
	/// Checked every frame, so button colours follow coin changes made anywhere, not only on this
	/// screen.
	/// </summary>
	void LateUpdate()
	{
		if(GM.EnoughMoney (GM.DamageCost)) {
			Button_WpUp.color = ColorBuy;
		} else {
			Button_WpUp.color = ColorNoMoney;
		}
		if(GM.EnoughMoney (GM.ArmorCost)) {
			Button_ArUp.color = ColorBuy;
		} else {
			Button_ArUp.color = ColorNoMoney;
		}
		if(GM.EnoughMoney (GM.SkillDamageCost)) {
			Button_HoodUp.color = ColorBuy;
		} else {
			Button_HoodUp.color = ColorNoMoney;
		}
	}


}
