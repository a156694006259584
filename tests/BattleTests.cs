/*
 * Drives a battle through GameTest's command strings and checks the player's shots, ammo, skills,
 * dodges, roster, shop, cheat box, death, loot, popups and sounds. Battle removes the level
 * master, so the only enemies are those Spawn places, standing still with 1000 hp, and hp checks
 * read as 1000 less the expected damage. Game time passes only in wait commands, so each assertion
 * follows the wait that lets the game react.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class BattleTests : GameTest
{
    [Fact]
    public void The_player_moves_aims_at_the_nearest_enemy_and_shoots_with_ammo()
    {
        var p = Battle();
        // Half a second at full Horizontal axis is expected to leave the player at x 3; the speed
        // test below gets 1.5 from the same input at GameSpeed 0.5.
        Do("axis Horizontal 1", "wait 0.5", "axis Horizontal 0");
        Assert.Equal(3f, p.transform.position.x, 1);
        // The enemy at (-8, 5) is a decoy: the hand must turn toward the one at (6, 2), which the
        // test treats as the nearest.
        Spawn("11", -8, 5);
        var e = Spawn("11", 6, 2);
        var aim = (e.transform.position - p.transform.position).normalized;
        Assert.Equal(aim.x, p.Hand.right.x, 2);
        Assert.Equal(aim.y, p.Hand.right.y, 2);
        var mp = p.CurrentState.mp;
        Tap("Fire1");
        Do("wait 0.5");
        Assert.Equal(mp - 1, p.CurrentState.mp);
        Assert.Equal(1000 - (12 - 2), e.Hp);
        p.CurrentState.mp = 0;
        Tap("Fire1");
        Do("wait 0.5");
        Assert.Equal("Miss", TextOf("Miss(Clone)"));
        Assert.Equal(990, e.Hp);
    }

    [Fact]
    public void The_game_speed_slider_scales_time()
    {
        var p = Battle();
        Do("set GameSpeed 0.5", "axis Horizontal 1", "wait 0.5", "axis Horizontal 0");
        Assert.Equal(1.5f, p.transform.position.x, 1);
    }

    [Fact]
    public void Beam_on_position_shots_and_every_agents_skill()
    {
        var p = Battle();
        var e = Spawn("11", 3, 5);
        // Magic defence is zeroed so the 6 that half a second of beam takes does not depend on it.
        e.MagicDefense = 0;
        Switch(p, "YFLT");
        Do("button Fire1 1", "wait 0.5");
        Assert.True(p.HoldToggleObject != null);
        Assert.Equal(1000 - 6, e.Hp);
        Assert.True(p.CurrentState.mp < 100);
        Do("button Fire1 0", "wait 0.1");
        Assert.True(p.HoldToggleObject == null);
        // The beam ends with its ammo and stays off without it.
        p.CurrentState.mp = 2;
        Do("button Fire1 1", "wait 1");
        p.HoldToggle(true);
        Assert.True(p.HoldToggleObject == null);
        Assert.Equal(0, p.CurrentState.mp);
        // Switching away from a held beam stops its drain.
        p.CurrentState.mp = 100;
        Do("wait 0.1");
        Assert.True(p.HoldToggleObject != null);

        Switch(p, "YH");
        Do("button Fire1 0", "wait 0.7");
        Assert.Equal(50, p.CurrentState.mp);
        var hp = e.Hp;
        Tap("Fire1");
        Do("wait 0.1");
        Assert.Equal(hp - 20, e.Hp);
        // YH's bullet trigger is expected at the enemy's own position, so its shot lands on the
        // target rather than travelling to it.
        Assert.Equal(e.transform.position, GameObject.Find("Bullet(Clone)").GetComponentInChildren<AttackTrigger>().transform.position);

        // With GMMode on, every agent in PlayerDB is switched in and uses its skill; each Fire2
        // tap must start a cooldown, and 0.3 s later JWR alone is checked for WuDi and a disabled
        // body.
        p.GMMode = true;
        foreach (var c in p.PlayerDB)
        {
            Switch(p, c.AgentName);
            Tap("Fire2");
            Assert.False(p.CanSkill);
            Assert.True(p.SkillCDImage.fillAmount < 1);
            Do("wait 0.3");
            if (c.AgentName == "JWR")
            {
                Assert.True(p.WuDi && !p.body.enabled);
            }
        }
    }

    [Fact]
    public void The_charge_shot_picks_its_bullet_and_damage_by_hold_time()
    {
        var p = Battle();
        Switch(p, "HM");
        // Each tuple is hold time, bullet prefab and expected damage: 0.2 s gives Bullet at 20 ×
        // (1 + 0.2 / 1.5) ≈ 22.67, 1 s gives Bullet_h1 at about 33.33, and 2 s gives Bullet_h2 at
        // a flat 40.
        foreach (var (hold, bullet, dmg) in new[] { (0.2f, "Bullet", 20 * (1 + 0.2f / 1.5f)), (1f, "Bullet_h1", 20 * (1 + 1 / 1.5f)), (2f, "Bullet_h2", 40f) })
        {
            Do("button Fire1 1", $"wait {hold}", "button Fire1 0", "wait 0.07");
            Assert.Equal(dmg, GameObject.Find(bullet + "(Clone)").GetComponentInChildren<AttackTrigger>().dmg, 2);
            Do("wait 0.5");
        }
    }

    [Fact]
    public void Dodge_dashes_inside_the_arena_and_waits_for_its_cooldown()
    {
        var p = Battle();
        string[] dodge = { "axis Horizontal 1", "button Dodge 1", "wait 0.03", "axis Horizontal 0", "button Dodge 0", "wait 0.4" };
        Do(dodge);
        // The first dodge is expected to end at x 3.2; a second one inside the cooldown only adds
        // 0.2, so no dash is made.
        Assert.Equal(0.2f + 3, p.transform.position.x, 3);
        Assert.False(p.CanDodge);
        Assert.True(p.DodgeIcon.fillAmount < 1);
        Do(dodge);
        Assert.Equal(3.4f, p.transform.position.x, 3);
        // After 2 s the cooldown is over; from x 12 a dash stops at 13, and holding down for 3 s
        // stops at y -2.5, the arena's edges as this test reads them.
        Do("wait 2");
        p.transform.position = new Vector3(12, 5);
        Do(dodge);
        Assert.Equal(13f, p.transform.position.x);
        Do("axis Vertical -1", "wait 3");
        Assert.Equal(-2.5f, p.transform.position.y);
    }

    [Fact]
    public void Roster_cards_switch_to_owned_living_agents_only()
    {
        var p = Battle();
        var cards = Object.FindObjectsOfType<AgentUI>();
        Do("click AgentUi(Clone) 1");
        Assert.Equal("Jessica", p.CurrentName);
        Assert.True(cards[0].isLock.activeSelf);
        p.BuyAgent("Angle");
        p.BuyAgent("BX");
        // BX is owned but dead at 0 hp, so clicking its card must keep Jessica; Angle, owned and
        // alive, then takes over with its saved state as the current one.
        p.StatusSave["BX"].hp = 0;
        Do("click AgentUi(Clone) 2");
        Assert.Equal("Jessica", p.CurrentName);
        Do("click AgentUi(Clone) 1");
        Assert.Equal("Angle", p.Config.AgentName);
        Assert.Same(p.StatusSave["Angle"], p.CurrentState);
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.clip == Resources.Load<AudioClip>("Effect/Angle/CN_023") || a.clip == Resources.Load<AudioClip>("Effect/Angle/CN_024"));
        // 40 mp is expected to fill the card's bar to 0.5, half of the 80 that an ammo purchase
        // fills Angle to in the shop test.
        p.CurrentState.mp = 40;
        Do("wait 0.03");
        Assert.False(cards[0].isLock.activeSelf);
        Assert.Equal(0.5f, cards[0].Mp.fillAmount);
    }

    [Fact]
    public void The_shop_sells_agents_ammo_and_items_to_who_can_pay()
    {
        var p = Battle();
        Do("click ShopUI(Clone) 1");
        Assert.Equal("|合约详情| 安吉尔", TextOf("Name"));
        Assert.False(p.Buy.interactable);
        p.score = 5000;
        Do("click ShopUI(Clone) 1");
        Assert.True(p.Buy.interactable);
        Assert.False(p.AmmoBuy.interactable);
        Do("click Buy");
        Assert.Contains("Angle", p.OwnAgent);
        Assert.Equal(2000, p.score);
        Assert.False(p.Buy.interactable);
        p.StatusSave["Angle"].mp = 0;
        // From 0 mp the purchase fills Angle to 80 and charges 60 × 0.3 = 18, leaving 1982.
        Do("click AmmoBuy");
        Assert.Equal(80, p.StatusSave["Angle"].mp);
        Assert.Equal(2000 - 60 * 0.3f, p.score, 2);
        Do("click ShopUI(Clone) 4");
        Assert.Equal("|合约详情| 影行", TextOf("Name"));
        Assert.False(p.Buy.interactable);
        // The first item is Amplifier; once bought its button goes off, the fourth item, Relic,
        // cannot be bought either, and the first item card found shows the owned marker.
        Do("click ItemTradeUi(Clone) 1", "click ItemBuy");
        Assert.Equal(new[] { "Amplifier" }, p.OwnItems);
        Assert.False(p.ItemBuy.interactable);
        Do("click ItemTradeUi(Clone) 4");
        Assert.Equal("|收藏品详情| Relic", TextOf("ItemName"));
        Assert.False(p.ItemBuy.interactable);
        Assert.True(Object.FindObjectsOfType<TradeItemUI>()[0].isOwen.activeSelf);
    }

    [Fact]
    public void The_cheat_box_adds_money_and_marks_the_run()
    {
        var p = Battle();
        Assert.Null(Find<InputField>("Cheat"));
        // The box opens on V and closes after one entry: a wrong code changes nothing, while
        // showmethemoney sets 99999, flags the run and pops cash!.
        Do("key V", "set Cheat money");
        Assert.Equal(0, p.score);
        Assert.Null(Find<InputField>("Cheat"));
        Do("key V", "set Cheat showmethemoney");
        Assert.Equal(99999, p.score);
        Assert.True(p.isCheat);
        Assert.Equal("cash!", TextOf("Miss(Clone)"));
        p.Hurt(100);
        Assert.True(p.Cheating.activeSelf);
    }

    [Fact]
    public void A_dying_agent_hands_over_then_the_run_ends()
    {
        Do("set Diffculty 3");
        var p = Battle();
        p.BuyAgent("SG");
        p.Score(10);
        // Hurt(10) spends all of Jessica's 10 hp, the figure the enemy tests count down from, so
        // SG takes over; Hurt(14) then spends SG's 14, the cap the loot test heals it to, and ends
        // the run.
        p.Hurt(10);
        Assert.Equal("SG", p.CurrentName);
        Assert.False(p.GameOverPanel.activeSelf);
        p.Hurt(14);
        Assert.True(p.GameOverPanel.activeSelf);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(("10", "1", "老练博士"), (TextOf("EndScore"), TextOf("KillCount"), TextOf("DiffcutyText")));
        Assert.Equal(2, p.EndLost.childCount);
        Assert.False(p.Cheating.activeSelf);
        Assert.Contains("https://weibo.com/1000000000", Logged("click WeiBo"));
        Do("click Exit");
        Assert.True(Host.Quit);
        Do("click Restart", "wait 0.1");
        Assert.NotSame(p, Player.Instance);
        Assert.Equal((1f, 0f), (Time.timeScale, Player.Instance.score));
    }

    [Fact]
    public void Loot_refills_ammo_and_heals_every_owned_agent_rounding_up_to_the_cap()
    {
        var p = Battle();
        p.BuyAgent("SG");
        var (jessica, sg) = (p.StatusSave["Jessica"], p.StatusSave["SG"]);
        (jessica.mp, sg.mp, jessica.hp) = (59, 0, 1);
        // From Jessica at 59 mp and 1 hp and SG at 0 mp, each pickup is dropped on the player and
        // given 0.2 s: Ammo tops Jessica up to 60 and gives SG 8, and Heal lifts Jessica to 4 and
        // SG to 14.
        foreach (var name in new[] { "Ammo", "Heal" })
        {
            Object.Instantiate(Resources.Load<GameObject>("Loot/" + name)).transform.position = p.transform.position;
            Do("wait 0.2");
        }
        Assert.Equal((60, 8), (jessica.mp, sg.mp));
        Assert.Equal((4, 14), (jessica.hp, sg.hp));
        Assert.Empty(Object.FindObjectsOfType<Loot>());
        Assert.NotNull(GameObject.Find("AddAmmo(Clone)"));
    }

    [Fact]
    public void Popups_show_damage_when_enabled_miss_and_hit()
    {
        var p = Battle();
        var e = Spawn("11", 6, 5);
        // Popups stay off until the PiaoZi pref is 1, and the pref is read on each hit, as no
        // scene reload comes between.
        e.Hit(20);
        Assert.Null(GameObject.Find("DMG(Clone)"));
        PlayerPrefs.SetInt("PiaoZi", 1);
        e.Hit(20);
        e.Hit(20, true);
        var numbers = Object.FindObjectsOfType<Text>().Where(t => t.name == "DMG(Clone)").ToArray();
        Assert.Equal(("18", "19"), (numbers[0].text, numbers[1].text));
        Assert.Equal((Color.red, Color.blue), (numbers[0].color, numbers[1].color));
        var y = numbers[0].transform.localPosition.y;
        Do("wait 0.5");
        Assert.True(numbers[0].transform.localPosition.y > y);
        Assert.True(numbers[0].GetComponent<CanvasGroup>().alpha < 1);
        Do("wait 0.6");
        Assert.True(numbers[0] == null);
        p.Hurt(1);
        Assert.Equal("Hit", TextOf("Hit(Clone)"));
    }

    [Fact]
    public void Sounds_play_at_random_in_sequence_and_in_a_loop()
    {
        var p = Battle();
        p.BuyAgent("SG");
        // Losing Jessica to SG plays a hit sound, picked from its clips at a pitch in 0.9 to 1.1,
        // and the death sound, which moves from its first clip to its second within 0.3 s.
        p.Hurt(10);
        Do("wait 0.1");
        var hit = Find<SFX>("SFX_Hit(Clone)").GetComponent<AudioSource>();
        Assert.Contains(hit.clip, Find<SFX>("SFX_Hit(Clone)").clips);
        Assert.InRange(hit.pitch, 0.9f, 1.1f);
        var die = Find<SFX>("AgentDie(Clone)");
        Assert.Same(die.clips[0], die.GetComponent<AudioSource>().clip);
        Do("wait 0.3");
        Assert.Same(die.clips[1], die.GetComponent<AudioSource>().clip);
        Utils.AddEffect("GameEnd", Vector3.zero);
        Do("wait 2.2");
        Assert.Equal(4, Find<AudioSource>("GameEnd(Clone)").plays);
        Utils.Audio("Effect/Jessica/CN_025");
        // A missing clip must add no source, so only one plays CN_025, and that one is gone after
        // 1.1 s.
        Utils.Audio("Effect/Jessica/None");
        Assert.Single(Object.FindObjectsOfType<AudioSource>(), a => a.clip?.name == "CN_025");
        Do("wait 1.1");
        Assert.DoesNotContain(Object.FindObjectsOfType<AudioSource>(), a => a.clip?.name == "CN_025");
    }
}
