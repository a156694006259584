// The editor's part: builds the two scenes and the prefabs, wiring their inspector fields and
// listeners, and registers blank placeholder art. The game's own classes stay in src/.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Type = System.Type;

public static class Scenes
{
    /// <summary>
    /// Each track name is registered as a BGM clip and is also given to the Doctor's music list in
    /// the title scene.
    /// </summary>
    public static readonly string[] Tracks = { "m_bat_indust_loop", "m_title_calm", "m_bat_fast" };
    /// <summary>
    /// Loads all PlayerConfig assets from the PlayerConfig folder again on each read.
    /// </summary>
    static PlayerConfig[] Configs => Resources.LoadAll<PlayerConfig>("PlayerConfig");

    /// <summary>
    /// Must run before the first LoadScene: it fills Resources with the clips and prefabs that the
    /// scenes and the game look up by path, then registers a builder for each build index.
    /// </summary>
    public static void Register()
    {
        foreach (var t in Tracks)
        {
            Resources.Register("BGM/" + t, new AudioClip { name = t, length = 120 });
        }
        foreach (var c in Configs)
        {
            // Six clips per agent, CN_023 to CN_028, under that agent's Effect folder.
            for (int i = 23; i <= 28; i++)
            {
                Resources.Register($"Effect/{c.AgentName}/CN_0{i}", new AudioClip { name = "CN_0" + i });
            }
        }
        // Prefabs come before the scene builders are registered, because those builders load
        // prefabs by path.
        Prefabs();
        SceneManager.Register(0, Title);
        SceneManager.Register(1, Battle);
    }

    static GameObject Make(string name, Transform parent, params Type[] types)
    {
        // Under a RectTransform parent such as the canvas, the child gets a RectTransform so it
        // lays out as UI; with no parent or a plain one it gets a Transform.
        var go = new GameObject(name, parent is RectTransform ? typeof(RectTransform) : typeof(Transform));
        // false keeps the local position, rotation and scale as they are rather than preserving
        // world values.
        go.transform.SetParent(parent, false);
        foreach (var t in types)
        {
            go.AddComponent(t);
        }
        return go;
    }

    /// <summary>
    /// Builds an object with the single component T and returns that component.
    /// </summary>
    static T Make<T>(string name, Transform parent) where T : Component => (T)Make(name, parent, typeof(T)).GetComponent(typeof(T));

    static GameObject Prefab(string path, params Type[] types)
    {
        // The object takes the last path segment as its name, so "Loot/Heal" is named "Heal"; a
        // path without a slash keeps its whole text.
        var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
        Resources.Register(path, go);
        foreach (var t in types)
        {
            go.AddComponent(t);
        }
        return go;
    }

    // Fills each empty public field of c that holds a UI element, an object or a sprite with a new
    // child named after the field: UI and objects under ui, sprites under world. An object gets a
    // label with its name, so that the screen shows it while it is active.
    static T Wire<T>(T c, Transform ui, Transform world, params string[] skip) where T : Component
    {
        // Only fields still null are filled, so references set before the call, such as a card's
        // Button, survive; names in skip stay null, and fields of other types are left alone.
        foreach (var f in typeof(T).GetFields().Where(f => f.GetValue(c) == null && !skip.Contains(f.Name)))
        {
            if (f.FieldType == typeof(GameObject))
            {
                var go = Make(f.Name, ui, typeof(Text));
                go.GetComponent<Text>().text = f.Name;
                f.SetValue(c, go);
            }
            else if (f.FieldType == typeof(Transform))
            {
                f.SetValue(c, Make(f.Name, ui).transform);
            }
            else if (f.FieldType.Namespace == "UnityEngine.UI" || f.FieldType == typeof(SpriteRenderer))
            {
                // The child carries a component of the field's own type, which is what gets
                // stored; when world is null, a SpriteRenderer child sits at the scene root.
                f.SetValue(c, Make(f.Name, f.FieldType == typeof(SpriteRenderer) ? world : ui, f.FieldType).GetComponent(f.FieldType));
            }
        }
        return c;
    }

