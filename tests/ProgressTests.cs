/*
 * Checks upgrades, equipment pictures, saving and restoring, and the tutorial on a fresh launch,
 * using the Play helpers and typed tap commands. Upgrade tests buy with set coin amounts and read
 * the menu labels, and the save test relaunches on DataDir after a quit, a pause or an edited save
 * string.
 */
using System.Linq;
using ScottGarland;
using UnityEngine;
using Xunit;
using static Play;

public class ProgressTests
{
    [Fact]
    public void Upgrades_SpendCoinsAndRaiseEachLine()
    {
        Launch();
        SkipTutorial();
        UpgradeMenu menu = Find<UpgradeMenu>();
        // 11 coins buy weapon level 2 exactly and leave 0; the menu then shows value 16 and next
        // cost 41.
        GM.AddCoin(11);
        Assert.Contains("tapped", Do("tap UpgradeMenu.UpgradeWeapon 0"));
        Assert.Equal(2, (int)GM.Lv_Weapon);
        Assert.Equal("0", GM.Coin.ToString());
        Assert.Equal(("16", "41"), (menu.Value_wp.text, menu.Cost_wp.text));
        GM.AddCoin(11);
        Do("tap UpgradeMenu.UpgradeWeapon 1");
        Assert.Equal("404", menu.Value_armor.text);
        GM.AddCoin(11);
        Do("tap UpgradeMenu.UpgradeWeapon 2");
        Assert.Equal("16", menu.Value_skill.text);

        // With no coins left the weapon tap buys nothing.
        Do("tap UpgradeMenu.UpgradeWeapon 0");
        Assert.Equal(2, (int)GM.Lv_Weapon);
        NoErrors();
    }

    [Fact]
    public void Upgrades_HeldButtonBuysRepeatedlyUntilReleased()
    {
        Launch();
        SkipTutorial();
        GM.AddCoin(100000);
        // Pressing keeps buying while held: after 0.5 s at least level 4 is reached, and after the
        // release the level stops changing.
        Do("tap UpgradeMenu.PressUpgrade 0");
        Wait(0.5f);
        Do("tap UpgradeMenu.Up");
        int level = GM.Lv_Weapon;
        Assert.True(level >= 4);
        Wait(0.5f);
        Assert.Equal(level, (int)GM.Lv_Weapon);
    }

    [Fact]
    public void Upgrades_EveryFifthLevelChangesTheEquipmentPicture()
    {
        Launch();
        SkipTutorial();
        // Going from level 4 to 5 with exactly the cost switches the hero and the menu to weapon
        // picture 1, with picture 2 shown as the next one.
        GM.Lv_Weapon = 4;
        GM.statusInit();
        GM.AddCoin(GM.DamageCost);
        Do("tap UpgradeMenu.UpgradeWeapon 0");
        Assert.Equal(1, MC.CurrentWeaponN);
        Assert.Same(MC.Eq_Weapons[1], MC.Eq_Weapon.sprite);
        Assert.Same(MC.Eq_Weapons[1], Find<UpgradeMenu>().CurrentWeapon.sprite);
        Assert.Same(MC.Eq_Weapons[2], Find<UpgradeMenu>().NextWeapon.sprite);

        // a level past the last picture keeps the last one, and the hero is born and fights
        GM.Lv_Armor = 150;
        GM.Save();
        // Armor level 150, saved and relaunched, shows the last armor picture, and the hero still
        // kills within 20 seconds.
        Launch(DataDir);
        SkipTutorial();
        Assert.Equal(MC.Eq_Armors.Length - 1, MC.CurrentArmorN);
        Until(() => GM.KillMonNum > 0, 20);
        NoErrors();
    }

