/*
 * Covers purchases in the store, costumes, mastery and pets, paid with gems, ads or billing. Shop
 * launches past the tutorial with a given gem count and opens the store; other tests launch on
 * their own. Several checks pair a gem amount that just suffices with one short by one, which is
 * refused or sends the player to the store's gem tab, Taps[2].
 */
using System.Linq;
using ScottGarland;
using UnityEngine;
using Xunit;
using static Play;

public class ShopTests
{
    static void Shop(int gems)
    {
        Launch();
        SkipTutorial();
        GM.AddGem(gems);
        Do("open Popup_Store");
    }

    [Theory]
    [InlineData("BuyBuffAtk", 1)]
    [InlineData("BuyBuffCoin", 2)]
    [InlineData("BuyBuffSpeed", 0)]
    public void Buffs_TenGemsBuyAnHourShownCountingDown(string buy, int type)
    {
        // Ten gems buy one hour; after 1.2 s the store and the side bar read 59:58, the whole
        // seconds of 3600 − 1.2 = 3598.8.
        Shop(10);
        Assert.StartsWith("tapped", Do("tap Popup_Store." + buy + " false"));
        Assert.Equal(0, (int)GM.Gem);
        Wait(1.2f);
        Popup_Store store = Find<Popup_Store>();
        Assert.Equal("59:58", store.buffTime[type].text);
        Assert.Equal("59:58", Find<UIManager>().sidebuffT[type].text);
        // Of the three buffs, only speed changes the time scale, to 1.5.
        if (type == 0) Assert.Equal(1.5f, Time.timeScale);
        GM.AddGem(10);
        // While a buff runs, buying it again with gems or with an ad is refused and the 10 gems
        // stay.
        Assert.All(Do("tap Popup_Store." + buy + " false", "tap Popup_Store." + buy + " true").Split('\n'), a => Assert.StartsWith("refused", a));
        Assert.Equal(10, (int)GM.Gem);
        // Timers near zero run out within 0.5 s, and their labels are hidden.
        GM.buffTime_speed = GM.buffTime_Atk = GM.buffTime_Coin = 0.1f;
        Wait(0.5f);
        Assert.DoesNotContain("buffTime", Host.Show());
    }

    [Fact]
    public void Buffs_DoubleTheAttackAndTheCoins()
    {
        Launch();
        SkipTutorial();
        Until(() => Find<Monster>() != null);
        Monster mon = Find<Monster>();
        // Both buffs are set to an hour and given a frame to apply before the hits.
        GM.buffTime_Atk = 3600;
        GM.buffTime_Coin = 3600;
        Wait(0.1f);
        MC.NearEnemys = mon.transform;
        BigInteger coins = GM.Coin;
        mon.Hit(GM.Damage, DmgType.Normal, EffectType.None, EffectType.None);
        string dealt = Object.FindObjectsOfType<HUD>().Last(h => h.Type == HudType.DMG).Label.text;
        // Either 12 or 16 is accepted as the drawn damage, and the coin gain is checked as a range
        // from 8 to 12 rather than one value.
        Assert.True(dealt == "12" || dealt == "16", dealt);
        mon.Hit(new BigInteger(1000), DmgType.Skill, EffectType.None, EffectType.None);
        Wait(1);
        Assert.InRange(int.Parse((GM.Coin - coins).ToString()), 8, 12);
    }

    [Fact]
    public void Buffs_TooFewGemsOpenTheGemTab_AndAnAdGivesTheSameBuff()
    {
        Shop(9);
        // 9 gems are one short of 10: nothing is bought and the gem tab opens.
        Do("tap Popup_Store.BuyBuffAtk false");
        Assert.Equal(9, (int)GM.Gem);
        Assert.Equal(0f, (float)GM.buffTime_Atk);
        Assert.True(Find<Popup_Store>().Taps[2].activeSelf);
        Assert.StartsWith("refused", Do("tap Popup_Store.BuyBuffCoin true"));   // the buffs are on tab 0
        // After switching to tab 0 the ad grants a full hour and logs a video ad; with skipAds
        // set, the speed buff is granted as well.
        Do("tap Popup_Store.OpenTap 0", "tap Popup_Store.BuyBuffCoin true");
        Assert.Equal(3600f, (float)GM.buffTime_Coin, 1);
        Assert.Contains("video ad", Log.ToString());
        GM.skipAds = true;
        Do("tap Popup_Store.BuyBuffSpeed true");
        Assert.Equal(3600f, (float)GM.buffTime_speed, 1);
    }

