/*
 * Runs the controllable character of a twin-stick shooter, along with its shop and game-over
 * screens. Start fills StatusSave with one PlayerStatus per configured agent and builds the shop
 * rows. After that, Update reads ETCInput each frame, aims at the nearest enemy, keeps movement
 * inside fixed bounds and dispatches attacks by the agent's FireType, as well as skills and
 * dodges. Firing goes through Attack or Skill into AttEffect, which spawns muzzle, bullet and buff
 * prefabs from Resources under "Effect/<AgentName>/", while coroutines run cooldowns, delayed
 * shots and timed buffs. hp and mp are kept per agent in StatusSave, so ChangePlayer preserves
 * each agent's state, and Die switches to the next living owned agent before ending the game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using System.Linq;
using DG.Tweening.Plugins.Core.PathCore;
using UnityEngine.Events;
using System.Security.Cryptography;


public class Player : MonoBehaviour
{
    /// <summary>
    /// Gates cleared by the AttCO, SkillCO and DodgeCD coroutines; each stays false while its
    /// cooldown runs.
    /// </summary>
    public bool CanAttack = true;
    public bool CanSkill = true;
    public bool CanDodge = true;
    /// <summary>
    /// Per-agent hp and mp keyed by AgentName, filled once in InitPlayerConfig; looking up a name
    /// that was never configured throws.
    /// </summary>
    public Dictionary<string, PlayerStatus> StatusSave = new Dictionary<string, PlayerStatus>();
    [Header("角色数据")]
    public List<PlayerConfig> PlayerDB = new List<PlayerConfig>();
    /// <summary>
    /// Names of agents the player may switch to; ChangePlayer and Die only consider names in this
    /// list.
    /// </summary>
    public List<string> OwnAgent;
    [Header("物品数据")]
    public List<ItemConfig> ItemDB = new List<ItemConfig>();
    public List<string> OwnItems;
    //宏状态
    public PlayerConfig Config;
    /// <summary>
    /// The same object as StatusSave[CurrentName], since PlayerStatus is a class, so a change made
    /// through either reference is seen by both.
    /// </summary>
    public PlayerStatus CurrentState;
    public string CurrentName;
    //鼠标位置
    private Vector3 mousePosition = Vector3.zero;
    /// <summary>
    /// Summed item bonuses per Attr, rebuilt from zero by ProcessAttr every frame.
    /// </summary>
    public Dictionary<Attr, float> AttrSatus = new Dictionary<Attr, float>();
    //黑板
    [Header("黑板")]
    public int Killcount;
    /// <summary>
    /// Set by the cheat phrase; GameEnd shows the Cheating marker when it is true.
    /// </summary>
    public bool isCheat;
    //组件
    [Header("组件")]
    public Transform Hand;
    public SpriteRenderer Leg1, Leg2, body, hand;
    public Transform ShootPoint, ShootPointFlip;
    public EventSystem EventSystem;
    public GameObject SkillReady;
    public GameObject JoyStick;
    public GameObject DodgeBuff;
    /// <summary>
    /// Resting local position of Hand, captured in Start; recoil tweens reset to it before each
    /// shot so overlapping tweens do not drift.
    /// </summary>
    private Vector3 HandInitPos;
    private Animator Animator;
    /// <summary>
    /// Charge effect shown while a HoldnRealse agent holds fire; at most one exists at a time.
    /// </summary>
    private GameObject HoldEffect;
    private Transform CameraT;

    //状态
    [Header("状态")]
    public bool GMMode;
    /// <summary>
    /// Flip is true while the aim point is left of the player on screen; WuDi makes Hurt ignore all
    /// damage.
    /// </summary>
    public bool Flip, WuDi;
    /// <summary>
    /// Seconds that fire has been held by a HoldnRealse agent; it selects the charged bullet and
    /// its damage, and is reset after each volley.
    /// </summary>
    public float HoldRleaseTimer;
    /// <summary>
    /// While true, normal fire and beams use the "1" variants of the muzzle, bullet and beam
    /// prefabs.
    /// </summary>
    public bool SPAttackMod;
    //UI
    [Header("UI")]
    public Text Point;
    public Image Hp, Mp, SkillCDImage, SkillIcon, MobileSkillIcon, DodgeIcon;
    public Text HpT, MpT;
    /// <summary>
    /// Set in Awake so other objects can reach the single player.
    /// </summary>
    public static Player Instance;

    //gameover
    public GameObject GameOverPanel;
    public Text EndScore, KillCount, DiffcutyText, DPS;
    public PiaoZi PiaoZi;
    public Text KillCountMain;
    public Text AmmoCost;
    public float score;
    //ShopSystem
    public Transform AgentList, ItemTradeList;
    public GameObject AgentUi, ItemTradeUi;
    public Transform ShopList;
    public GameObject ShopUI;
    public GameObject Cheating;


    public Transform EndLost;

    public GameObject EndAgentUI;
    public Button Buy, AmmoBuy, ItemBuy;
    public Text Name, WeaponDes, ItemDes, ItemName, FlavorText, ItemUnlock, PassiveDes, SkillName, SKillDes, BuyCost, CurrentMoney, ItemButCost;
    public Image SkillIconDes;
    /// <summary>
    /// Shows an item in the shop detail panel and rewires its buy button; RemoveAllListeners keeps
    /// handlers for previously shown items from also firing. The button is enabled only when score
    /// covers BuyCost, the item is not owned and its CanBuy flag is set. After a purchase the panel
    /// redraws the same item, so the button state reflects the new score and ownership.
    /// </summary>
    public void FreshDesItem(ItemConfig c)
    {
        ItemName.text = "|收藏品详情| " + c.name;
        ItemDes.text = c.Description ?? "";
        FlavorText.text = c.FlavorText ?? "";
        ItemButCost.text = $"{c.BuyCost}";
        ItemUnlock.text = c.Unlock ?? "";
        ItemBuy.onClick.RemoveAllListeners();
        ItemBuy.interactable = score >= c.BuyCost && !OwnItems.Contains(c.name) && c.CanBuy;
        ItemBuy.onClick.AddListener(() =>
        {
            score -= c.BuyCost;
            BuyItem(c.name);
            FreshDesItem(c);
        });
    }
    public InputField Cheat;

    /// <summary>
    /// Same pattern for an agent, with one button that buys the agent and one that refills its
    /// ammo. The ammo price is mpCost times the "MathDiffculty" preference, which defaults to 0, so
    /// with mpCost 5 and difficulty 2 a refill costs 10 and requires the agent to be owned already.
    /// </summary>
    public void FreshDes(PlayerConfig c)
    {
        float diff = PlayerPrefs.GetFloat("MathDiffculty", 0);
        Name.text = "|合约详情| " + c.UIName;
        WeaponDes.text = c.AttackDes ?? "";
        PassiveDes.text = " " + c.PassiveDes;
        SkillIconDes.sprite = c.SkillIcon;
        SkillName.text = c.SkillName ?? "";
        SKillDes.text = c.SkillDes ?? "";
        BuyCost.text = $"{c.BuyCost}";
        AmmoCost.text = $"{c.mpCost * diff}";
        Buy.onClick.RemoveAllListeners();
        Buy.interactable = score >= c.BuyCost && !OwnAgent.Contains(c.AgentName) && c.CanBuy;
        Buy.onClick.AddListener(() =>
        {
            score -= c.BuyCost;
            BuyAgent(c.name);
            FreshDes(c);
        });

        AmmoBuy.onClick.RemoveAllListeners();
        AmmoBuy.interactable = score >= c.mpCost * diff && OwnAgent.Contains(c.AgentName) && c.CanBuy;
        AmmoBuy.onClick.AddListener(() =>
        {
            score -= c.mpCost * diff;
            BuyAmmo(c.name);
            FreshDes(c);
        });
    }
    #region Init
    /// <summary>
    /// Instance is set before any Start runs, so other objects can read it in their own Start.
    /// </summary>
    private void Awake()
    {
        Instance = this;
    }
    /// <summary>
    /// Order matters here: InitPlayerConfig must fill StatusSave before FreshModel reads it, and
    /// ItemDB must hold at least one item for FreshDesItem(ItemDB[0]).
    /// </summary>
    void Start()
    {
        // timeScale persists across scene loads and GameEnd sets it to 0, so a reloaded scene
        // restores normal speed here.
        Time.timeScale = 1;
        InitPlayerConfig();
        InitItemConfig();
        InitAttrSatus();
        Animator = GetComponentInChildren<Animator>();
        CameraT = Camera.main.transform;
        // CurrentName starts from its serialized value and chooses the first agent shown.
        FreshModel(CurrentName);
        FreshDes(Config);
        FreshDesItem(ItemDB[0]);
        HandInitPos = Hand.localPosition;
        JoyStick.SetActive(false);
        JoyStick.SetActive(true);
        DPS.gameObject.SetActive(false);
    }
    #endregion
    #region Fresh





    //切换
    public void FreshModel(string name)
    {
        // Swaps the active agent: looks up its config, points CurrentState at its saved status and
        // replaces every body part sprite and both skill icons. A name with no StatusSave entry
        // throws here.
        var c = Utils.GetPlayerConfig(name);
        Config = c;
        CurrentName = c.AgentName;
        CurrentState = StatusSave[c.AgentName];
        Leg1.sprite = c.Leg1;
        Leg2.sprite = c.Leg2;
        body.sprite = c.Body;
        Debug.Log("bodySprite", c.Body);
        hand.sprite = c.Hand;
        SkillIcon.sprite = c.SkillIcon;
        SkillCDImage.sprite = c.SkillIcon;
    }
    #endregion
    #region Buyable

    /// <summary>
    /// Buying is idempotent; a name that is already owned is ignored.
    /// </summary>
    public void BuyItem(string name)
    {
        if (OwnItems.Contains(name)) return;
        OwnItems.Add(name);
    }

    public void BuyAgent(string name)
    {
        if (OwnAgent.Contains(name)) return;
        OwnAgent.Add(name);
    }
    /// <summary>
    /// AddMP(1) adds ceil(mpMax) and then caps the result, so the agent's mp is refilled to full.
    /// </summary>
    public void BuyAmmo(string name)
    {
        StatusSave[name].AddMP(1);
    }
    #endregion
    #region Init
    /// <summary>
    /// Creates one PlayerStatus per agent config, plus one roster entry and one shop entry for each
    /// agent. Dictionary.Add throws if two configs share an AgentName.
    /// </summary>
    void InitPlayerConfig()
    {
        foreach (var item in PlayerDB)
        {
            var status = new PlayerStatus()
            {
                Name = item.AgentName,
                hp = item.hpMax,
                brought = false
            };
            // Init looks the config up again by Name and sets hp and mp to their maximums,
            // replacing the hp assigned above.
            status.Init();
            StatusSave.Add(item.AgentName, status);

            var agentui = Instantiate(AgentUi, AgentList).GetComponent<AgentUI>();
            agentui.Init(item, this);

            var shopui = Instantiate(ShopUI, ShopList).GetComponent<TradeUI>();
            shopui.Init(item, this);
            Debug.Log(item.AgentName + "初始化");
        }
    }
    void InitItemConfig()
    {
        // Replaces anything assigned in the inspector with every ItemConfig asset in the Resources
        // folder of that name, then builds one trade row per item.
        ItemDB.Clear();
        ItemConfig[] items = Resources.LoadAll<ItemConfig>("ItemConfig");
        foreach (var item in items)
        {
            ItemDB.Add(item);
        }
        foreach (var item in ItemDB)
        {
            var obj = Instantiate(ItemTradeUi, ItemTradeList);
            var itemui = obj.GetComponent<TradeItemUI>();
            itemui.Init(item, this);

            Debug.Log("物品" + item.name + "初始化");
        }
    }
    /// <summary>
    /// Resets every Attr value to 0 so ProcessAttr can add item modifiers onto a clean table.
    /// </summary>
    public void InitAttrSatus()
    {
        AttrSatus.Clear();
        var attrs = (Attr[])Enum.GetValues(typeof(Attr));
        foreach (var item in attrs)
        {
            AttrSatus.Add(item, 0);
        }
    }
    #endregion
    /// <summary>
    /// Scales all time-based coroutines and timers, including every cooldown here.
    /// </summary>
    public void SetTime(float Rate)
    {
        Time.timeScale = Rate;
    }

    #region Change
    /// <summary>
    /// Runs entry effects for the newly selected agent; only "MDX" has one, a start buff that lives
    /// until it is removed.
    /// </summary>
    public void OnChangePlayer()
    {
        switch (CurrentName)
        {
            case "MDX":
                Utils.AddEffect(CurrentName + "/StartBuff", transform, -1);
                break;
        }
    }
    //切换角色
    public void ChangePlayer(string PlayerName)
    {
        // Switching is refused for the current agent, an unowned agent, or one with no hp left.
        if (PlayerName == CurrentName) return;
        if (!OwnAgent.Contains(PlayerName)) return;
        if (StatusSave[PlayerName].hp <= 0) return;
        // Everything tied to the previous agent is torn down here: special fire mode, charge
        // effect, pending volley shots, invulnerability, sprites hidden by a skill, the beam,
        // "Buff" children, and anything attached to either shoot point.
        SPAttackMod = false;
        if (HoldEffect != null) Destroy(HoldEffect);
        FreshModel(PlayerName);
        string[] voices = new string[] { "CN_023", "CN_024" };
        Utils.Audio("Effect/" + PlayerName + "/" + voices[UnityEngine.Random.Range(0, voices.Length)]);
        // Stops the scheduled SingleBullet coroutines recorded by Bullet, so the old agent's
        // remaining shots are not fired with the new config.
        foreach (var item in SkillCoList)
        {
            StopCoroutine(item);
        }
        SkillCoList.Clear();
        WuDi = false;
        body.enabled = true;
        Leg1.enabled = true;
        Leg2.enabled = true;
        hand.enabled = true;
        HoldToggle(false);
        // Destroys any direct child whose name contains "Buff", which removes buff and skill
        // effects spawned on the player.
        foreach (Transform item in transform)
        {
            if (item.name.Contains("Buff")) Destroy(item.gameObject);
        }
        foreach (Transform item in ShootPointFlip)
        {
            Destroy(item.gameObject);
        }
        foreach (Transform item in ShootPoint)
        {
            Destroy(item.gameObject);
        }
        // Runs after FreshModel, so CurrentName already names the new agent.
        OnChangePlayer();
    }
#endregion
    #region Input
    /// <summary>
    /// Holds F1Up true for a tenth of a second after a UI button is released.
    /// </summary>
    public void Fire1ButtonUp() => StartCoroutine(ButtonUpClear());
    IEnumerator ButtonUpClear()
    {
        F1Up = true;
        yield return new WaitForSeconds(.1f);
        F1Up = false;
    }
    float V, H;
    bool F1, F1Up, F2, D;
    Vector3 dir;
    /// <summary>
    /// Reads the movement axes and buttons, then chooses the screen-space aim point that Update
    /// uses for facing, hand rotation and OnPos shots.
    /// </summary>
    void InputHandler()
    {
        V = ETCInput.GetAxis("Vertical");
        H = ETCInput.GetAxis("Horizontal");
        F1 = ETCInput.GetButton("Fire1");
        F1Up = ETCInput.GetButtonUp("Fire1");
        F2 = ETCInput.GetButton("Fire2");
        D = ETCInput.GetButton("Dodge");

        //Mouse
        mousePosition = Vector3.zero;
        var es = GameObject.FindGameObjectsWithTag("Enemy");
        // With no enemies, the aim point is the player's screen position pushed 40 pixels per axis
        // unit along the stick, so the player aims where they move; with the stick at rest it
        // equals the player's own position.
        if (es.Length == 0)
        {
            mousePosition = Camera.main.WorldToScreenPoint(transform.position) + new Vector3(H * 40, V * 40, 0);
            return;
        }
        // Picks the enemy closest in world distance, searching only within 999 units.
        var min = 999f;
        GameObject enemy = null;
        foreach (var item in es)
        {
            var dis = Vector3.Distance(transform.position, item.transform.position);
            if (dis < min)
            {
                min = dis;
                enemy = item;
            }
        }
        // WorldToScreenPoint keeps the camera depth in z, which lets SingleBullet convert this
        // point back into a world position.
        mousePosition = Camera.main.WorldToScreenPoint(enemy.transform.position);
    }
    #endregion
    /// <summary>
    /// Rebuilds AttrSatus each frame from owned items: each item adds AddMod to its attribute and
    /// then, if MutiMod is nonzero, multiplies the running total. Order follows OwnItems, so on one
    /// attribute +0.2 then +0.1 with MutiMod 2 gives (0.2 + 0.1) * 2 = 0.6, while the reverse order
    /// gives 0.1 * 2 + 0.2 = 0.4.
    /// </summary>
    void ProcessAttr()
    {
        InitAttrSatus();
        foreach (var item in OwnItems)
        {
            var config = Utils.GetItemConfig(item);
            var attr = config.AttrMod.Attr;
            var add = config.AttrMod.AddMod;
            var muti = config.AttrMod.MutiMod;
            AttrSatus[attr] += add;
            if (muti != 0)
            {
                AttrSatus[attr] *= muti;
            }
        }
    }
    void Update()
    {
        ProcessAttr();
        // Pressing V shows the cheat field; its handler is replaced on each press, so one
        // submission runs it once. A matching phrase adds 99999 score and sets isCheat.
        if (Input.GetKeyDown(KeyCode.V))
        {
            Cheat.gameObject.SetActive(true);
            Cheat.onEndEdit.RemoveAllListeners();
            Cheat.onEndEdit.AddListener((v) =>
            {
                if (v == "showmethemoney")
                {
                    score += 99999;
                    PiaoZi.Text("cash!");
                    isCheat = true;
                }
                Cheat.gameObject.Toggle();
            });
        }


        KillCountMain.text = $"击杀数量：{Killcount}";
        InputHandler();
        //关键数据
        var mPos = mousePosition;
        var screenPosS = Camera.main.WorldToScreenPoint(transform.position);
        //本体方向判定
        Flip = mPos.x < screenPosS.x;
        body.flipX = Flip;
        Leg1.flipX = Flip;
        Leg2.flipX = Flip;
        //武器方向
        hand.flipY = Flip;
        //武器移动判定
        dir = new Vector2(H, V);

        // Maps speed and facing onto one parameter centred on 0.5: standing gives 0.5, full stick
        // facing right gives 1, and full stick facing left gives 0.
        Animator.SetFloat("Speed", dir.magnitude * (Flip ? -1 : 1) / 2 + .5f);

        if (dir.magnitude > 0.1f)
        {
            // Speed is scaled and then clamped so diagonal input is not faster; with MoveSpeed 5,
            // input (1, 1) becomes (5, 5), length 7.07, which is clamped to length 5.
            dir *= Config.MoveSpeed;
            dir = Vector2.ClampMagnitude(dir, Config.MoveSpeed);
            transform.Translate(dir * Time.deltaTime);
        }

        // dir is reused here as the screen-space aim vector that rotates the hand.
        dir = mPos - Camera.main.WorldToScreenPoint(transform.position);
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        Hand.rotation = Quaternion.AngleAxis(angle, Vector3.forward);


        int baseFire = 0;
        //Attack
        if (D)
        {
            Dodge();
        }

        if (baseFire == 0)
        {
            // Normal and OnPos agents fire on every held frame, relying on Attack's cooldown and
            // ammo checks; HoldToggle keeps a beam up while fire is held; HoldnRealse charges
            // HoldRleaseTimer while held and fires once on release.
            switch (Config.FireType)
            {
                case FireType.normal:
                    if (F1)
                    {
                        Attack();
                    }
                    break;
                case FireType.HoldToggle:
                    if (F1 && CanAttack)
                    {
                        HoldToggle(true);
                    }
                    if (F1Up)
                    {
                        HoldToggle(false);
                    }
                    break;
                case FireType.HoldnRealse:
                    if (F1 && CanAttack)
                    {
                        HoldRleaseTimer += Time.deltaTime;
                        // Spawned once per hold and destroyed on release or when the agent
                        // changes.
                        if (HoldEffect == null) HoldEffect = Utils.AddEffect(Config.AgentName + "/HoldEffect", transform, -1);
                    }
                    if (F1Up)
                    {
                        Attack();
                        if (HoldEffect != null) Destroy(HoldEffect);
                    }
                    break;
                case FireType.OnPos:
                    if (F1)
                    {
                        Attack();
                    }
                    break;
                default:
                    break;
            }
        }
        SkillReady.SetActive(CanSkill);
        if (F2)
        {
            Skill();
        }

        Point.text = string.Format("{0:F0}", score);
        // Bars and labels read CurrentState, which is the same object as the active StatusSave
        // entry.
        Hp.fillAmount = (float)CurrentState.hp / Config.hpMax;
        HpT.text = string.Format("{0}/{1}", CurrentState.hp, Config.hpMax);
        CurrentMoney.text = $"{score}";
        // "Jessica" is always displayed with a full ammo bar and an infinity label; this affects
        // only the display.
        if (CurrentName == "Jessica")
        {
            MpT.text = "∞";
            Mp.fillAmount = 1f;
        }
        else
        {
            MpT.text = string.Format("{0}/{1}", CurrentState.mp, Config.mpMax);
            Mp.fillAmount = (float)CurrentState.mp / Config.mpMax;
        }
        // Keeps the player inside x in [-13, 13] and y in [-2.5, 12.5], the same bounds Dodge
        // clamps its target to.
        if (transform.position.x >= 13)
        {
            var newP = transform.position;
            newP.x = 13;
            transform.position = newP;
        }
        if (transform.position.x <= -13)
        {
            var newP = transform.position;
            newP.x = -13;
            transform.position = newP;
        }
        if (transform.position.y >= 12.5)
        {
            var newP = transform.position;
            newP.y = 12.5f;
            transform.position = newP;
        }
        if (transform.position.y <= -2.5)
        {
            var newP = transform.position;
            newP.y = -2.5f;
            transform.position = newP;
        }
    }

    private IEnumerator HoldToggleMp()
    {
        while (CheckAmmo())
        {
            // Shots fire continuously, draining one mp every AttackInterval until
            // HoldToggle(false) stops the coroutine or the ammo runs out, which ends the beam.
            StatusSave[CurrentName].mp--;
            yield return new WaitForSeconds(Config.AttackInterval);
        }
        HoldToggle(false);
    }
    /// <summary>
    /// Current beam object, parented to the active shoot point; null when no beam is up.
    /// </summary>
    public GameObject HoldToggleObject;
    Coroutine HoldToggleCoroutine;
    public void HoldToggle(bool isOn)
    {
        if (isOn)
        {
            // The guard keeps a held button from spawning a new beam every frame, or one without
            // ammo. Only one toggle object and one drain coroutine exist at a time.
            if (HoldToggleObject == null && CheckAmmo())
            {
                if (SPAttackMod) HoldToggleObject = Utils.AddEffect(CurrentName + "/HoldToggle1", GetSp(), -1);
                else HoldToggleObject = Utils.AddEffect(CurrentName + "/HoldToggle", GetSp(), -1);
                HoldToggleObject.transform.localEulerAngles = Vector3.zero;
                // The beam deals the agent's plain BulletDmg, without skill or charge scaling.
                HoldToggleObject.GetComponentInChildren<AttackTrigger>().dmg = Config.BulletDmg;
                HoldToggleCoroutine = StartCoroutine(HoldToggleMp());
            }
        }
        else
        {
            // Stopping destroys the beam and its mp drain; this branch is also reached from
            // HoldToggleMp when ammo runs out, and from ChangePlayer.
            if (HoldToggleObject != null)
            {
                Destroy(HoldToggleObject);
                if (HoldToggleCoroutine != null)
                    StopCoroutine(HoldToggleCoroutine);
            }
        }
    }
    #region Combat
    Coroutine HitC;
    //受击
    public void Hurt(int dmg)
    {
        // WuDi, set by WuDiBuff and cleared on agent change, blocks all damage and the hit effects
        // with it.
        if (WuDi) return;
        PiaoZi.Hit();
        // Lethal damage calls Die before the hit effects run, so the agent may already have been
        // switched by then.
        CurrentState.hp -= dmg;
        if (CurrentState.hp <= 0)
        {
            Die();
        }
        Utils.AddEffect("PlayerHit", transform.position, 5);
        Utils.AddEffect("SFX_Hit", transform.position, -1);
        // A hit during the red flash stops the earlier flash and resets the colour before starting
        // a new one.
        if (HitC != null)
        {
            StopCoroutine(HitC);
            body.color = Color.white;
        }
        HitC = StartCoroutine(HitColor());
    }
    /// <summary>
    /// Tints the body red until the end of the current frame.
    /// </summary>
    IEnumerator HitColor()
    {
        body.color = Color.red;
        yield return new WaitForEndOfFrame();
        body.color = Color.white;
    }
    //死亡
    public void Die()
    {
        // Switches to the first owned agent in OwnAgent order that still has hp; ChangePlayer's
        // own checks skip the dead current agent. The game ends only when no such agent remains.
        Utils.AddEffect("AgentDie", transform.position, -1);
        var done = true;
        foreach (var item in OwnAgent)
        {
            if (StatusSave[item].hp > 0)
            {
                ChangePlayer(item);
                done = false;
                break;
            }
        }
        if (done)
        {
            GameEnd();
        }
    }
    bool isGameEnd;
    //游戏结束时
    void GameEnd()
    {
        // isGameEnd makes ToTitle discard the save instead of writing one.
        isGameEnd = true;
        Cheating.SetActive(isCheat);
        Utils.AddEffect("GameEnd", transform.position, -1);
        // timeScale 0 also freezes every WaitForSeconds coroutine here, so pending cooldowns and
        // delayed actions stall until RestartGame or a scene load.
        Time.timeScale = 0;
        GameOverPanel.SetActive(true);

        EndScore.text = $"{score}";
        KillCount.text = $"{Killcount}";
        // The "Diffculty" preference is separate from the "MathDiffculty" one used for ammo
        // prices; values 0 to 5 map to labels, and any other value leaves the label empty.
        var dif = PlayerPrefs.GetFloat("Diffculty", 0);
        var diffname = "";
        switch (dif)
        {
            case 0:
                diffname = "0理智博士";
                break;
            case 1:
                diffname = "失忆博士";
                break;
            case 2:
                diffname = "博士";
                break;
            case 3:
                diffname = "老练博士";
                break;
            case 4:
                diffname = "历战博士";
                break;
            case 5:
                diffname = "巴别塔恶灵";
                break;
            default:
                break;
        }
        DiffcutyText.text = diffname ?? "";
        // Rebuilds the end-screen roster: old rows are destroyed, then one head image is added per
        // owned agent, whether alive or not.
        foreach (Transform item in EndLost)
        {
            Destroy(item.gameObject);
        }
        foreach (var item in OwnAgent)
        {
            var obj = Instantiate(EndAgentUI, EndLost);
            obj.GetComponentInChildren<Image>().sprite = Utils.GetPlayerConfig(StatusSave[item].Name).HeadImage;
        }
        // Score is truncated to an int when it is recorded.
        XMLManager.AddScore(new ScoreInfo()
        {
            Score = (int)score,
            KillCount = Killcount,
            Time = $"{DateTime.Now}"
        });
    }
    /// <summary>
    /// Loads build index 1 and restores the normal speed that GameEnd cleared.
    /// </summary>
    public void RestartGame()
    {
        SceneManager.LoadScene(1);
        Time.timeScale = 1f;
    }
    /// <summary>
    /// A normal shot spends one mp of the current agent and starts an AttackInterval cooldown; with
    /// no mp it only shows a miss. Melee agents flash their alternate body sprite, and ranged
    /// agents kick the hand opposite to their facing and back, since a Yoyo tween with two loops
    /// plays out and then returns.
    /// </summary>
    void Attack()
    {
        if (!CanAttack) return;
        if (!CheckAmmo()) { PiaoZi.Miss(); return; }
        StatusSave[CurrentName].mp--;
        AttckCoolDown(0);
        if (Config.isMelee)
        {
            StartCoroutine(MeleeAttackAnim());
        }
        else
        {

            Hand.transform.localPosition = HandInitPos;
            Hand.DOLocalMoveX(HandInitPos.x + (Flip ? Config.HandAnimAmp : -Config.HandAnimAmp),
                Config.HandAnimTime).SetLoops(2, LoopType.Yoyo);
        }
        AttEffect();
    }
    /// <summary>
    /// Shows Body1 for 0.1 s, then restores Body.
    /// </summary>
    IEnumerator MeleeAttackAnim()
    {
        body.sprite = Config.Body1;
        yield return new WaitForSeconds(.1f);
        body.sprite = Config.Body;
    }
    /// <summary>
    /// At least one mp is needed to fire.
    /// </summary>
    bool CheckAmmo()
    {
        return StatusSave[Config.AgentName].mp >= 1;
    }
    #region Dodge
    /// <summary>
    /// Dashes along the stick direction and does nothing without stick input. The target is clamped
    /// to the arena bounds, and the duration is distance divided by DodgeRange / DodgeTime, so a
    /// shortened dash keeps the same speed: with DodgeRange 4 and DodgeTime 0.2 the speed is 20,
    /// and a dash clamped to 2 units takes 0.1 s.
    /// </summary>
    void Dodge()
    {
        if (!CanDodge) return;
        var dir = new Vector3(H, V, 0f);
        if (dir.magnitude < .1f) return;
        var toPos = transform.position + dir.normalized * Config.DodgeRange;
        if (toPos.x >= 13)
        {
            toPos.x = 13;
        }
        if (toPos.x <= -13)
        {
            toPos.x = -13;
        }
        if (toPos.y >= 12.5)
        {
            toPos.y = 12.5f;
        }
        if (toPos.y <= -2.5)
        {
            toPos.y = -2.5f;
        }
        var speed = Config.DodgeRange / Config.DodgeTime;
        var distance = Vector3.Distance(transform.position, toPos);
        transform.DOMove(toPos, distance / speed);
        // The dodge effect is raised above the feet and rotated to the dash direction.
        var obj = Utils.AddEffect("dodge/" + Config.DodgeEffect, transform, 5);
        obj.transform.localPosition = new Vector3(0, 0.63f, 0);
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        obj.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        StartCoroutine(DodgeCD());
    }
    /// <summary>
    /// Blocks dodging for DodgeCD seconds while the icon refills over the same time.
    /// </summary>
    IEnumerator DodgeCD()
    {
        DodgeIcon.fillAmount = 0;
        DodgeIcon.DOFillAmount(1, Config.DodgeCD);
        CanDodge = false;
        yield return new WaitForSeconds(Config.DodgeCD);
        CanDodge = true;
    }
    #endregion
    /// <summary>
    /// Plays a random skill voice, starts the skill cooldown, runs the same melee or recoil
    /// animation as Attack, and then runs the agent-specific skill. Unlike Attack, it spends no mp.
    /// </summary>
    void Skill()
    {
        if (!CanSkill) return;
        string[] voices = new string[] { "CN_025", "CN_026", "CN_027", "CN_028" };
        Utils.Audio("Effect/" + Config.AgentName + "/" + voices[UnityEngine.Random.Range(0, voices.Length)]);
        SkillCoolDown();
        if (Config.isMelee)
        {
            StartCoroutine(MeleeAttackAnim());
        }
        else
        {
            Hand.transform.localPosition = HandInitPos;
            Hand.DOLocalMoveX(HandInitPos.x + (Flip ? Config.HandAnimAmp : -Config.HandAnimAmp), Config.HandAnimTime).SetLoops(2, LoopType.Yoyo);
        }
        AttEffect(true);
    }
    void AttEffect(bool isSkill = false)
    {
        // Skills are chosen by agent name; an agent not listed gets only the shared voice,
        // cooldown and animation. Most ranged skills fire a skill volley and restart the attack
        // cooldown at the normal interval.
        if (isSkill)//技能
        {
            switch (Config.AgentName)
            {
                case "Angle":
                    Buff();
                    Muzzle("Muzzle1", 2);
                    // A 20-shot volley fired 0.1 s apart with up to 15 degrees of spread, while
                    // the hand recoils 20 times for 0.08 s each, starting after 0.2 s.
                    BulletSkill("Bullet1", 15, 20, .1f);
                    DelayAction(0.2f, () =>
                    {
                        Hand.DOLocalMoveX(Hand.localPosition.x + (Flip ? Config.HandAnimAmp : -Config.HandAnimAmp), 0.08f).SetLoops(20, LoopType.Yoyo);
                    });
                    AttckCoolDown(0);
                    break;
                case "ZC":
                    Muzzle("Muzzle1");
                    BulletSkill("Bullet1");
                    AttckCoolDown(0);
                    SkillChangeHand(0.5f);
                    break;
                case "SG":
                    Muzzle("Muzzle1");
                    BulletSkill("Bullet1", 45, 15, 0);
                    AttckCoolDown(0);
                    break;
                case "YFLT":
                    // The buff and the special fire mode share the same 7 s duration.
                    float tFLT = 7;
                    Buff("Buff", tFLT);
                    ActiveSPAttack(tFLT);
                    break;
                case "YH":
                    Buff();
                    ActiveSPAttack(5);
                    break;
                case "BX":
                    BulletSkill("Bullet2");
                    AttckCoolDown(0);
                    break;
                case "LD":
                    Muzzle("Muzzle1");
                    BulletSkill("Bullet1", 30, 3);
                    AttckCoolDown(0);
                    break;
                case "HM":
                    Muzzle("Muzzle1");
                    BulletSkill("Bullet1");
                    AttckCoolDown(0);
                    break;
                case "Jessica":
                    Muzzle("Muzzle1");
                    BulletSkill("Bullet1");
                    AttckCoolDown(0);
                    break;
                case "JWR":
                    // For 6 s the agent is hidden, cannot attack and takes no damage.
                    float tJWR = 6;
                    Utils.AddEffect(CurrentName + "/SkillBuff", transform, -1);
                    HideModel(tJWR);
                    AttckCoolDown(tJWR);
                    WuDiBuff(tJWR);
                    break;
                default:
                    break;
            }
        }
        else
        {
            // For normal fire, an empty bullet name lets SingleBullet pick the prefab by charge,
            // and special mode switches to the "1" variants.
            string muzzle = "Muzzle", bullet = "";
            if (SPAttackMod)
            {
                muzzle = "Muzzle1";
                bullet = "Bullet1";
            }
            Muzzle(muzzle);
            Bullet(bullet, Config.Spread, Config.BulletCount, Config.BulletInterval);
        }
    }
    /// <summary>
    /// Shows Body1 in place of the hand sprite for the given time.
    /// </summary>
    void SkillChangeHand(float time)
    {
        hand.sprite = Config.Body1;
        DelayAction(time, () =>
        {
            hand.sprite = Config.Hand;
        });
    }
    /// <summary>
    /// WuDiBuff and HideModel undo themselves through DelayAction after the given time;
    /// ChangePlayer also restores both immediately.
    /// </summary>
    void WuDiBuff(float time)
    {
        WuDi = true;
        DelayAction(time, () =>
        {
            WuDi = false;
        });
    }
    void HideModel(float time)
    {
        body.enabled = false;
        Leg1.enabled = false;
        Leg2.enabled = false;
        hand.enabled = false;
        DelayAction(time, () =>
        {
            body.enabled = true;
            Leg1.enabled = true;
            Leg2.enabled = true;
            hand.enabled = true;
        });
    }
    /// <summary>
    /// Shoots from the mirrored point when facing left.
    /// </summary>
    Transform GetSp()
    {
        return Flip ? ShootPointFlip : ShootPoint;
    }
    /// <summary>
    /// When the time runs out, the special mode ends; for a HoldToggle agent still holding fire,
    /// the beam is stopped and HoldToggle(true) is called again, whose prefab choice now sees
    /// SPAttackMod as false.
    /// </summary>
    void ActiveSPAttack(float time)
    {
        SPAttackMod = true;
        DelayAction(time, () =>
        {
            SPAttackMod = false;
            if (Config.FireType == FireType.HoldToggle && F1)
            {
                HoldToggle(false);
                HoldToggle(true);
            }

        });
    }
    /// <summary>
    /// Loads "Effect/&lt;AgentName&gt;/&lt;Buff&gt;" from Resources, attaches it at the player's
    /// origin and destroys it after the given number of seconds.
    /// </summary>
    void Buff(string Buff = "Buff", float time = 5)
    {
        var bf = Resources.Load<GameObject>("Effect/" + Config.AgentName + "/" + Buff);
        var obj = Instantiate(bf);
        obj.transform.SetParent(transform);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localEulerAngles = Vector3.zero;
        Destroy(obj, time);
    }
    /// <summary>
    /// Same as Buff, but attaches the muzzle flash to the current shoot point.
    /// </summary>
    void Muzzle(string Muzzle = "Muzzle", float time = 5)
    {
        var mu = Resources.Load<GameObject>("Effect/" + Config.AgentName + "/" + Muzzle);
        var obj = Instantiate(mu);
        obj.transform.SetParent(GetSp());
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localEulerAngles = Vector3.zero;
        Destroy(obj, time);
    }

    /// <summary>
    /// Marks the volley as a skill, so its damage is multiplied by SkillDmgRate.
    /// </summary>
    void BulletSkill(string bullet = "", float Spread = 0, int count = 1, float Interval = 0, float dmg = 0)
    {
        Bullet(bullet, Spread, count, Interval, dmg, true);
    }
    /// <summary>
    /// Schedules count shots, with shot i fired after Interval * i seconds, and records them in
    /// SkillCoList so ChangePlayer can cancel them; the list is cleared first, so only the latest
    /// volley is tracked. The charge timer resets 0.1 s after the last shot: count 3 with Interval
    /// 0.1 fires at 0, 0.1 and 0.2 s and resets at 0.4 s.
    /// </summary>
    void Bullet(string Bullet = "", float Spread = 0, int count = 1, float Interval = 0, float dmg = 0, bool isSkill = false)
    {
        SkillCoList.Clear();
        for (int i = 0; i < count; i++)
        {
            var single = DelayAction(Interval * i, () =>
            {
                SingleBullet(Bullet, Spread, dmg, isSkill);
            });
            SkillCoList.Add(single);
        }
        DelayAction(count * Interval + 0.1f, () =>
        {
            HoldRleaseTimer = 0;
        });
    }
    void SingleBullet(string Bullet = "", float Spread = 0, float dmg = 0, bool isSkill = false)
    {
        GameObject bu;
        if (Bullet != "")
        {
            bu = Resources.Load<GameObject>("Effect/" + Config.AgentName + "/" + Bullet);
        }
        else
        {
            var n = "Bullet";
            // Picks the charged prefab: over HoldReleaseTime2 gives "Bullet_h2", over
            // HoldReleaseTime1 gives "Bullet_h1", and anything less gives "Bullet".
            if (Config.FireType == FireType.HoldnRealse)
            {
                if (HoldRleaseTimer > Config.HoldReleaseTime2)
                {
                    n = "Bullet_h2";
                }
                else if (HoldRleaseTimer > Config.HoldReleaseTime1)
                {
                    n = "Bullet_h1";
                }
            }
            bu = Resources.Load<GameObject>("Effect/" + Config.AgentName + "/" + n);
        }

        var obj = Instantiate(bu);
        // Parenting and then unparenting copies the shoot point's position and rotation without
        // letting the bullet follow the hand afterwards.
        obj.transform.SetParent(GetSp());
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localEulerAngles = Vector3.zero;
        obj.transform.SetParent(null);
        // Spread is a random extra z rotation within plus or minus Spread degrees.
        obj.transform.localEulerAngles += new Vector3(0, 0, UnityEngine.Random.Range(-Spread, Spread));
        var attack = obj.GetComponentInChildren<AttackTrigger>();
        // A positive dmg overrides all scaling.
        if (dmg > 0)
        {
            attack.dmg = dmg;
        }
        else
        {
            attack.dmg = Config.BulletDmg;
            if (isSkill) attack.dmg *= Config.SkillDmgRate;
            if (Config.FireType == FireType.HoldnRealse)
            {
                // The charge bonus grows linearly up to HoldReleaseTime2: with BulletDmg 10,
                // HoldReleaseTime2 2, HoldReleaseRate 1 and 1 s held, toDmg = 0.5 and damage is
                // 15, while holding 2 s or more gives 20.
                var toDmg = HoldRleaseTimer / Config.HoldReleaseTime2;
                toDmg = Mathf.Clamp(toDmg, 0, 1);
                toDmg *= Config.HoldReleaseRate;
                attack.dmg *= 1 + toDmg;
            }
        }
        if (Config.FireType == FireType.OnPos)
        {
            // OnPos bullets go to the aim point converted into world space.
            attack.FireOnPos(Camera.main.ScreenToWorldPoint(mousePosition));
        }
        else
        {
            attack.Fire();
        }
        Destroy(obj, 5);
    }
    List<Coroutine> SkillCoList = new List<Coroutine>();
    #region Coroutine方法
    /// <summary>
    /// Runs the action after the given number of seconds as a coroutine on this component, so it
    /// never runs if that coroutine is stopped; the coroutine is returned so callers can cancel it.
    /// </summary>
    public Coroutine DelayAction(float time, Action action)
    {
        return StartCoroutine(DelayCo(time, action));
    }
    IEnumerator DelayCo(float time, Action action)
    {
        yield return new WaitForSeconds(time);
        action();
    }
    Coroutine AttackCotutine, SkillCotutine;

    /// <summary>
    /// Restarting replaces any running cooldown, so an earlier one cannot re-enable attacking
    /// before the new wait ends. A time of 0 means the agent's AttackInterval.
    /// </summary>
    void AttckCoolDown(float time = 0f)
    {
        if (AttackCotutine != null)
            StopCoroutine(AttackCotutine);
        AttackCotutine = StartCoroutine(AttCO(time));
    }
    void SkillCoolDown()
    {
        if (SkillCotutine != null)
            StopCoroutine(SkillCotutine);
        SkillCotutine = StartCoroutine(SkillCO());
    }
    IEnumerator AttCO(float time = 0f)
    {
        CanAttack = false;
        if (time == 0)
        {
            yield return new WaitForSeconds(Config.AttackInterval);
        }
        else
        {
            yield return new WaitForSeconds(time);
        }
        CanAttack = true;
    }
    IEnumerator SkillCO()
    {
        SkillCDImage.fillAmount = 0;
        SkillCDImage.DOFillAmount(1, Config.SkillCD);
        MobileSkillIcon.fillAmount = 0;
        MobileSkillIcon.DOFillAmount(1, Config.SkillCD);
        CanSkill = false;
        // GMMode cuts the wait to 0.1 s while the icons still fill over SkillCD.
        yield return new WaitForSeconds(GMMode ? .1f : Config.SkillCD);
        CanSkill = true;
    }
    #endregion
    #endregion


    [Header("Debug")]
    public List<PlayerStatus> playerStatuses = new List<PlayerStatus>();
    public List<AttrStatus> attrStatus = new List<AttrStatus>();
    [Serializable]
    public class AttrStatus
    {
        public Attr Attr;
        public float Rate;
    }
    [Serializable]
    public class PlayerStatus
    {
        /// <summary>
        /// Saved hp and mp of one agent; Config is looked up from Name by InitConfig, which must
        /// run before AddMP or AddHP.
        /// </summary>
        public string Name;
        PlayerConfig Config;
        public int hp, mp;
        public bool brought;
        public void InitConfig()
        {
            Config = Utils.GetPlayerConfig(Name);
        }
        public void Init()
        {
            InitConfig();
            mp = Config.mpMax;
            hp = Config.hpMax;
        }
        /// <summary>
        /// Adds a fraction of the maximum, rounded up and then capped: with mpMax 30, a rate of
        /// 0.25 adds ceil(7.5) = 8.
        /// </summary>
        public void AddMP(float rate)
        {
            mp += Mathf.CeilToInt(rate * Config.mpMax);
            mp = Mathf.Min(mp, Config.mpMax);
        }
        public void AddHP(float rate)
        {
            hp += Mathf.CeilToInt(rate * Config.hpMax);
            hp = Mathf.Min(hp, Config.hpMax);
        }
    }
    /// <summary>
    /// Awards kill money scaled by the MoneyDropRate bonus and counts the kill: 10 points with a
    /// 0.6 bonus give 16.
    /// </summary>
    public void Score(float point)
    {
        score += point * (1 + AttrSatus[Attr.MoneyDropRate]);
        Killcount++;
    }
    #region 操作
    public void WeiBo()
    {
        Application.OpenURL("https://weibo.com/1000000000");
    }
    public void Exit()
    {
        Application.Quit();
    }
    /// <summary>
    /// After a finished game the ES3 save file is deleted, so the run cannot be resumed; otherwise
    /// the current game is saved first.
    /// </summary>
    public void ToTitle()
    {
        if (isGameEnd)
        {
            ES3.DeleteFile();
            SceneManager.LoadScene(0);
            return;
        }
        SaveManager.instance.SaveGame();
        SceneManager.LoadScene(0);
    }
    #endregion
}
