/*
 * Holds one agent's fixed data as an asset: names and texts, sprites, stats and timings, how it
 * fires, and whether it can be bought. Scenes reads every config to build each agent's effect
 * prefabs and clips.
 */
using UnityEngine;

//角色数据
public class PlayerConfig : ScriptableObject
{
    /// <summary>
    /// Keys the agent's effect paths, Effect/{AgentName}/..., and its saved status.
    /// </summary>
    public string AgentName;
    public string UIName;
    public string AttackDes;
    public string PassiveDes;
    public string SkillName;
    public string SkillDes;
    public string DodgeEffect;
    public Sprite HeadImage, SkillIcon, Leg1, Leg2, Body, Body1, Hand;
    public int hpMax;
    public int mpMax;
    public int BulletCount;
    public int Star;
    public float mpCost;
    public float BuyCost;
    public float MoveSpeed;
    public float HandAnimAmp;
    public float HandAnimTime;
    public float Spread;
    public float BulletInterval;
    public float DodgeRange;
    public float DodgeTime;
    public float DodgeCD;
    public float SkillCD;
    public float AttackInterval;
    public float BulletDmg;
    public float SkillDmgRate;
    public float HoldReleaseTime1;
    public float HoldReleaseTime2;
    public float HoldReleaseRate;
    public FireType FireType;
    public bool isMelee;
    public bool CanBuy;
}

public enum FireType
{
    normal,
    HoldToggle,
    HoldnRealse,
    OnPos
}