    [Theory]
    [InlineData(0, 10, "99", 0)]
    [InlineData(1, 30, "495", 0)]
    [InlineData(2, 100, "1980", 0)]
    [InlineData(2, 99, "0", 99)]
    public void GemToCoin_PaysThreeFifteenOrSixtyTimesTheUpgradeCosts(int n, int gems, string coins, int left)
    {
        // Three upgrade lines at 11 coins each cost 33, so the options pay 3 × 33 = 99, 15 × 33 =
        // 495 and 60 × 33 = 1980, shown as 1.98K; 99 gems for option 2 buy nothing.
        Shop(gems);
        string tab0 = Host.Show();
        // The conversion labels are hidden on tab 0 and shown on tab 1.
        Assert.DoesNotContain("GemToCoinLabel", tab0);
        Assert.DoesNotContain("CanLabel", tab0);
        Do("tap Popup_Store.OpenTap 1");
        string prices = Host.Show();
        Assert.Contains("Taps1/GemToCoinLabel" + n + ": " + new[] { "99", "495", "1.98K" }[n], prices);
        Assert.Contains("Taps1/CanLabel: 0", prices);
        Do("tap Popup_Store.GemtoCoin " + n);
        Wait(0.1f);
        Assert.Equal((coins, left), (GM.Coin.ToString(), (int)GM.Gem));
    }

    [Theory]
    [InlineData(0, 10, 1, 0)]
    [InlineData(1, 30, 5, 0)]
    [InlineData(2, 200, 50, 0)]
    [InlineData(2, 199, 0, 199)]
    public void GemToCan(int n, int gems, int cans, int left)
    {
        Shop(gems);
        // 10, 30 and 200 gems buy 1, 5 and 50 cans; 199 gems are short of option 2 and are kept.
        Do("tap Popup_Store.GemtoCan " + n);
        Assert.Equal((cans, left), ((int)GM.Can, (int)GM.Gem));
    }

    [Fact]
    public void InAppPurchase_UnpaidGrantsNothing_PaidGrantsWhatTheIdNames()
    {
        Shop(0);
        // Without payment, billing grants neither gems nor VIP.
        Do("tap Popup_Store.Buy_IAP gem_100", "tap Popup_Store.Buy_IAP vip");
        Assert.Equal(0, (int)GM.Gem);
        Assert.False(GM.isVIP);
        try
        {
            // IsPaid is replaced so that every id counts as paid, and reset in finally so that
            // later tests see unpaid purchases again.
            Billing.IsPaid = id => true;
            Do("tap Popup_Store.Buy_IAP gem_100", "tap Popup_Store.Buy_IAP vip", "tap Popup_Store.Buy_IAP skipads");
            // Each id grants what it names: 100 gems, VIP and ad skipping.
            Assert.Equal(100, (int)GM.Gem);
            Assert.True(GM.isVIP && GM.skipAds);
        }
        finally { Billing.IsPaid = id => false; }
    }

