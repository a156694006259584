/*
 * Shows one agent's card: Init sets its head and makes the button switch to that agent, and each
 * frame fills the hp and mp bars from the Player's saved status and locks unowned agents.
 */
using UnityEngine;
using UnityEngine.UI;

//角色切换栏的UI
public class AgentUI : MonoBehaviour
{
    public Image Head;
    public Image Hp;
    public Image Mp;
    public Button Button;
    public GameObject isLock;
    public Player Player;
    public PlayerConfig Config;

    public void Init(PlayerConfig c, Player p)
    {
        Player = p;
        Config = c;
        Head.sprite = c.HeadImage;
        Button.onClick.AddListener(() =>
        {
            p.ChangePlayer(c.AgentName);
        });
    }

    private void Update()
    {
        var s = Player.StatusSave[Config.AgentName];
        Hp.fillAmount = (float)s.hp / Config.hpMax;
        Mp.fillAmount = (float)s.mp / Config.mpMax;
        isLock.SetActive(!Player.OwnAgent.Contains(Config.AgentName));
    }
}
