/*
 * Drives the meta-game features of a freshly launched game through the Play helpers: ascension,
 * cat upgrades, achievements, daily and offline rewards, gifts, settings, cloud save, quitting,
 * texts, clock checks and the battery gauge. Each test starts with Launch, which makes a new data
 * folder, and most then call SkipTutorial so that the tutorial does not hold taps back. Commands
 * go through Do, whose newline-joined results begin with words such as tapped, refused or wrong
 * command, so a test can split them and check one step. Tests that relaunch pass DataDir to reuse
 * the same saved data.
 */
using System;
using System.Linq;
using ScottGarland;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class MetaTests
{
    [Fact]
    public void Ascension_FromFloorTwentyPaysFishResetsAndReloadsIntro()
    {
        Launch();
        SkipTutorial();
        // Floor 20 with 500 coins, weapon level 6, character level 3 and one spent mastery point:
        // each of these is checked below to be reset or kept after ascending.
        GM.Floor = 20;
        GM.AddCoin(500);
        GM.Lv_Weapon = 6;
        GM.CharacterLv = 3;
        GM.Mastery_Point(0)[0] = 1;
        Do("open Popup_Ascend", "wait 0.1");
        Popup_Ascend pop = Find<Popup_Ascend>();
        // At floor 20 the reward reads 200 fish, and the next label, for floor 30, reads 820.
        Assert.Equal(("20F", "200", "820"), (pop.CurrentF.text, pop.currentReward.text, pop.NextReward.text));
        Assert.StartsWith("30F", pop.NextF.text);
        // While the hero waits, the ascend tap is refused; index 1 of the split results is that
        // tap's, after the frame the wait ran.
        MC.isWait = true;
        Assert.StartsWith("refused", Do("wait 0.1", "tap MyCharacter.AscendStart false").Split('\n')[1]);
        MC.isWait = false;
        // A frame runs after the flag is cleared, as in the refused case, before the tap is
        // accepted.
        Do("wait 0.1");
        Assert.StartsWith("tapped", Do("tap MyCharacter.AscendStart false"));
        // Ascending loads Intro and then Main, and each wait is bounded to 10 game seconds.
        Until(() => EngineHost.ActiveScene == Scenes.Intro, 10);
        Until(() => EngineHost.ActiveScene == Scenes.Main, 10);
        // The 200 fish shown as the reward are paid, floor, coins and weapon level start over, and
        // the ascension count is 1.
        Assert.Equal(("200", 1, 1, "0", 1), (GM.Fish.ToString(), GM.Floor, (int)GM.AscendNum, GM.Coin.ToString(), (int)GM.Lv_Weapon));
        // The best floor reached stays 20, and three mastery points are free, so the point spent
        // before ascending is no longer counted.
        Assert.Equal((20, 3), ((int)GM.AscendMaxF, GM.RemainMasteryPoint()));
        Wait(5);
        // Five seconds after the reload a review request popup is shown, and answering Yes logs
        // the store page being opened.
        Assert.Contains(MNPopup.Shown, p => p.Title == "Review");
        Assert.Equal("pressed Yes", Do("answer Yes"));
        Assert.Contains("[open url] https://play.google.com/store/apps/details?id=", Log.ToString());
        NoErrors();
    }

    [Fact]
    public void Ascension_DoubledCostsThreeHundredGemsOrOpensTheStore()
    {
        Launch();
        SkipTutorial();
        GM.Floor = 20;
        // With no gems the doubled ascension (true) does not start: the hero is not set waiting
        // and the store opens on its third tab.
        Do("open Popup_Ascend", "wait 0.1", "tap MyCharacter.AscendStart true");
        Assert.False(MC.isWait);
        Assert.True(Find<Popup_Store>().Taps[2].activeSelf);
        GM.AddGem(300);
        // With exactly 300 gems it goes through: fish are 400, twice the 200 reward at floor 20,
        // and gems fall to 0.
        Do("open Popup_Ascend", "wait 0.1", "tap MyCharacter.AscendStart true");
        Until(() => GM.AscendNum == 1, 10);
        Assert.Equal(("400", 0), (GM.Fish.ToString(), (int)GM.Gem));
    }

    [Fact]
    public void CatUpgrade_SpendsFiftyTimesTheNextLevelInFish()
    {
        Launch();
        SkipTutorial();
        // With 149 fish, the first upgrade to level 1 costs 50 × 1 = 50 and leaves 99; the second,
        // costing 50 × 2 = 100, is refused.
        GM.AddFish(149);
        Do("open Popup_Ascend", "tap Popup_Ascend.CatUpgrade 0", "tap Popup_Ascend.CatUpgrade 0");
        Assert.Equal((1, "99"), ((int)GM.Ascend_Atk_Lv, GM.Fish.ToString()));
        // Attack level 1 gives damage 8 at weapon level 1.
        Assert.Equal("8", GM.Damage.ToString());
        GM.Lv_Weapon = 10;
        GM.statusInit();
        // At weapon level 10 the expected damage is (80 + 4) × 1.11, built with
        // BigInteger.Multiply and compared as text.
        Assert.Equal(BigInteger.Multiply(new BigInteger(80 + 4), 1.11f).ToString(), GM.Damage.ToString());
        GM.AddFish(1);
        Do("tap Popup_Ascend.CatUpgrade 3");
        Assert.Equal((1, "50"), ((int)GM.Ascend_Coin_Lv, GM.Fish.ToString()));
        Assert.Equal("6", GM.MonCoin.ToString());
    }

    [Fact]
    public void Achievements_AMetGoalUnlocksAndPaysThenMovesOn()
    {
        Launch();
        SkipTutorial();
        // 200 kills meet the goal of achievement 2, so its lock hides while achievement 3 stays
        // locked; achievement 0 at level 10 shows no description.
        GM.KillMonNum = 200;
        GM.AchieveLv[0] = 10;
        Do("open Popup_Achieve", "wait 0.1");
        Popup_Achieve pop = Find<Popup_Achieve>();
        Assert.False(pop.locks[2].activeSelf);
        Assert.True(pop.locks[3].activeSelf);
        Assert.Equal(string.Empty, pop.Desces[0].text);
        // Taps on the locked row 3 and on row 0 are both refused and pay nothing.
        Assert.All(Do("tap Popup_Achieve.GetReward 3", "tap Popup_Achieve.GetReward 0").Split('\n'), a => Assert.StartsWith("refused", a));
        Assert.Equal((0, 0), ((int)GM.Gem, GM.AchieveLv[3]));
        // Collecting row 2 pays 2 gems and raises it to level 1 with a next goal of 600, which 200
        // kills do not meet, so it locks again.
        Do("tap Popup_Achieve.GetReward 2", "wait 0.1");
        Assert.Equal((2, 1), ((int)GM.Gem, GM.AchieveLv[2]));
        Assert.EndsWith("Lv.2 ( 200/600 )", pop.Desces[2].text.Replace("\n", ""));
        Assert.True(pop.locks[2].activeSelf);
        GM.KillBossNum = 30;
        GM.AchieveLv[3] = 9;
        // Two taps on row 3 within one frame after 30 boss kills: the first pays 20 gems, 2 + 20 =
        // 22, and takes the row to level 10.
        string[] quick = Do("wait 0.1", "tap Popup_Achieve.GetReward 3", "tap Popup_Achieve.GetReward 3").Split('\n');
        Assert.StartsWith("tapped", quick[1]);
        Assert.StartsWith("refused", quick[2]);   // the lock drawn in the tap's frame
        Assert.Equal((22, 10), ((int)GM.Gem, GM.AchieveLv[3]));
        Do("wait 0.1");
        // After a frame the level-10 row no longer shows its description or reward, and cell 4
        // shows a reward of 3.
        string shown = Host.Show();
        Assert.DoesNotContain("Desces3", shown);
        Assert.DoesNotContain("rewardLabel3", shown);
        Assert.Contains("cells4/rewardLabel4: 3", shown);
        NoErrors();
    }

    [Fact]
    public void DailyReward_OncePerDayOneToTenThenOneAgain()
    {
        Launch();
        SkipTutorial();
        // Quitting and relaunching on the same folder brings the daily reward popup.
        Do("quit");
        Launch(DataDir);
        Assert.True(Find<Popup_daily>() != null);
        // The first claim pays 5 gems and sets the day counter to 1; a relaunch on the same day
        // shows no popup.
        Do("tap Popup_daily.GetReward", "wait 2");
        Assert.Equal((5, 1), ((int)GM.Gem, (int)GM.day10));
        Launch(DataDir);
        Assert.True(Find<Popup_daily>() == null);
        // From day 10, one day later, the claim again pays 5 gems, 10 in all, and the counter
        // starts over at 1.
        GM.day10 = 10;
        Do("quit");
        EngineHost.ClockShift = TimeSpan.FromDays(1);
        Launch(DataDir);
        Do("tap Popup_daily.GetReward");
        Assert.Equal((10, 1), ((int)GM.Gem, (int)GM.day10));
    }

    [Theory]
    [InlineData(400, "32")]
    [InlineData(200, null)]
    public void OfflineReward_AfterFiveMinutesAway(int seconds, string coins)
    {
        Launch();
        SkipTutorial();
        Calm();
        // A pause of 400 seconds, over five minutes, brings a reconnect popup offering 32 coins;
        // 200 seconds brings none, so pop is null and the method returns.
        Do("pause", "wait " + seconds, "resume", "wait 3");
        Popup_Reconnect pop = Find<Popup_Reconnect>();
        Assert.Equal(coins, pop?.coinLabel.text);
        if (coins == null) return;
        // Claiming pays exactly the offered coins, as Calm keeps other coins from coming in.
        Do("tap Popup_Reconnect.GetReward", "wait 2");
        Assert.Equal(coins, GM.Coin.ToString());
    }

    [Fact]
    public void BossGift_TheVideoPaysAHundredTimesTheMonsterCoin_ClosingPaysTen()
    {
        Launch();
        SkipTutorial();
        Calm();
        UIManager ui = Find<UIManager>();
        // The coin gift panel shows 400; watching the video pays it and hides the gift icon.
        ui.gift1.SetActive(true);
        Do("tap UIManager.ShowRewardPanel true");
        Assert.Contains("rewardtype0/coinLabel: 400", Host.Show());
        Do("tap Popup_Reward.ShowVideo", "wait 2");
        Assert.Equal("400", GM.Coin.ToString());
        Assert.False(ui.gift1.activeSelf);
        // Closing the panel instead pays 40 more, making 440: 400 and 40 are 100 and 10 times the
        // same monster coin of 4.
        ui.gift1.SetActive(true);
        Do("tap UIManager.ShowRewardPanel true", "tap Popup_Reward.Close", "wait 2");
        Assert.Equal("440", GM.Coin.ToString());
        ui.gift2.SetActive(true);
        // The second gift shows no coin label, and its video pays either one can or 3 to 10 gems.
        Do("tap UIManager.ShowRewardPanel false");
        Assert.DoesNotContain("coinLabel", Host.Show());   // a gem gift or none
        Do("tap Popup_Reward.ShowVideo", "wait 2");
        Assert.True(GM.Can == 1 || (GM.Gem >= 3 && GM.Gem <= 10));
    }

    [Fact]
    public void CrossPromotion_ShowsAfterFiveMinutesAndPaysTenTimesTheMonsterCoin()
    {
        Launch();
        SkipTutorial();
        Calm();
        UIManager ui = Find<UIManager>();
        // Before the timer reaches 300 seconds the promotion is refused; from 299 plus 1.1 seconds
        // of frames it is allowed.
        Assert.StartsWith("refused", Do("tap UIManager.ShowCP"));
        ui.CPTime = 299;
        Wait(1.1f);
        // Taking the promotion hides it, pays 40 coins, ten times the monster coin of 4, and logs
        // it.
        Assert.StartsWith("tapped", Do("tap UIManager.ShowCP", "wait 1"));
        Assert.False(ui.CPShowObj.activeSelf);
        Assert.Equal("40", GM.Coin.ToString());
        Assert.Contains("promotion", Log.ToString());
    }

    [Fact]
    public void Settings_SoundAndBatteryAreSetAndSaved()
    {
        Launch();
        SkipTutorial();
        // Each SoundOnOff tap toggles one channel, true the music and false the effects; a muted
        // channel is at -80 and an unmuted one at 0.
        Do("open Popup_Setting", "tap Popup_Setting.SoundOnOff true");
        Assert.True(GM.Mixer.GetFloat("BgmVol", out float bgm) && bgm == -80);
        // After the effects are muted and the music is toggled back on, effects read -80 and music
        // 0.
        Do("tap Popup_Setting.SoundOnOff false", "tap Popup_Setting.SoundOnOff true");
        GM.Mixer.GetFloat("FxVol", out float fx);
        GM.Mixer.GetFloat("BgmVol", out bgm);
        Assert.Equal((-80f, 0f), (fx, bgm));
        // The battery setting drops the frame rate to 30 and shows the save panel.
        Do("tap UIManager.ChangeBatterySetting");
        Assert.Equal(30, Application.targetFrameRate);
        Assert.True(Find<UIManager>().savePanel.activeSelf);
        Assert.Equal("Ver.1.0.0", Find<Popup_Setting>().ver.text);
        // After quitting and relaunching, both the 30 frame rate and the muted effects are
        // restored, and tapping again goes back to 60.
        Do("quit");
        Launch(DataDir);
        Assert.Equal((30, false), (EngineHost.FrameRate, GM.FxOn));
        Do("tap UIManager.ChangeBatterySetting");
        Assert.Equal(60, Application.targetFrameRate);
    }

    [Fact]
    public void CloudSave_SignInThenSaveThenLoad()
    {
        Launch();
        SkipTutorial();
        // Loading before anything is saved fails, and the first save attempt after the warning
        // reports Google Play as not connected.
        Do("open Popup_Setting", "tap Popup_Setting.Load");
        Assert.Contains("[popup] LOAD: Failed", Host.Show());
        Do("answer Ok", "tap Popup_Setting.AskSave");
        Assert.Contains("[popup] WARNING: ", Host.Show());
        Do("answer Yes");
        Assert.Contains("[popup] Google Play: Not Connected", Host.Show());
        Do("answer Ok");
        GM.Floor = 9;
        GM.Lv_Weapon = 30;
        GM.statusInit();
        // The next save completes with floor 9 and weapon level 30, which are then set to 2 and 1
        // before loading.
        Do("tap Popup_Setting.AskSave", "answer Yes");
        Assert.Contains("[popup] SAVE: COMPLETE", Host.Show());
        Do("answer Ok");
        GM.Floor = 2;
        GM.Lv_Weapon = 1;
        GM.statusInit();
        Do("tap Popup_Setting.Load");
        // Loading restores weapon level 30 and recomputes damage 285 and cost 9005; Ok then
        // reloads Intro and Main, after which floor 9 is back.
        Assert.Contains("[popup] LOAD: COMPLETE", Host.Show());
        Assert.Equal((30, "285", "9005"), ((int)GM.Lv_Weapon, GM.Damage.ToString(), GM.DamageCost.ToString()));
        Do("answer Ok");
        Until(() => EngineHost.ActiveScene == Scenes.Intro, 1);
        Until(() => EngineHost.ActiveScene == Scenes.Main, 10);
        Assert.Equal(9, GM.Floor);
        NoErrors();
    }

    [Fact]
    public void QuitQuestion_NoClosesYesSavesAndQuits()
    {
        Launch();
        SkipTutorial();
        Do("open Popup_Store");
        // A misspelled key, a wait that is not a number and an index that is not a number each
        // return wrong command.
        Assert.All(Do("key Escpe", "wait x", "tap Popup_Store.GemtoCoin x").Split('\n'), a => Assert.StartsWith("wrong command", a));
        // Escape asks Game Over?, and No closes the popup with nothing left shown.
        Do("key Escape");
        Assert.Contains("[popup] ", Host.Show());
        Assert.Contains("Game Over?", Host.Show());
        Do("answer No");
        Assert.Empty(MNPopup.Shown);
        GM.Floor = 5;
        // Yes quits, and the floor set just before is found again on relaunch, so quitting saved
        // it.
        Do("key Escape", "answer Yes");
        Assert.True(EngineHost.HasQuit);
        Launch(DataDir);
        Assert.Equal(5, GM.Floor);
    }

    [Fact]
    public void Leaderboard_ListsTheBestFloor_AndTheLinksOpen()
    {
        Launch();
        SkipTutorial();
        // The strong hero clears floor 1 alone, and the leaderboard then logs floor 2 as entry 1.
        Strong();
        Until(() => GM.Floor == 2);
        Log.Clear();
        Do("tap UIManager.ShowLeaderboard");
        Assert.Contains("[leaderboard] floor #1 2", Log.ToString());
        // Both links in the settings log an open url line.
        Do("open Popup_Setting", "tap OpenURL.openurl", "tap Review.openurl");
        Assert.Contains("[open url] https://example.com/", Log.ToString());
        Assert.Contains("[open url] https://play.google.com/", Log.ToString());
    }

    [Fact]
    public void Texts_EveryLabelWithAnIdShowsItsText()
    {
        Launch();
        // Every menu panel is opened and four panels that game code opens are switched on, so that
        // their labels are active.
        foreach (Type panel in Scenes.MenuButtons.Keys.ToList()) Do("open " + panel.Name);
        UIManager ui = Find<UIManager>();
        foreach (GameObject panel in new[] { ui.DailyReward, ui.rereObj, ui.Panel_Reward, MC.DeadPanel }) panel.SetActive(true);   // the game's code opens these
        var labels = EngineHost.Behaviours.OfType<Localization>().Where(l => l.isActiveAndEnabled).ToList();
        // At least 10 labels must be found, so an empty search cannot pass the loop.
        Assert.True(labels.Count >= 10);
        // Each active label's text must equal the translation of its id; a null text becomes
        // missing plus the id, so the failure names the label.
        foreach (Localization l in labels)
            Assert.Equal(LocalizeManager.Instance.translate(l.id), l.GetComponent<Text>().text ?? "missing " + l.id);
        Assert.Contains("Loading...", labels.Select(l => l.GetComponent<Text>().text));
    }

    [Fact]
    public void DebugMoney_AddsTenBillionCoins()
    {
        Launch();
        // The debug Money button adds 10,000,000,000 coins, and the label shortens them to 10B.
        Assert.Equal("clicked Money", Do("gui Money"));
        Assert.Equal("10000000000", GM.Coin.ToString());
        Assert.Equal("10B", Find<UIManager>().CoinLabel.text);
    }

    [Fact]
    public void SpeedHack_WhenTheClocksDriftTheSaveIsReloaded()
    {
        Launch();
        SkipTutorial();
        // Floor 6 is saved and floor 8 left unsaved; a clock drift of 5 is detected, and Ok
        // reloads the saved floor 6.
        GM.Floor = 6;
        GM.Save();
        GM.Floor = 8;
        Do("clock 5", "wait 2");
        Assert.Contains("[popup] SYSTEM: Cheating Detected [Ok]", Host.Show());
        Do("answer Ok");
        Until(() => EngineHost.ActiveScene == Scenes.Intro, 1);
        Until(() => EngineHost.ActiveScene == Scenes.Main, 10);
        Assert.Equal(6, GM.Floor);
        GM.Floor = 8;
        Do("clock 5", "wait 2", "answer Ok");   // the reloaded Intro's manager, not its destroyed copy, reloads again
        Until(() => EngineHost.ActiveScene == Scenes.Intro, 1);
        Until(() => EngineHost.ActiveScene == Scenes.Main, 10);
        Assert.Equal(6, GM.Floor);
        NoErrors();
    }

    [Fact]
    public void Battery_GaugeShowsTheLevelGreenAboveTwentyPercent()
    {
        Launch();
        // The gauge's fill follows the battery level: green at 0.5, red at 0.15, below twenty
        // percent.
        string gauge = Do("battery 0.5", "wait 1", "inspect battery/Image");
        Assert.Contains("fillAmount = 0.5\n", gauge);
        Assert.Contains("color = " + Color.green, gauge);
        gauge = Do("battery 0.15", "wait 1", "inspect battery/Image");
        Assert.Contains("fillAmount = 0.15\n", gauge);
        Assert.Contains("color = " + Color.red, gauge);
        Do("battery 1");
    }
}
