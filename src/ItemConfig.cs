/*
 * Holds one item's data as an asset: icon, texts, cost, star, buyability, modifier.
 */
using UnityEngine;

//收藏品数据
public class ItemConfig : ScriptableObject
{
    public Sprite Icon;
    public string Description;
    public string FlavorText;
    public string Unlock;
    public float BuyCost;
    public int Star;
    public bool CanBuy;
    public AttrMod AttrMod;
}