    [Fact]
    public void SaveAndRestore_QuitOrPauseSavesAndANewStartRestores()
    {
        Launch();
        SkipTutorial();
        GM.Floor = 7;
        GM.AddCoin(1234);
        GM.AddFish(77);
        GM.AddCan(3);
        GM.Lv_Weapon = 4;
        GM.MyHelmets.Add(3);
        GM.Helmet = 3;
        GM.BuyPets[2] = true;
        GM.Pets[2] = true;
        GM.Mastery_Point(0)[1] = 2;
        GM.AchieveLv[1] = 2;
        GM.buffTime_Atk = 100;
        GM.FxOn = false;
        GM.AddGem(56);
        // Quitting saves every value set above, and the relaunch reads each back.
        Assert.Equal("quit", Do("quit"));
        Assert.True(EngineHost.HasQuit);

        Launch(DataDir);
        Assert.Equal((7, "1234", "77", 56, 3, 4), (GM.Floor, GM.Coin.ToString(), GM.Fish.ToString(), (int)GM.Gem, (int)GM.Can, (int)GM.Lv_Weapon));
        Assert.Equal((3, 3, true, true), ((int)GM.MyHelmets[0], (int)GM.Helmet, (bool)GM.BuyPets[2], (bool)GM.Pets[2]));
        Assert.Equal((2, 2, false), ((int)GM.Mastery_Point(0)[1], GM.AchieveLv[1], GM.FxOn));
        // The attack buff timer comes back between 90 and 100 rather than reset.
        Assert.InRange((float)GM.buffTime_Atk, 90f, 100f);
        Assert.True(Find<Pets>() != null);

        // Pausing also saves: the relaunch shows 1234 + 1000 = 2234.
        GM.AddCoin(1000);
        Do("pause");
        Launch(DataDir);
        Assert.Equal("2234", GM.Coin.ToString());
        NoErrors();

        // a save from before offense mastery loads with none spent
        PlayerPrefs.SetString("DataJson", System.Text.RegularExpressions.Regex.Replace(PlayerPrefs.GetString("DataJson"), "\"Mastery_Offense\":\\[[^\\]]*\\],", ""));
        // The regex removes the Mastery_Offense array and its comma from the stored JSON; the load
        // keeps floor 7 and sums to zero offense points.
        Launch(DataDir);
        Assert.Equal((7, 0), (GM.Floor, GM.Mastery_Point(0).Sum(p => (int)p)));
        NoErrors();
    }

    [Fact]
    public void Tutorial_WalksThroughItsStepsThenChecksTheDailyReward()
    {
        Launch();
        UIManager ui = Find<UIManager>();
        Assert.Equal(LocalizeManager.Instance.translate("tuto_1"), ui.tutoTalk.text);
        // Step 1 is refused right after launch and accepted two seconds later.
        Assert.StartsWith("refused", Do("tap UIManager.AddTutoNum 1"));
        Wait(2);
        Do("tap UIManager.AddTutoNum 1");
        Wait(2);
        Assert.Equal(LocalizeManager.Instance.translate("tuto_2"), ui.tutoTalk.text);
        // Each odd step advances the talk text or moves the pointer onto the next target.
        Do("tap UIManager.AddTutoNum 3");
        Wait(1);
        Assert.True(ui.Pointer.gameObject.activeSelf);
        Assert.Equal(ui.tutotarget[1].position, ui.Pointer.position);
        Do("tap UIManager.AddTutoNum 5");
        Wait(2);
        Assert.Equal(LocalizeManager.Instance.translate("tuto_3"), ui.tutoTalk.text);
        Do("tap UIManager.AddTutoNum 7");
        Wait(1);
        Assert.Equal(ui.tutotarget[2].position, ui.Pointer.position);
        Do("tap UIManager.AddTutoNum 9");
        Wait(2);
        Assert.Equal(LocalizeManager.Instance.translate("tuto_5"), ui.tutoTalk.text);
        // The last steps finish the tutorial, hide the pointer and open the daily reward.
        Do("tap UIManager.AddTutoNum 11", "wait 1", "tap UIManager.AddTutoNum 13", "wait 1");
        Assert.True(GM.TutoComplete);
        Assert.False(ui.Pointer.gameObject.activeSelf);
        Assert.True(ui.DailyReward.activeSelf);
        NoErrors();
    }
}
