/*
 * Drives boss fights, deaths and skills through the Play helpers. BossFight sets up a hero who can
 * survive the boss and makes the next kill on floor 3 bring the boss; then it replaces the boss's
 * chosen skill. Hp reads the boss's private HP through reflection, so the tests can check the
 * boss's max HP, damage and healing. The death tests cover a normal floor, a revive with a can,
 * the store and giving up when no can is left, and the Insurance mastery revive. The last test
 * covers skill refusals, the skill counter and the cooldown.
 */
using System.Linq;
using System.Reflection;
using ScottGarland;
using UnityEngine;
using Xunit;
using static Play;

public class FightTests
{
    /// <summary>Floor 3's last kill on a hero who can take the boss's blows; the boss then uses the given skill.</summary>
    static Boss BossFight(BossSkill skill, out string label)
    {
        Launch();
        SkipTutorial();
        GM.Lv_Armor = 60;
        // statusInit runs after Lv_Armor is raised so the stats are worked out again, and FullHP
        // then fills the higher HP.
        GM.statusInit();
        GM.FullHP();
        GM.Floor = 3;
        GM.SetMonStatus();
        // With one enemy left, the next kill ends floor 3 and brings the boss.
        MC.remainEnemyN = 1;
        Until(() => GM.Battle == BattleStatus.Boss);
        // The label is read before BossSkill is replaced, so it holds the randomly chosen skill
        // that matches the UI text.
        label = Find<UIManager>().bossType.text + " " + GM.BossSkill;
        GM.BossSkill = skill;
        Until(() => Find<Boss>() != null, 10);
        return Find<Boss>();
    }

