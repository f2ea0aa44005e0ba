/*
 * Each time the panel is enabled, fills eight skill names and descriptions for the Type category,
 * writing in the current percentage and, below the cap, the next gain.
 */
using UnityEngine;
using UnityEngine.UI;
public enum m_type
{
	FTGvalue,
	STRvalue,
	VIDvalue,
	SPDvalue,
	INTvalue,
	DEXvalue
};
public class Mastery_Value : MonoBehaviour {

	public m_type Type;
	public Text totallvLabel;
	public Text[] lv;
	public GameObject[] lvLock;
	public GameObject[] sel;
	public GameObject[] sel0;
	public Sprite[] icon;
	public string[] skillName;
	public string[] skillDesc;
	private GameManager GM;
	/// <summary>
	/// Level cap per skill, indexed like skillName; the last two skills cap at 1.
	/// </summary>
	private int[] LvLimit = new int[]{5,5,5,5,5,5,1,1};
	// Use this for initialization
	void Awake () 
	{

		GM = GameManager.Instance;
	
		skillName = new string[8];
		skillDesc = new string[8];
	}
	private void OnEnable()
	{
		init ();
	}
	public void init()
	{
		int category = (int)Type;
		for(int i=0;i<skillName.Length;i++)
		{
			skillName[i] = LocalizeManager.Instance.translate("skillname"+category+"_"+i);
			skillDesc[i] = LocalizeManager.Instance.translate("skilldesc"+category+"_"+i);

			string nextGain = string.Empty;
			if (GM.Mastery_Point(category)[i] < LvLimit[i]) {
				// Example: m_val 0.13 gives FloorToInt(2.6) = 2, shown as (+2).
				nextGain = "<color=#00ff00ff>(+"+Mathf.FloorToInt(GM.m_val(category,i)*20f)+") </color>";

			}
			string percent = (int)(GM.m_value(category,i)*100f)+"%"+nextGain;
			// Replaces every %% placeholder with percent.
			skillDesc[i] = skillDesc[i].Replace("%%",percent);
		}
	
	}
}
