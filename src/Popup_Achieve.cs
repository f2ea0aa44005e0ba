/*
 * Achievement popup with seven tracks, each with a level in GM.AchieveLv from 0 to 9 shown as Lv.1
 * to Lv.10. LateUpdate calls Init every frame, rebuilding progress text, fill gauges, lock
 * overlays and reward labels from GM counters and goal arrays indexed by level. GetReward pays the
 * gem reward for a track's current level and raises that level; a level above 9 hides the track's
 * cell and blanks its text. Track 0 is built inline from GM.AscendMaxF, and the rest go through
 * Result.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Popup_Achieve : MonoBehaviour
{
    public Image bg;
    public Transform popup;

    GameManager GM;
    MyCharacter MC;

    public Text[] Desces;
    public Image[] gages;
    public GameObject[] locks;
    public Text[] rewardLabel;

    public GameObject[] cells;


    /// <summary>
    /// Gem rewards per track, indexed by its level: track 0 at level 3 pays 20, and track 5 at
    /// level 3 pays 200.
    /// </summary>
    int[] reward1 = new int[] { 5, 10, 15, 20, 25, 30, 35, 40, 45, 50 };
    int[] reward2 = new int[] { 2, 4, 6, 8, 10, 12, 14, 16, 18, 20 };
    int[] reward3 = new int[] { 2, 4, 6, 8, 10, 12, 14, 16, 18, 20 };
    int[] reward4 = new int[] { 2, 4, 6, 8, 10, 12, 14, 16, 18, 20 };
    int[] reward5 = new int[] { 3, 6, 9, 12, 15, 18, 21, 24, 27, 30 };
    int[] reward6 = new int[] { 50, 100, 150, 200, 250, 300, 350, 400, 450, 500 };
    int[] reward7 = new int[] { 50, 100, 150, 200, 250, 300, 350, 400, 450, 500 };
    private void Awake()
    {
        GM = GameManager.Instance;
        MC = FindObjectOfType<MyCharacter>();
    }

    private void OnEnable()
    {
        bg.DOKill();
        bg.DOFade(0f, 0f);
        bg.DOFade(0.6f, 0.5f);

        popup.DOKill();
        popup.localScale = Vector3.one;
        popup.DOScale(0, 0.5f).From().SetEase(Ease.OutBack);
    }


    public void Init()
    {
        for (int i = 0; i < cells.Length; i++)
        {
            // Level 10 means all ten tiers are claimed, so the cell is hidden.
            if(GM.AchieveLv[i] > 9)
            {
                cells[i].SetActive(false);
            }
        }


        for (int i = 0; i < locks.Length; i++)
        {
            // The lock overlay shows while GM.AchieveCanGet says the reward cannot be taken yet.
            locks[i].SetActive(!GM.AchieveCanGet[i]);
        }

        if (GM.AchieveLv[0] <= 9)
        {
            Desces[0].text = LocalizeManager.Instance.translate("achievement1") + " Lv." + (GM.AchieveLv[0]+1)
            + "\n ( " + (int)GM.AscendMaxF + "F/" + GM.achGoal1[GM.AchieveLv[0]] + "F )";

            // Multiplying by 1f keeps the ratio in floating point: floor 30 of goal 50 fills 0.6.
            gages[0].fillAmount = GM.AscendMaxF * 1f / GM.achGoal1[GM.AchieveLv[0]];
        }
        else
        {
            Desces[0].text = string.Empty;
        }

        Desces[1].text = Result(1, GM.SkillUseNum, GM.achGoal2);
        Desces[2].text = Result(2, GM.KillMonNum, GM.achGoal3);
        Desces[3].text = Result(3, GM.KillBossNum, GM.achGoal4);
        Desces[4].text = Result(4, GM.CharacterLv, GM.achGoal5);
        Desces[5].text = Result(5, GM.cosnum(), GM.achGoal6);

        Desces[6].text = Result(6, GM.petnum(), GM.achGoal7);

        if (GM.AchieveLv[0] <= 9)
        {
            rewardLabel[0].text = (reward1[GM.AchieveLv[0]]).ToString();
        }

        if (GM.AchieveLv[1] <= 9)
        {
            rewardLabel[1].text = (reward2[GM.AchieveLv[1]]).ToString();
        }

        if (GM.AchieveLv[2] <= 9)
        {
            rewardLabel[2].text = (reward3[GM.AchieveLv[2]]).ToString();
        }

        if (GM.AchieveLv[3] <= 9)
        {
            rewardLabel[3].text = (reward4[GM.AchieveLv[3]]).ToString();
        }

        if (GM.AchieveLv[4] <= 9)
        {
            rewardLabel[4].text = (reward5[GM.AchieveLv[4]]).ToString();
        }

        if (GM.AchieveLv[5] <= 9)
        {
            rewardLabel[5].text = (reward6[GM.AchieveLv[5]]).ToString();
        }

        if (GM.AchieveLv[6] <= 9)
        {
            rewardLabel[6].text = (reward7[GM.AchieveLv[6]]).ToString();
        }
    }

    /// <summary>
    /// Besides returning the label, Result sets the gauge for the track. type is both the gauge
    /// index and, plus one, the localization key: type 2 uses achievement3.
    /// </summary>
    private string Result(int type, int current, int[] goal)
    {
        if(GM.AchieveLv[type] > 9)
        {
            return string.Empty;
        }

        // Without the float factor, 7 of 20 would divide to 0 instead of 0.35.
        gages[type].fillAmount = current * 1f / goal[GM.AchieveLv[type]];
        return LocalizeManager.Instance.translate("achievement" + (type + 1)) + " Lv." + (GM.AchieveLv[type]+1)
        + "\n ( " + current + "/" + goal[GM.AchieveLv[type]] + " )";
    }

    private void LateUpdate()
    {
        Init();
    }

    public void GetReward(int type)
    {
        int add = 0;
        switch (type)
        {
            case 0:
                add = reward1[GM.AchieveLv[type]];
                break;
            case 1:
                add = reward2[GM.AchieveLv[type]];
                break;
            case 2:
                add = reward3[GM.AchieveLv[type]];
                break;
            case 3:
                add = reward4[GM.AchieveLv[type]];
                break;
            case 4:
                add = reward5[GM.AchieveLv[type]];
                break;
            case 5:
                add = reward6[GM.AchieveLv[type]];
                break;
            case 6:
                add = reward7[GM.AchieveLv[type]];
                break;
        }
        GM.AddGem(add);
        // Raising the level after reading the reward pays for the tier just finished; reaching 10
        // hides the cell on the next Init.
        GM.AchieveLv[type]++;
    }

    public void Close()
    {
        bg.DOKill();
        bg.DOFade(0f, 0.5f);

        popup.DOKill();
        popup.DOScale(0, 0.5f).OnComplete(() => { gameObject.SetActive(false); }).SetEase(Ease.InBack);
    }
}
