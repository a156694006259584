/*
 * Checks enemies inside a running battle: hp scaling and chase, blows and bullets, the damage Hit
 * takes after defences and item attributes, what a kill gives, and effects left by agents'
 * attacks.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class EnemyTests : GameTest
{
    [Fact]
    public void Enemies_spawn_at_the_slots_chase_and_wear_the_player_down()
    {
        var p = Battle(spawning: true);
        Do("wait 1");
        var e = Object.FindObjectsOfType<Enemy>().First();
        // A spawned enemy is expected to carry 0.3 of its prefab's hp, 0.3 being the default
        // MathDiffculty the title tests check.
        Assert.Equal(Resources.Load<GameObject>("Enemy/" + e.name.Replace("(Clone)", "")).GetComponent<Enemy>().Hp * 0.3f, e.Hp, 3);
        var distance = Vector3.Distance(e.transform.position, p.transform.position);
        Do("wait 1");
        Assert.True(Vector3.Distance(e.transform.position, p.transform.position) < distance);
        Do("wait 8");
        Assert.True(p.CurrentState.hp < 10);
    }

    [Fact]
    public void Melee_blows_and_ranged_bullets_hurt_the_player()
    {
        var p = Battle();
        var melee = Spawn("12", 0.5f, 5);
        Do("wait 2.3");
        Assert.Equal(10 - 2, p.CurrentState.hp);
        // A hit during the wind-up cancels the blow.
        var animator = melee.GetComponent<Animator>();
        // The trigger is cleared, then polled a frame at a time until the blow starts, so the hit
        // lands one frame into the wind-up.
        animator.lastTrigger = null;
        while (animator.lastTrigger != "Attack")
        {
            Do("wait 0.03");
        }
        Do("wait 0.03");
        melee.Hit(1);
        Do("wait 0.3");
        Assert.Equal(10 - 2, p.CurrentState.hp);
        Object.Destroy(melee.gameObject);
        Spawn("31", 4, 5);
        Do("wait 3.2");
        Assert.Equal(8 - 2, p.CurrentState.hp);
    }

    [Fact]
    public void Hit_applies_defence_rates_and_the_players_attributes()
    {
        var p = Battle();
        var e = Spawn("11", 6, 5);
        (e.Defense, e.MagicDefense) = (30, 50);
        void Hits(float expected, float dmg, bool magic = false, float ignore = 0, float rate = 0)
        {
            var hp = e.Hp;
            e.Hit(dmg, magic, 0, ignore, rate);
            Assert.Equal(expected, hp - e.Hp, 3);
        }
        // Against defence 30, physical 20 and 40 take 5 and 10, and ignoring 20 of it lets 40 take
        // 30; against magic defence 50, magic 20 takes 10, or 15 at rate 0.5, and none at 150.
        Hits(5, 20);
        Hits(10, 40);
        Hits(30, 40, ignore: 20);
        Hits(10, 20, true);
        Hits(15, 20, true, rate: 0.5f);
        e.MagicDefense = 150;
        Hits(0, 20, true);
        p.OwnItems.AddRange(new[] { "Amplifier", "Crystal", "Scope" });
        Do("wait 0.03");
        Assert.Equal((0.2f, 0.3f), (p.AttrSatus[Attr.PhyAtt], p.AttrSatus[Attr.MagAtt]));
        // After a frame the items give 0.2 physical and 0.3 magic attack, so 40 takes 14.4, magic
        // 10 takes 15.6 at magic defence 0, and as ZC with Gauntlet 40 takes 15.
        Hits(10 * 1.2f * 1.2f, 40);
        e.MagicDefense = 0;
        Hits(10 * 1.3f * 1.2f, 10, true);
        Switch(p, "ZC");
        p.OwnItems.Add("Gauntlet");
        Do("wait 0.03");
        Hits(10 * 1.2f * 1.25f, 40);
    }

    [Fact]
    public void A_killed_enemy_scores_once_with_the_money_bonus_drops_loot_and_goes()
    {
        var p = Battle();
        p.OwnItems.Add("Wallet");
        // Wallet lifts the 6000 reward by half; a second hit on the dead enemy adds neither score
        // nor kill.
        var e = Spawn("11", 6, 5, 6000);
        e.Hit(100000);
        Assert.True(e.isDead);
        Assert.Equal((6000 * 1.5f, 1), (p.score, p.Killcount));
        e.Hit(1);
        Assert.Equal((6000 * 1.5f, 1), (p.score, p.Killcount));
        Do("wait 0.6");
        Assert.True(e == null);
        Assert.Single(Object.FindObjectsOfType<Loot>());
    }

    [Fact]
    public void Attacks_carry_poison_ink_knockback_and_stagger()
    {
        var p = Battle();
        var e = Spawn("11", 5, 5);
        (e.Defense, e.MagicDefense) = (0, 0);
        var sprite = e.GetComponentInChildren<SpriteRenderer>();
        Switch(p, "LD");
        Tap("Fire1");
        Do("wait 0.5");
        // LD's shot slows the enemy to 0.2 and tints it green; 3 s later it has lost 36 and speed
        // is back to 1.
        Assert.Equal(0.2f, e.SpeedMod);
        Assert.Equal(Color.green, sprite.color);
        Do("wait 3");
        Assert.Equal(1000 - 6 - 3 * 10, e.Hp);
        Assert.Equal(1f, e.SpeedMod);
        Switch(p, "ZC");
        Tap("Fire1");
        Do("wait 0.5");
        Assert.True(e.transform.position.x > 5.9f);
        Switch(p, "BX");
        Tap("Fire2");
        Do("wait 0.5");
        Assert.Equal(Color.gray, sprite.color);
    }
}
