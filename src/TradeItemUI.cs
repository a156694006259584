/*
 * Shop entry for one item. Init sets the icon, picks a background color by star rating, and wires
 * a click that shows the item's details on the player. Update then refreshes the owned and locked
 * badges every frame.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
//用于商店的UI
public class TradeItemUI : MonoBehaviour
{
    public Image Avatar;
    public Button Button;
    public Image Base;
    public Player Player;
    public string AgentName;
    public ItemConfig Config;
    public GameObject isOwen;
    public GameObject isLock;
    public Color s4;
    public Color s5;
    public Color s6;
    public void Init(ItemConfig c, Player p)
    {
        Player = p;
        Config = c;
        Avatar.sprite = Config.Icon;
        Button.onClick.AddListener(() =>
        {
            p.FreshDesItem(c);
        });
        AgentName = Config.name;
        // Star 4 maps to s4 and 5 to s5; any other value, including below 4, gets s6.
        Base.color = c.Star == 4 ? s4 : c.Star == 5 ? s5 : s6;
    }
    void Update()
    {
        // Ownership is matched by the config asset's name.
        isOwen.SetActive(Player.OwnItems.Contains(AgentName));
        isLock.SetActive(!Config.CanBuy);
    }
}
