/*
 * Displays one agent entry for trading: Init sets the avatar and star art from a PlayerConfig and
 * wires the button, then Update toggles the owned and locked markers each frame, so Update needs
 * Init to have run first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
public class TradeUI : MonoBehaviour {
    public Image Avatar;
    public Button Button;
    public Image Star;
    public Image StarBG;
    public Player Player;
    public string AgentName;
    public PlayerConfig Config;
    public GameObject isOwen;
    public GameObject isLock;
    public Sprite Star4;
    public Sprite Star5;
    public Sprite Star6;
    public Sprite S4;
    public Sprite S5;
    public Sprite S6;
    public void Init(PlayerConfig c, Player p) {
        this.Player = p;
        Config = c;
        Avatar.sprite = Config.HeadImage;
        Button.onClick.AddListener(delegate { p.FreshDes(c); });
        AgentName = Config.AgentName;
        // Any star value other than 4 or 5, such as 3 or 7, gets the 6-star sprites.
        Star.sprite = c.Star == 4 ? Star4 : c.Star == 5 ? Star5 : Star6;
        StarBG.sprite = c.Star == 4 ? S4 : c.Star == 5 ? S5 : S6;
    }
    private void Update() {
        isOwen.SetActive(this.Player.OwnAgent.Contains(AgentName));
        isLock.SetActive(!Config.CanBuy);
    }
}