    static BigInteger Hp(Boss boss) => (BigInteger)typeof(Boss).GetField("HP", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(boss);

    [Fact]
    public void Boss_AfterFloorThreeHasTenTimesTheHpAndWhenBeatenOpensFloorFour()
    {
        Boss boss = BossFight(BossSkill.Heal, out string label);
        string[] parts = label.Split(' ');
        // A label such as "BOSS (Heal) Heal" splits into "BOSS", "(Heal)" and "Heal", so the UI
        // must name the same skill in brackets.
        Assert.Equal("BOSS (" + parts[2] + ")", parts[0] + " " + parts[1]);
        Assert.Equal((GM.MonHp * 10).ToString(), Hp(boss).ToString());
        Strong();
        Until(() => GM.Floor == 4 && !MC.isLifting, 60);
        Assert.Equal(1, (int)GM.KillBossNum);
        // After the first boss, MapType must be 2 and the first gift must be shown.
        Assert.Equal(2, (int)GM.MapType);
        Assert.True(Find<UIManager>().gift1.activeSelf);
        Assert.Equal(BattleStatus.Normal, GM.Battle);
        NoErrors();
    }

    [Theory]
    [InlineData(BossSkill.Clone)]
    [InlineData(BossSkill.Summon)]
    [InlineData(BossSkill.Heal)]
    [InlineData(BossSkill.Stun)]
    public void Boss_UsesItsSkillNearTheHero(BossSkill skill)
    {
        Boss boss = BossFight(skill, out _);
        Generator gr = Find<Generator>();
        Until(() => MC.isNearEnemy, 10);
        BigInteger full = Hp(boss);
        // The boss is hit for its full HP in one blow, and the HP left afterwards is the baseline
        // that each skill's check is measured against.
        boss.Hit(full, DmgType.Skill, EffectType.None, EffectType.None);
        BigInteger hurt = Hp(boss);
        // Clone must give two bosses, Summon must give 11 enemies, Heal must raise the HP, and
        // Stun must stun the hero, each within the Until.
        Until(() => skill == BossSkill.Clone ? gr.Enemys.Count(e => e.GetComponent<Boss>()) == 2
            : skill == BossSkill.Summon ? gr.Enemys.Count == 11
            : skill == BossSkill.Heal ? Hp(boss) > hurt
            : MC.isStun, 15);
        // The heal may restore at most half of the boss's full HP, plus one unit of slack.
        if (skill == BossSkill.Heal) Assert.True(Hp(boss) - hurt <= BigInteger.Multiply(full, 0.5f) + 1);
        // The stun must be over once 2.1 seconds have passed.
        if (skill == BossSkill.Stun) { Wait(2.1f); Assert.False(MC.isStun); }
    }

    [Fact]
    public void Death_OnANormalFloorRestartsItWithFullHp()
    {
        Launch();
        SkipTutorial();
        Until(() => !MC.isLifting);
        // On a normal floor no menu button opens the death panel, and none is shown.
        Assert.StartsWith("no menu button", Do("open PanelDead"));
        Assert.False(MC.DeadPanel.activeSelf);
        // Setting 12 enemies left before dying shows that the restart resets the count to 30.
        MC.remainEnemyN = 12;
        // Damage of twice Armor is enough to kill a hero at full HP.
        GM.AddHp(-GM.Armor * 2);
        Assert.True(MC.isDead);
        Until(() => !MC.isDead && !MC.isLifting, 15);
        Assert.Equal(30, MC.remainEnemyN);
        Assert.Equal(GM.Armor.ToString(), GM.CurrentHP.ToString());
        Assert.False(MC.DeadPanel.activeSelf);
    }

    [Fact]
    public void Death_InABossFight_ACanRevivesTheHeroOnceThenTheFloorRestartsWithTheBossButton()
    {
        BossFight(BossSkill.Heal, out _);
        GM.AddCan(1);
        GM.AddHp(-GM.Armor * 2);
        Assert.True(MC.DeadPanel.activeSelf);
        // A revive costs one can, so the count drops from 1 to 0.
        Assert.Contains("tapped", Do("tap PanelDead.Reborn"));
        Assert.Equal(0, (int)GM.Can);
        Until(() => !MC.isDead, 3);

        GM.AddHp(-GM.Armor * 2);
        // A second death in the same fight shows no panel and restarts the floor before the boss.
        // The boss button then brings the boss back.
        Assert.False(MC.DeadPanel.activeSelf);
        Until(() => !MC.isDead && !MC.isLifting, 15);
        Assert.Equal(BattleStatus.BeforeBoss, GM.Battle);
        Assert.True(Find<UIManager>().BossButton.activeSelf);
        Do("tap UIManager.GenBoss");
        Assert.Equal(BattleStatus.Boss, GM.Battle);
        NoErrors();
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void Death_InABossFight_WithoutCansTheStoreOpensOnCans_ThenGivingUpOrTheTimeoutRestarts(bool giveUp)
    {
        BossFight(BossSkill.Heal, out _);
        GM.AddHp(-GM.Armor * 2);
        Do("tap PanelDead.Reborn");
        Assert.True(MC.isDead);
        // With no cans, tab 1 of the store is expected to be shown.
        Assert.True(Any<Popup_Store>().Taps[1].activeInHierarchy);
        // Either the hero taps KeepDie, or the test waits 10.5 seconds without tapping.
        if (giveUp) Do("tap PanelDead.KeepDie"); else Wait(10.5f);
        Until(() => !MC.isDead && !MC.isLifting, 15);
        Assert.True(GM.isFail);
        Assert.True(Find<UIManager>().BossButton.activeSelf);
    }

    [Fact]
    public void Death_InABossFight_DefenseMasteryRevivesOnce()
    {
        BossFight(BossSkill.Heal, out _);
        // Sets the eighth Insurance mastery point to 1. The hero then revives without the panel
        // and stays in the boss fight.
        GM.Mastery_Point((int)MasteryType.Insurance)[7] = 1;
        GM.AddHp(-GM.Armor * 2);
        Assert.False(MC.DeadPanel.activeSelf);
        Until(() => !MC.isDead, 3);
        Assert.Equal(BattleStatus.Boss, GM.Battle);
    }

    [Fact]
    public void Skills_HitNearbyEnemiesCountAndCoolDown()
    {
        Launch();
        SkipTutorial();
        Generator gr = Find<Generator>();
        // The Until waits for an enemy within 8 units, so that skill 1 has something to hit.
        Until(() => !MC.isLifting && gr.Enemys.Any(e => Vector2.Distance(e.transform.position, MC.transform.position) < 8));
        SkillManager sm = Find<SkillManager>();
        // Skill 2 is refused at this point. A tap that names no method gives "wrong command".
        Assert.StartsWith("refused", Do("tap SkillManager.UseSkill 2"));
        Assert.StartsWith("wrong command", Do("tap SkillManager"));
        Do("tap SkillManager.UseSkill 1");
        Assert.Equal(1, (int)GM.SkillUseNum);
        Assert.Contains(Object.FindObjectsOfType<HUD>(), h => h.Type == HudType.SKL);
        Assert.True(sm.RemainCool[1] > 0);
        // A second use while the skill cools down is refused, so the count stays at 1.
        Do("tap SkillManager.UseSkill 1");
        Assert.Equal(1, (int)GM.SkillUseNum);
        sm.ResetSkillCool();
        // After the cooldowns are reset, skills 1 and 0 both go off, which brings the count to 3.
        Do("tap SkillManager.UseSkill 1", "tap SkillManager.UseSkill 0");
        Assert.Equal(3, (int)GM.SkillUseNum);
        Wait(0.1f);
        Assert.Contains(GameObject.Find("CloneGenerator").GetComponent<EZObjectPools.EZObjectPool>().ObjectList, c => c.activeSelf);
        NoErrors();
    }
}