    static AttackTrigger Attack(GameObject root, float speed, float radius)
    {
        // The trigger lives on a child named Attack, so a hit destroys the prefab's root rather
        // than just this child.
        var at = Make("Attack", root.transform, typeof(Collider2D), typeof(AttackTrigger)).GetComponent<AttackTrigger>();
        // A trigger collider is what lets OnTriggerEnter2D run on contact.
        at.GetComponent<Collider2D>().isTrigger = true;
        at.GetComponent<Collider2D>().radius = radius;
        at.Speed = speed;
        return at;
    }

    static T Card<T>(string name) where T : Component
    {
        // T must declare a public field named Button; it is given the prefab's own Button before
        // Wire, so Wire leaves it and makes no second one.
        var go = Prefab("Prefabs/" + name, typeof(Button), typeof(T));
        typeof(T).GetField("Button").SetValue(go.GetComponent<T>(), go.GetComponent<Button>());
        // The card's UI elements and sprites are all wired under the prefab itself.
        return Wire(go.GetComponent<T>(), go.transform, go.transform);
    }

    static void Prefabs()
    {
        var effects = new List<string> { "AddAmmo", "Heal", "PlayerHit", "Blank" };
        // Distinct keeps agents that share a dodge effect from registering the same path twice.
        effects.AddRange(Configs.Select(c => "dodge/" + c.DodgeEffect).Distinct());
        foreach (var c in Configs)
        {
            effects.AddRange(new[] { "Muzzle", "Muzzle1", "Buff", "SkillBuff", "StartBuff", "HoldEffect" }.Select(e => c.AgentName + "/" + e));
            foreach (var b in new[] { "Bullet", "Bullet1", "Bullet2", "Bullet_h1", "Bullet_h2", "HoldToggle", "HoldToggle1" })
            {
                // HoldToggle and HoldToggle1 are beams of radius 3 centred 3 units ahead; every
                // other attack is a bullet of radius 0.3 at the origin.
                var beam = b.StartsWith("HoldToggle");
                var at = Attack(Prefab($"Effect/{c.AgentName}/{b}"), 15, beam ? 3 : 0.3f);
                at.transform.localPosition = new Vector3(beam ? 3 : 0, 0, 0);
                at.isMagic = c.AgentName is "YFLT" or "YH" or "MDX";
                at.hitback = c.AgentName is "ZC" or "SG" ? 1 : 0;
                // && binds tighter than ||, so every LD attack carries a buff but for BX only
                // Bullet2 does.
                at.hasBuff = c.AgentName == "LD" || c.AgentName == "BX" && b == "Bullet2";
                // The type matters only where hasBuff is set: posion for LD, ink otherwise.
                at.buffType = c.AgentName == "LD" ? BuffType.posion : BuffType.ink;
                at.buffTime = 3;
                // Only Bullet_h2 ignores 10 defense and has a dmgRate of 0.5; every other attack
                // has 0 for both.
                at.defenseIgnore = b == "Bullet_h2" ? 10 : 0;
                at.dmgRate = b == "Bullet_h2" ? 0.5f : 0;
            }
        }
        foreach (var e in effects)
        {
            // These effects have no components and are registered only so that their paths load.
            Prefab("Effect/" + e);
        }
        // Must come after the loop above, which registers Effect/Blank.
        var blank = Resources.Load<GameObject>("Effect/Blank");
        // Sound effects: one random clip, a sequence, a loop.
        foreach (var (name, sequence, loop) in new[] { ("SFX_Hit", false, false), ("AgentDie", true, false), ("GameEnd", false, true) })
        {
            var sfx = Prefab("Effect/" + name, typeof(SFX)).GetComponent<SFX>();
            // Each sound gets two clips, 0.3 and 0.5 seconds long.
            sfx.clips.Add(new AudioClip { name = name + "1", length = 0.3f });
            sfx.clips.Add(new AudioClip { name = name + "2", length = 0.5f });
            sfx.isSeqence = sequence;
            sfx.Loop = loop;
            sfx.Interval = 0.5f;
            sfx.LifeSpan = 2;
        }
        foreach (var name in new[] { "Heal", "Ammo" })
        {
            // A trigger collider, as for attacks, so contact raises trigger events instead of
            // blocking movement.
            var loot = Prefab("Loot/" + name, typeof(Collider2D), typeof(Loot)).GetComponent<Loot>();
            loot.GetComponent<Collider2D>().isTrigger = true;
            loot.isHeal = name == "Heal";
            loot.isAmmo = name == "Ammo";
            loot.DieEffect = blank;
        }
        // Enemies: hp and damage rise with the level, the 2 variant is the stronger; every third
        // level shoots.
        for (int level = 1; level <= 8; level++)
        {
            for (int v = 1; v <= 2; v++)
            {
                // Prefab names join the level and variant digits, from Enemy/11 to Enemy/82.
                var go = Prefab($"Enemy/{level}{v}", typeof(Collider2D), typeof(Animator), typeof(Enemy));
                go.tag = "Enemy";
                Make("Sprite", go.transform, typeof(SpriteRenderer));
                var e = go.GetComponent<Enemy>();
                e.Sp = Make("Sp", go.transform).transform;
                e.Sp.localPosition = new Vector3(0.5f, 0.5f, 0);
                // Hp is 30 times level times variant: level 1 variant 1 has 30, level 8 variant 2
                // has 480.
                e.Hp = 30 * level * v;
                // Integer division rounds down: level 2 variant 1 gives 3/2 = 1, level 8 variant 2
                // gives 18/2 = 9.
                e.MeleeDmg = v * (level + 1) / 2;
                e.Defense = 2 * level;
                e.MagicDefense = 5 * level;
                e.MoveSpeed = 2;
                e.DieEffect = e.HurtEffect = blank;
                // Within levels 1 to 8 only 3 and 6 qualify; each ranged prefab gets its own
                // bullet prefab whose hit deals the melee damage.
                if (level % 3 == 0)
                {
                    e.Type = Enemy.EnemyType.Range;
                    e.AttackRange = 6;
                    e.BulletPrefab = Prefab($"Prefabs/EnemyBullet{level}{v}");
                    Attack(e.BulletPrefab, 6, 0.3f).dmg = e.MeleeDmg;
                }
            }
        }
        Card<AgentUI>("AgentUi");
        Card<TradeUI>("ShopUI");
        Card<TradeItemUI>("ItemTradeUi");
        // These plain prefabs are loaded by path when the battle scene is built.
        Prefab("Prefabs/EndAgentUI", typeof(Image));
        Prefab("Prefabs/DMG", typeof(CanvasGroup), typeof(Text));
        Prefab("Prefabs/Miss", typeof(Text)).GetComponent<Text>().text = "Miss";
        Prefab("Prefabs/Hit", typeof(Text)).GetComponent<Text>().text = "Hit";
    }