    [Fact]
    public void Costumes_FiftyGemsDrawAHelmetToWearForItsBonus()
    {
        Launch();
        SkipTutorial();
        GM.AddGem(50);
        Do("open Popup_Costume");
        // A 50-gem draw spends every gem and adds one helmet, whose stars show grade + 1 and whose
        // title uses key index n − 1.
        Assert.StartsWith("tapped", Do("tap Popup_Costume.GotchaHelmet"));
        Assert.Equal(0, (int)GM.Gem);
        int n = GM.MyHelmets.Single();
        Popup_Costume pop = Find<Popup_Costume>();
        Assert.Equal(GM.Grade_helmet[n] + 1, pop.p_Stars.Count(s => s.activeSelf));
        Assert.Equal(LocalizeManager.Instance.translate("cat_head_" + (n - 1)), pop.p_title.text);
        // The second page appears after a second.
        Wait(1.1f);
        Assert.True(pop.pop2.activeSelf);

        BigInteger before = GM.Damage;
        // Wearing the helmet multiplies base damage 8 by one plus its grade's percent, 1 % to 10
        // %; taking it off sets Helmet to 0 and restores the damage from before.
        Assert.StartsWith("tapped", Do("tap CostumeCell.Eq"));
        Assert.Equal(n, (int)GM.Helmet);
        float[] percent = { 0.01f, 0.03f, 0.05f, 0.07f, 0.1f };
        Assert.Equal(BigInteger.Multiply(new BigInteger(8), 1 + percent[GM.Grade_helmet[n]]).ToString(), GM.Damage.ToString());
        Assert.Same(MC.Eq_Helmet[n], MC.Eq_Head.sprite);
        Do("tap CostumeCell.UnEq");
        Assert.Equal(0, (int)GM.Helmet);
        Assert.Equal(before.ToString(), GM.Damage.ToString());
        // With two helmets owned, equipping cell 0 and then, a second later, cell 1 leaves the
        // second helmet worn; result 2 is that later tap's.
        int second = n == 1 ? 2 : 1;
        GM.MyHelmets.Add(second);
        pop.ShowEq();
        Assert.StartsWith("tapped", Do("tap CostumeCell0/CostumeCell.Eq", "wait 1", "tap CostumeCell1/CostumeCell.Eq").Split('\n')[2]);
        Assert.Equal(second, (int)GM.Helmet);
        NoErrors();
    }

    [Fact]
    public void Costumes_TooFewGemsOpenTheStore_AndAllOwnedHidesTheDraw()
    {
        Launch();
        SkipTutorial();
        GM.AddGem(49);
        // 49 gems are one short, so the draw opens the store's gem tab.
        Do("open Popup_Costume", "tap Popup_Costume.GotchaTail");
        Assert.Equal(49, (int)GM.Gem);
        Assert.True(Find<Popup_Store>().Taps[2].activeSelf);
        // Owning helmets 1 to 15 hides and refuses the helmet draw, while the tail draw still
        // takes 50 gems.
        for (int i = 1; i < 16; i++) GM.MyHelmets.Add(i);
        GM.AddGem(1);
        Do("open Popup_Costume");
        // Any finds the popup even when it is hidden.
        Any<Popup_Costume>().ShowEq();
        Assert.False(Any<Popup_Costume>().btn_helmet.activeSelf);
        Assert.StartsWith("refused", Do("tap Popup_Costume.GotchaHelmet"));
        Assert.Equal(50, (int)GM.Gem);
        Assert.StartsWith("tapped", Do("tap Popup_Costume.GotchaTail"));
        Assert.Equal(0, (int)GM.Gem);
    }

