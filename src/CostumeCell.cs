/*
 * Drives one row of the costume screen. Init fills the sprite, star count, localized title and
 * stat bonus for item n of type 0 (helmet) or 1 (tail). It shows the unequip button only when that
 * item is the one GameManager has equipped. Eq and UnEq write the choice back to GameManager and
 * raise CostumeUpdate and Upgrade.
 */
using UnityEngine;
using UnityEngine.UI;

public class CostumeCell : MonoBehaviour {

	public Image Equip;
	private GameManager GM;
	private MyCharacter MC;
	/// <summary>
	/// The bonus text is indexed by grade, so with five entries grades must stay in 0–4.
	/// </summary>
	string[] gradeBonus = new string[] { "+1%", "+3%", "+5%", "+7%", "+10%" };
	public GameObject unButton;
	public GameObject EqButton;
	public GameObject[] Stars;
	public Text title;
	public Text desc;
	int EqN;
	int type;
	void Awake () {
		GM = GameManager.Instance;
		MC = FindObjectOfType<MyCharacter> ();
	}

	public void Init(int Type, int n)
	{
		for (int i = 0; i < Stars.Length; i++) {
			Stars [i].SetActive (false);
		}
		EqN = n;
		type = Type;
		int result = 0;
		switch (Type) {
		case 0:
			Equip.sprite = MC.Eq_Helmet [n];
			result = GM.Helmet;
			// Grade 0 lights one star and grade 4 lights five, so Stars needs at least grade+1
			// entries.
			for (int i = 0; i < GM.Grade_helmet [n] + 1; i++) {
				Stars [i].SetActive (true);
			}
			title.text = LocalizeManager.Instance.translate ("cat_head_" + (n - 1));
			desc.text = LocalizeManager.Instance.translate ("atk") + gradeBonus [GM.Grade_helmet [n]];
			break;
		case 1:
			Equip.sprite = MC.Eq_Tails [n];
			result = GM.Tail;
			for (int i = 0; i < GM.Grade_Tail [n] + 1; i++) {
				Stars [i].SetActive (true);
			}
			title.text = LocalizeManager.Instance.translate ("cat_tail_" + (n - 1));
			desc.text = LocalizeManager.Instance.translate ("def") + gradeBonus [GM.Grade_Tail [n]];
			break;
		}
		if (result.Equals (n)) {
			unButton.SetActive (true);
			EqButton.SetActive (false);
		} else {
			unButton.SetActive (false);
			EqButton.SetActive (true);
		}
	}
	public void Eq()
	{
		switch (type) {
		case 0:
			GM.Helmet = EqN;
			break;
		case 1:
			GM.Tail = EqN;
			break;
		}
		// Both events are raised after the GameManager write, so listeners read the new value.
		EventManager.TriggerEvent (MyEvent.CostumeUpdate);
		EventManager.TriggerEvent (MyEvent.Upgrade);

	}
	public void UnEq()
	{
		switch (type) {
		case 0:
			// UnEq writes 0 as the slot value, and Init compares that value against n to pick the
			// button.
			GM.Helmet = 0;
			break;
		case 1:
			GM.Tail = 0;
			break;
		}
		EventManager.TriggerEvent (MyEvent.CostumeUpdate);
		EventManager.TriggerEvent (MyEvent.Upgrade);

	}





}