    // What both scenes hold: the camera, and a canvas with the settings panel and the cursor.
    static (Transform canvas, Title title, GameObject settings) Common()
    {
        // The camera sits 5 up and 10 back and carries the post-processing volume and the audio
        // listener.
        var cam = Make("Main Camera", null, typeof(Camera), typeof(PostProcessVolume), typeof(AudioListener));
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 5, -10);
        cam.AddComponent<ColorBlindManager>().CameraParticles = Make("CameraParticles", cam.transform);
        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        canvas.GetComponent<Canvas>().worldCamera = cam.GetComponent<Camera>();
        var cursor = Make("Cursor", canvas.transform, typeof(Image)).AddComponent<Cursor>();
        cursor.image = cursor.GetComponent<Image>();
        cursor.parentCanvas = canvas.GetComponent<Canvas>();
        var settings = Make("Settings", canvas.transform);
        // The settings panel starts hidden, so Show and click don't see its controls until it is
        // opened.
        settings.SetActive(false);
        // Every empty UI field of Title is built inside the hidden settings panel; with world
        // null, any SpriteRenderer field would land at the scene root.
        var title = Wire(canvas.AddComponent<Title>(), settings.transform, null);
        // The quality slider steps through whole levels 0 to 5.
        title.Quality.maxValue = 5;
        title.Quality.wholeNumbers = true;
        return (canvas.transform, title, settings);
    }

    static void Title()
    {
        var (canvas, title, settings) = Common();
        Make("BGM", null, typeof(AudioSource), typeof(BGM));
        var buttons = canvas.gameObject.AddComponent<TitleButton>();
        Make("SettingsButton", canvas, typeof(Button), typeof(ToggleButton)).GetComponent<ToggleButton>().ToggleTarget = settings;
        Make<Button>("Start", canvas).onClick.AddListener(buttons.StartGame);
        Make<Button>("Exit", canvas).onClick.AddListener(buttons.Exit);
        Make<Button>("WeiBo", canvas).onClick.AddListener(buttons.WeiBo);
        // The Continue button's component is given its own Button to drive.
        var cont = Make("Continue", canvas, typeof(Button), typeof(ContinueButton));
        cont.GetComponent<ContinueButton>().Button = cont.GetComponent<Button>();
        var log = Make("Log", canvas);
        log.SetActive(false);
        var devLog = Make("DevLog", log.transform, typeof(Text), typeof(DevLog)).GetComponent<DevLog>();
        devLog.Log = devLog.GetComponent<Text>();
        devLog.text = Resources.Load<TextAsset>("DevLog");
        Make<Button>("LogButton", canvas).onClick.AddListener(() => buttons.Toggle(log));
        Make<Button>("CloseLog", log.transform).onClick.AddListener(() => ColorBlindManager.Toggle(log));
        // This slider takes whole values 0 to 5, with its label in a separate Text.
        var diff = Make("Diffculty", canvas, typeof(Slider), typeof(DiffSetting)).GetComponent<DiffSetting>();
        diff.Diffculty = diff.GetComponent<Slider>();
        diff.Diffculty.maxValue = 5;
        diff.Diffculty.wholeNumbers = true;
        diff.DiffText = Make<Text>("DiffText", canvas);
        var scores = Make("HighScore", canvas, typeof(Text), typeof(HighScore)).GetComponent<HighScore>();
        scores.Log = scores.GetComponent<Text>();
        Make("Version", canvas, typeof(Text), typeof(global::Version));
        // LoadMain sits alone at the scene root; its Continue sets LoadMain.isContinue and loads
        // scene 1.
        Make("Loading", null, typeof(LoadMain));

        var doctor = Make("Doctor", null, typeof(Rigidbody2D));
        // High drag makes the Doctor's body stop soon after it is no longer pushed.
        doctor.GetComponent<Rigidbody2D>().drag = 10;
        var model = Make("Model", doctor.transform, typeof(Animator));
        // UI fields go on the canvas and sprites under the Model child.
        var d = Wire(doctor.AddComponent<Doctor>(), canvas, model.transform);
        d.BGMNames.AddRange(Tracks);
        var bar = Npc("Bar", 5);
        // The lambda captures bar, so Drink receives this NPC.
        bar.Event.AddListener(() => d.Drink(bar));
        // The jukebox at x = -5 and the bar at x = 5 flank the Doctor, who stays at the origin.
        Npc("Jukebox", -5).Event.AddListener(d.ChangeBGM);
    }

    static NPC Npc(string name, float x)
    {
        var npc = Make(name, null, typeof(NPC)).GetComponent<NPC>();
        npc.transform.position = new Vector3(x, 0, 0);
        // Show reads this renderer's alpha; the Sprite child sits beneath it.
        npc.model = Make<SpriteRenderer>("Model", npc.transform);
        Make<SpriteRenderer>("Sprite", npc.model.transform);
        return npc;
    }

    static void Battle()
    {
        var (canvas, title, settings) = Common();
        // Here the settings panel opens through Title.Toggle rather than through a ToggleButton
        // component.
        Make<Button>("SettingsButton", canvas).onClick.AddListener(() => title.Toggle(settings));

        var player = Make("Player", null, typeof(Collider2D));
        player.tag = "Player";
        // The player starts 5 above the origin, level with the camera's height.
        player.transform.position = new Vector3(0, 5, 0);
        var model = Make("Model", player.transform, typeof(Animator));
        var p = player.AddComponent<Player>();
        p.hand = Make<SpriteRenderer>("Hand", model.transform);
        p.Hand = p.hand.transform;
        p.Hand.localPosition = new Vector3(0.3f, 0.5f, 0);
        // The two shoot points mirror each other across the hand's axis, at y +0.05 and -0.05, for
        // the unflipped and flipped hand.
        p.ShootPoint = Make("ShootPoint", p.Hand).transform;
        p.ShootPoint.localPosition = new Vector3(0.6f, 0.05f, 0);
        p.ShootPointFlip = Make("ShootPointFlip", p.Hand).transform;
        p.ShootPointFlip.localPosition = new Vector3(0.6f, -0.05f, 0);
        // The roster holds every PlayerConfig, but only Jessica is owned at the start.
        p.PlayerDB.AddRange(Configs);
        p.OwnAgent = new List<string> { "Jessica" };
        p.OwnItems = new List<string>();
        p.CurrentName = "Jessica";
        p.AgentUi = Resources.Load<GameObject>("Prefabs/AgentUi");
        p.ShopUI = Resources.Load<GameObject>("Prefabs/ShopUI");
        p.ItemTradeUi = Resources.Load<GameObject>("Prefabs/ItemTradeUi");
        p.EndAgentUI = Resources.Load<GameObject>("Prefabs/EndAgentUI");
        p.PiaoZi = Make("PiaoZi", canvas, typeof(PiaoZi)).GetComponent<PiaoZi>();
        p.PiaoZi.parentCanvas = canvas.GetComponent<Canvas>();
        p.PiaoZi.DMGPrefab = Resources.Load<GameObject>("Prefabs/DMG");
        p.PiaoZi.MissPrefab = Resources.Load<GameObject>("Prefabs/Miss");
        p.PiaoZi.HitPrefab = Resources.Load<GameObject>("Prefabs/Hit");
        // Damage-number settings: a width range of -0.5 to 0.5, a height range of 0.5 to 1 and a
        // time of 0.8.
        p.PiaoZi.DMGminWidth = -0.5f;
        p.PiaoZi.DMGmaxWidth = 0.5f;
        p.PiaoZi.DMGminHeight = 0.5f;
        p.PiaoZi.DMGmaxHeight = 1;
        p.PiaoZi.DMGTime = 0.8f;
        // HoldToggleObject is skipped so it stays null; every other empty UI, object and sprite
        // field of the player gets a new child.
        Wire(p, canvas, model.transform, nameof(p.HoldToggleObject));
        p.Cheat.gameObject.SetActive(false);
        p.GameOverPanel.SetActive(false);
        // Wire must already have made these; they move into the hidden game-over panel so they
        // appear only with it.
        foreach (var c in new Component[] { p.EndScore, p.KillCount, p.DiffcutyText, p.DPS, p.EndLost, p.Cheating.transform })
        {
            c.transform.SetParent(p.GameOverPanel.transform, false);
        }
        var end = p.GameOverPanel.transform;
        // The panel's buttons are found by click only while the panel is active.
        Make<Button>("Restart", end).onClick.AddListener(p.RestartGame);
        Make<Button>("ToTitle", end).onClick.AddListener(p.ToTitle);
        Make<Button>("Exit", end).onClick.AddListener(p.Exit);
        Make<Button>("WeiBo", end).onClick.AddListener(p.WeiBo);
        // A second ToTitle sits in the settings panel; Show numbers same-named buttons when both
        // are visible.
        Make<Button>("ToTitle", settings.transform).onClick.AddListener(p.ToTitle);
        var speed = Make<Slider>("GameSpeed", canvas);
        speed.maxValue = 2;
        // The value is set before the listener is added, so the start value of 1 does not call
        // SetTime.
        speed.value = 1;
        speed.onValueChanged.AddListener(p.SetTime);

        var master = Make("LevelMaster", null, typeof(LevelMaster)).GetComponent<LevelMaster>();
        master.SpawnSLot = Make("SpawnSLot", null).transform;
        // Four spawn slots at the corners: x of -11 and 11, at heights 0 and 10.
        foreach (var pos in new[] { new Vector3(-11, 0), new Vector3(11, 0), new Vector3(-11, 10), new Vector3(11, 10) })
        {
            Make("Slot", master.SpawnSLot).transform.localPosition = pos;
        }
        Make("SaveManager", null, typeof(SaveManager));
    }
}