    [Fact]
    public void Mastery_PointsUpgradeWithinLimitsAndResetForGems()
    {
        Launch();
        SkipTutorial();
        // Character level 2 gives two points, and Select1 0 is refused from the start.
        GM.CharacterLv = 2;
        Do("open Popup_Mastery");
        Assert.StartsWith("refused", Do("tap Popup_Mastery.Select1 0"));
        Do("tap Popup_Mastery.Select0 1", "tap Popup_Mastery.Upgrade");
        Assert.Equal(1, (int)GM.Mastery_Point(0)[1]);
        Assert.Equal(0.2f * 0.2f, (float)GM.Status_Cri, 3);
        Assert.StartsWith("refused", Do("tap Popup_Mastery.Select0 2", "tap Popup_Mastery.Upgrade").Split('\n')[1]);
        Assert.Equal(0, (int)GM.Mastery_Point(0)[2]);
        // Of two more upgrades only one goes through, as the points run out at 0.
        Do("tap Popup_Mastery.Select0 1", "tap Popup_Mastery.Upgrade", "tap Popup_Mastery.Upgrade");
        Assert.Equal(2, (int)GM.Mastery_Point(0)[1]);
        Assert.Equal("Point : 0", Find<Popup_Mastery>().remainPointLabel.text);
        Assert.StartsWith("refused", Do("tap Popup_Mastery.Select0 1", "tap Popup_Mastery.Upgrade").Split('\n')[1]);

        // The reset costs 10 gems: with 9 the points stay, and with 10 they are cleared, every gem
        // is spent and both points come back.
        GM.AddGem(9);
        Do("tap Popup_Mastery.ResetMastery");
        Assert.Equal(2, (int)GM.Mastery_Point(0)[1]);
        GM.AddGem(1);
        Do("tap Popup_Mastery.ResetMastery");
        Assert.Equal((0, 0), ((int)GM.Mastery_Point(0)[1], (int)GM.Gem));
        Assert.Equal(2, GM.RemainMasteryPoint());
        string shown = Host.Show();   // the lock of Select0 2 and the reset button are hidden with their texts
        Assert.DoesNotContain("locklv", shown);
        Assert.DoesNotContain("resetLabel", shown);
    }

    [Fact]
    public void Pets_BuyForGemsThenEquipToFollowAndApply()
    {
        Launch();
        SkipTutorial();
        // 1650 gems buy pets 0 and 6 exactly, so pet 2 is then refused.
        GM.AddGem(1650);
        Do("open Popup_Pet", "tap PetCell0/PetCell.Buy");
        Assert.StartsWith("tapped", Do("tap PetCell6/PetCell.Buy"));
        Assert.True(GM.BuyPets[0] && GM.BuyPets[6]);
        Assert.Equal(0, (int)GM.Gem);
        Do("tap PetCell2/PetCell.Buy");
        Assert.False(GM.BuyPets[2]);
        // Equipping pet 9, which is not bought, is refused and opens the gem tab.
        Assert.StartsWith("refused", Do("open Popup_Pet", "tap PetCell9/PetCell.Equip true").Split('\n')[1]);
        Assert.False(GM.Pets[9]);
        Assert.True(Find<Popup_Store>().Taps[2].activeSelf);
        // Pet 6 follows within 3 units and speeds the weapon animation to 1.05; taking it off sets
        // the speed back to 1.
        Do("tap PetCell6/PetCell.Equip true", "wait 2");
        Assert.True(MC.PetObj[6].activeSelf);
        Assert.True(Vector2.Distance(MC.PetObj[6].transform.position, MC.Anim.transform.position) < 3);
        Assert.Equal(1.05f, MC.Anim_Weapon.speed, 3);
        Do("tap PetCell6/PetCell.Equip false");
        Assert.False(MC.PetObj[6].activeSelf);
        Assert.Equal(1f, MC.Anim_Weapon.speed, 3);

        // pet 3 stuns; none, or the evasion pet 2, does not
        Until(() => Find<Monster>() != null);
        Monster mon = Find<Monster>();
        foreach (int pet in new[] { -1, 2, 3 })
        {
            // Only the slot equal to pet is worn, so -1 wears none.
            for (int i = 0; i < 10; i++) GM.Pets[i] = i == pet;
            bool stunned = false;
            // Stopping at the first stun bounds each case to 200 zero-damage hits.
            for (int i = 0; i < 200 && !stunned; i++)
            {
                mon.Hit(new BigInteger(0), DmgType.Normal, EffectType.None, EffectType.None);
                stunned = mon.StunObj.activeSelf;
            }
            Assert.Equal(pet == 3, stunned);
        }
        NoErrors();
    }
}
