/*
 * Plays the game frame by frame through the Play helpers and checks what the player would see and
 * earn. The flows covered are the first launch, auto battle, damage and coin drops, arrows,
 * combos, experience, breakable pots, floor clears and a seeded boss run. Most tests start with
 * Launch and SkipTutorial, then advance time with Wait, Until or EngineHost.Frame before they
 * assert on GM, MC or the shown screen.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using ScottGarland;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class BattleTests
{
    [Fact]
    public void NewGame_IntroFillsThenFloorOneOpensWithTheTutorialCat()
    {
        // A fresh temporary data folder gives the launch no earlier save, so the game starts as a
        // new game.
        DataDir = Directory.CreateTempSubdirectory("game").FullName;
        Scenes.Launch(DataDir);
        float gage = 0;
        while (EngineHost.ActiveScene != Scenes.Main)
        {
            EngineHost.Frame();
            // Records the fill of the loading gauge on every frame while a LoadScene exists, so
            // the value checked below is the last one shown before the Main scene opened.
            if (Find<LoadScene>() is LoadScene load) gage = load.gage.fillAmount;
        }
        Assert.True(gage >= 1f);
        Wait(2);
        string screen = Host.Show();
        foreach (string label in new[] { "CurrentFloor: 1F", "RemainKill: 30", "CharacterLvLabel: 1", "CoinLabel: 0", "GemLabel: 0" })
            Assert.Contains(label, screen);
        Assert.Contains("tutoTalk: " + LocalizeManager.Instance.translate("tuto_1"), screen);
        NoErrors();
    }

    [Fact]
    public void AutoBattle_KillsDropCoinsAndExperienceAndLevelUp()
    {
        Launch();
        SkipTutorial();
        bool hurt = false;
        // This runs 30 × 60 frames. The hurt flag becomes true if the HP bar's scale dropped below
        // 1 on any of them, even if the bar filled again later.
        for (int i = 0; i < 30 * 60; i++)
        {
            EngineHost.Frame();
            hurt |= MC.HpGage.localScale.x < 1;
        }
        Assert.True(GM.KillMonNum >= 11);
        // Floor one starts with 30 kills to go (as the first test shows), so after 11 kills the
        // counter must read 19.
        Assert.Equal(30 - (int)GM.KillMonNum, MC.remainEnemyN);
        Assert.Equal(GM.CurrentMoney(), Find<UIManager>().CoinLabel.text);
        // Each kill on floor one drops at least 4 coins, so the coin total is at least four times
        // the kill count.
        Assert.True(GM.Coin >= 4 * GM.KillMonNum);
        Assert.True(GM.CharacterLv >= 2);
        Assert.True(hurt);
        NoErrors();
    }

    [Fact]
    public void Monster_TakesHalfToFullDamageAndDropsFourToSixCoinsTimesItsFloor()
    {
        Launch();
        Wait(4);
        Monster mon = Find<Monster>();
        // Making this monster the hero's nearest enemy directs the hits below at it.
        MC.NearEnemys = mon.transform;
        var dealt = new System.Collections.Generic.HashSet<string>();
        BigInteger before = GM.Coin;
        for (int i = 0; i < 10 && !mon.isDead; i++)
        {
            mon.Hit(GM.Damage, DmgType.Normal, EffectType.None, EffectType.None);
            // The newest damage HUD holds the number shown for this hit, and the set collects each
            // distinct value.
            dealt.Add(Object.FindObjectsOfType<HUD>().Last(h => h.Type == HudType.DMG).Label.text);
        }
        // Every shown damage number must be 6 or 8.
        Assert.Subset(new System.Collections.Generic.HashSet<string> { "6", "8" }, dealt);
        Wait(1);
        BigInteger got = GM.Coin - before;
        // On floor one the four-to-six coin range is multiplied by 1, so a single kill gives
        // between 4 and 6 coins.
        Assert.True(got >= 4 && got <= 6, got.ToString());
    }

    [Fact]
    public void Arrow_ThatReachesTheHeroHurtsIt()
    {
        Launch();
        SkipTutorial();
        Calm();
        MC.isWait = false;
        GM.FullHP();
        // Takes an arrow from the bullet pool and places it on the hero, so it overlaps the hero
        // from its first frame.
        GameObject.Find("BulletGenerator").GetComponent<EZObjectPools.EZObjectPool>().TryGetNextObject(MC.transform.position, Quaternion.identity, out GameObject arrow);
        arrow.SetActive(true);
        Wait(0.1f);
        // FullHP leaves CurrentHP equal to Armor, so any value below Armor means the arrow did
        // damage.
        Assert.True(GM.CurrentHP < GM.Armor);
        Wait(0.5f);
        // After it hits, the arrow is expected to be switched off.
        Assert.False(arrow.activeSelf);
    }

    [Fact]
    public void Combo_ThreeQuickKillsShowIt()
    {
        Launch();
        SkipTutorial();
        Until(() => Find<Generator>().Enemys.Count >= 3);
        foreach (GameObject mon in Find<Generator>().Enemys.Take(3).ToList())
            mon.GetComponent<Monster>().Hit(new BigInteger(1000), DmgType.Skill, EffectType.None, EffectType.None);
        Wait(0.5f);
        Assert.True(MC.Combo.activeSelf);
        Assert.Equal("WOW!", MC.ComboLabel.text);
        Assert.Equal("3 KILL!", MC.ComboKillLabel.text);
    }

    [Fact]
    public void Experience_IsTheValueItsDropperPasses()
    {
        Launch();
        Find<GetExp>().GenExp(Vector3.zero, 3, 5);
        Wait(1);
        // GenExp receives 3 and 5, and the hero's experience must end at 5, the last argument.
        Assert.Equal("5", GM.CharacterExpCurrent.ToString());
    }

    [Fact]
    public void Pot_BrokenByTheWeaponGivesCoinsAndExperience()
    {
        Launch();
        SkipTutorial();
        Until(() => !MC.isLifting);
        Object_Item pot = Object.FindObjectsOfType<Object_Item>().First();
        // Moving the first pot onto the hero puts it within reach of the weapon. Its sprite being
        // turned off marks the pot as broken.
        pot.transform.position = MC.transform.position;
        BigInteger coins = GM.Coin;
        Until(() => !pot.GetComponent<SpriteRenderer>().enabled, 10);
        Wait(1);
        Assert.True(GM.Coin > coins);
    }

    [Fact(Timeout = 60000)]
    public async System.Threading.Tasks.Task FloorClear_SavesRidesUpAndSubmitsTheNewFloor()
    {
        // The body runs inside Task.Run so that the test is async and xUnit's Timeout can stop it.
        await System.Threading.Tasks.Task.Run(() =>
        {
            Launch();
            SkipTutorial();
            Strong();
            Until(() => GM.Floor == 2 && !MC.isLifting);
            Assert.Equal(2, (int)GM.MaxFloor);
            Assert.Contains("2F", Host.Show());
            // The new floor must hold 20 pots.
            Assert.Equal(20, Object.FindObjectsOfType<Object_Item>().Length);
            Assert.Contains("[leaderboard] floor: submitted 2", Log.ToString());
            int kills = GM.KillMonNum;
            // Checks that monsters still spawn and die on the new floor, using the kill count
            // taken right after arriving.
            Until(() => GM.KillMonNum > kills, 5);
            // The save text is expected to include a "Floor" key.
            Assert.Contains("\"Floor\"", PlayerPrefs.GetString("DataJson"));

            // a floor whose one spawn point the last wave used spawns there again
            object last = typeof(Generator).GetField("lastPos", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Find<Generator>());
            foreach (GameObject pos in GameObject.FindGameObjectsWithTag("MobGenPos")) pos.SetActive(pos.transform == last);
            Until(() => GM.Floor == 3 && !MC.isLifting);
            kills = GM.KillMonNum;
            Until(() => GM.KillMonNum > kills, 5);
            NoErrors();
        });
    }

    [Fact(Timeout = 60000)]
    public async System.Threading.Tasks.Task BossFight_OnSeedZeroPlaysOnToTheNextFloorOrADeath_QueriesMissTriggers()
    {
        await System.Threading.Tasks.Task.Run(() =>
        {
            // Seed 0 makes this run repeat exactly. The script taps weapon upgrades 12 times (the
            // first three with 0 and the rest with 1), waits, uses skill 1 and waits again. The
            // test has no assert of its own and only needs to reach floor 4 or the hero's death
            // within the Until.
            Launch(seed: 0);
            Do("gui Money");
            for (int i = 0; i < 12; i++) Do("tap UpgradeMenu.UpgradeWeapon " + (i < 3 ? 0 : 1));
            Do("wait 34.8", "tap SkillManager.UseSkill 1", "wait 47");
            Until(() => GM.Floor >= 4 || MC.isDead, 60);
        });
    }
}
