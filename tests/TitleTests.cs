/*
 * Checks the title scene: settings and their prefs, difficulty names and multipliers, the title
 * buttons, saving a run and continuing it, the score file, music across scene loads and the two
 * NPCs the doctor walks to. Every test begins on a title loaded with empty prefs, so values read
 * before any set are first-run defaults.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class TitleTests : GameTest
{
    [Fact]
    public void Settings_are_saved_applied_and_pause_the_battle()
    {
        // With empty prefs the title stores Volume 0.5 and Quality 3.
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("Volume"));
        Assert.Equal(3f, PlayerPrefs.GetFloat("Quality"));
        Do("click SettingsButton", "set Volume 0.2", "set Quality 1", "set BGMVolume 0.4", "set ShowCursor 1", "set PiaoZi 1");
        var camera = Object.FindObjectsOfType<ColorBlindManager>()[0];
        Assert.Equal(0.2f, AudioListener.volume);
        // At quality 1 the camera's Volume is off but its particles stay; quality 0 turns them off
        // too.
        Assert.False(camera.Volume.enabled);
        Assert.True(camera.CameraParticles.activeSelf);
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Assert.Equal(0.4f, Find<AudioSource>("BGM").volume);
        Assert.True(Find<Image>("Cursor").enabled);
        Assert.Equal(1, PlayerPrefs.GetInt("PiaoZi"));
        Do("set Quality 0");
        Assert.False(camera.CameraParticles.activeSelf);

        Battle();
        // The volume carries into the battle, where the settings button pauses and resumes time.
        Assert.Equal(0.2f, AudioListener.volume);
        Do("click SettingsButton");
        Assert.Equal(0, Time.timeScale);
        Do("click SettingsButton");
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void First_run_defaults_leave_saved_settings_alone()
    {
        // Prefs stored before the title loads must survive its first-run defaults and show in the
        // controls.
        PlayerPrefs.SetFloat("Volume", 0.9f);
        PlayerPrefs.SetFloat("Quality", 0);
        PlayerPrefs.SetInt("ShowCursor", 1);
        LoadTitle();
        Do("click SettingsButton");
        Assert.Equal(0.9f, PlayerPrefs.GetFloat("Volume"));
        Assert.Equal(0f, PlayerPrefs.GetFloat("Quality"));
        Assert.Equal(0.9f, Find<Slider>("Volume").value);
        Assert.True(Find<Toggle>("ShowCursor").isOn);
    }

    [Fact]
    public void Difficulty_names_the_level_and_scales_enemy_hp_and_ammo_price()
    {
        Do("set Diffculty 2");
        Assert.Equal("难度：博士", TextOf("DiffText"));
        Assert.Equal(1.02f, PlayerPrefs.GetFloat("MathDiffculty"), 4);
        Battle(spawning: true);
        // The ammo cost reads 30.6, which is 30 × 1.02, and a spawned enemy carries 1.02 of its
        // prefab hp.
        Assert.Equal(30.6f, float.Parse(TextOf("AmmoCost")), 3);
        Do("wait 1.5");
        var e = Object.FindObjectsOfType<Enemy>().First();
        Assert.Equal(Resources.Load<GameObject>("Enemy/" + e.name.Replace("(Clone)", "")).GetComponent<Enemy>().Hp * 1.02f, e.Hp, 3);
    }

    [Fact]
    public void Every_difficulty_has_its_name_and_multiplier()
    {
        Assert.Equal(0.3f, PlayerPrefs.GetFloat("MathDiffculty"));
        var names = new[] { "0理智博士", "失忆博士", "博士", "老练博士", "历战博士", "巴别塔恶灵" };
        for (int i = 5; i >= 0; i--)
        {
            Do($"set Diffculty {i}");
            Assert.Equal("难度：" + names[i], TextOf("DiffText"));
            // The multiplier is 0.3 + 0.36 × level: 1.02 at level 2 and 2.1 at level 5.
            Assert.Equal(0.3f + 0.36f * i, PlayerPrefs.GetFloat("MathDiffculty"), 4);
        }
        // Level 9 is stored as 5, the top one.
        Do("set Diffculty 9");
        Assert.Equal(5f, PlayerPrefs.GetFloat("Diffculty"));
    }

    [Fact]
    public void Title_buttons_open_pages_panels_and_the_run()
    {
        Assert.Equal("版本号：1.0.0", TextOf("Version"));
        Assert.Null(Find<Text>("DevLog"));
        Do("click LogButton");
        // The log text must equal DevLog.txt in the Resources folder under dataPath, where the
        // stub reads text assets.
        Assert.Equal(File.ReadAllText(Path.Combine(Application.dataPath, "Resources", "DevLog.txt")), TextOf("DevLog"));
        Do("click CloseLog");
        Assert.Null(Find<Text>("DevLog"));
        Do("click SettingsButton");
        Assert.NotNull(Find<Slider>("Volume"));
        Assert.Contains("https://weibo.example/profile", Logged("click WeiBo"));
        // Exit is seen through Host.Quit, as the stub's Quit only raises the quitting event.
        Do("click Exit");
        Assert.True(Host.Quit);
        Do("click Start");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void To_title_saves_the_run_and_continue_restores_it()
    {
        Assert.False(Find<Button>("Continue").interactable);
        var p = Battle();
        p.Score(30);
        Do("key V", "set Cheat showmethemoney", "click ShopUI(Clone) 1", "click Buy", "click ItemTradeUi(Clone) 1", "click ItemBuy", "click AgentUi(Clone) 1");
        p.Hurt(3);
        p.CurrentState.mp = 50;
        Do("click SettingsButton", "click ToTitle", "wait 0.1");
        Assert.True(Find<Button>("Continue").interactable);
        Do("click Continue", "wait 0.1");
        var q = Player.Instance;
        Assert.NotSame(p, q);
        // The restored score is 30 + 99999 - 3000 for Angle - 800 for Amplifier = 96229; the one
        // kill comes from the Score call, and the cheat flag, owned agents and item, current
        // agent, 9 hp and 50 mp come back in a new Player.
        Assert.Equal(30 + 99999 - 3000 - 800, q.score);
        Assert.Equal(1, q.Killcount);
        Assert.True(q.isCheat);
        Assert.Equal(new[] { "Jessica", "Angle" }, q.OwnAgent);
        Assert.Equal(new[] { "Amplifier" }, q.OwnItems);
        Assert.Equal("Angle", q.Config.AgentName);
        Assert.Equal((9, 50), (q.CurrentState.hp, q.CurrentState.mp));
    }

    [Fact]
    public void A_new_run_restores_nothing_and_a_finished_run_deletes_the_save()
    {
        Battle().score = 500;
        // Start after ToTitle begins at score 0 though 500 was saved; dying and then going to
        // title deletes the save and disables Continue.
        Do("click SettingsButton", "click ToTitle", "wait 0.1", "click Start", "wait 0.1");
        Assert.Equal(0, Player.Instance.score);
        Player.Instance.Hurt(100);
        Do("click ToTitle", "wait 0.1");
        Assert.False(ES3.FileExists());
        Assert.False(Find<Button>("Continue").interactable);
    }

    [Fact]
    public void A_finished_run_is_kept_in_the_score_file_and_listed()
    {
        Assert.Equal("", TextOf("HighScore"));
        var p = Battle();
        p.Score(40);
        p.Score(2);
        p.Hurt(100);
        Do("click ToTitle", "wait 0.1");
        // The two Score calls make 42 and two kills; clearing ScoreDB and calling LoadItem reads
        // the same run back from the file.
        Assert.Matches(@"^\|\|.+\|\| 龙门币：42 杀敌数：2\n$", TextOf("HighScore"));
        XMLManager.ScoreDB = null;
        XMLManager.LoadItem();
        Assert.Equal((42, 2), (XMLManager.ScoreDB.ScoreList.Single().Score, XMLManager.ScoreDB.ScoreList.Single().KillCount));
    }

    [Fact]
    public void Music_plays_the_stored_track_once_across_scenes()
    {
        var bgm = Object.FindObjectsOfType<BGM>().Single();
        Assert.Equal(("m_bat_indust_loop", 1), (bgm.AudioSource.clip.name, bgm.AudioSource.plays));
        Battle();
        Do("click SettingsButton", "click ToTitle", "wait 0.1");
        // The same BGM object survives the scene loads, so the music plays once; after
        // PlayerLoop.Reset the BGM built by LoadTitle takes the stored track and volume.
        Assert.Same(bgm, Object.FindObjectsOfType<BGM>().Single());
        PlayerPrefs.SetString("BGM", "m_bat_fast");
        PlayerPrefs.SetFloat("BGMVolume", 0.3f);
        PlayerLoop.Reset();
        LoadTitle();
        var fresh = Object.FindObjectsOfType<BGM>().Single();
        Assert.Equal(("m_bat_fast", 0.3f), (fresh.AudioSource.clip.name, fresh.AudioSource.volume));
    }

    [Fact]
    public void The_doctor_walks_to_the_npcs_to_drink_and_change_the_music()
    {
        var bar = Find<NPC>("Bar");
        Assert.Null(Find<Text>("EHint"));
        // Walking right for 1.2 s brings up the E hint; using it hides the bar's model and its
        // first child's sprite for under a second. Walking left for 2.5 s reaches the music NPC,
        // which stores a track from Scenes.Tracks and plays it, the BGM's second play.
        Do("axis Horizontal 1", "wait 1.2", "axis Horizontal 0", "wait 0.3");
        Assert.NotNull(Find<Text>("EHint"));
        Do("button Fire1 1", "wait 0.1", "button Fire1 0");
        Assert.Equal(0, bar.model.color.a);
        Assert.False(bar.model.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled);
        Do("wait 1");
        Assert.Equal(1, bar.model.color.a);
        Assert.True(bar.model.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled);
        Do("axis Horizontal -1", "wait 2.5", "axis Horizontal 0", "wait 0.3", "button Fire1 1", "wait 0.1", "button Fire1 0");
        var music = Find<AudioSource>("BGM");
        Assert.Contains(PlayerPrefs.GetString("BGM"), Scenes.Tracks);
        Assert.Equal((PlayerPrefs.GetString("BGM"), 2), (music.clip.name, music.plays));
    }
}
