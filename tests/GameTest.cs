using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The engine's state is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts on the title scene that the example builds, from empty prefs and saves and a
// fresh score file, and drives it through the example's commands.
public abstract class GameTest : IDisposable
{
    static GameTest() => Host.Start();

    protected GameTest()
    {
        PlayerLoop.Reset();
        Host.Quit = false;
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        XMLManager.ScoreDB = new ScoreDataBase();
        XMLManager.SaveItem();
        UnityEngine.Random.InitState(7);
        LoadTitle();
    }

    public void Dispose() => Directory.Delete(Application.persistentDataPath, true);

    protected static void LoadTitle()
    {
        SceneManager.LoadScene(0);
        Host.Wait(2 * Host.FrameTime);
    }

    // Every command must run without an error or an unknown name.
    protected static void Do(params string[] commands)
    {
        foreach (var c in commands)
        {
            Assert.Equal("", Host.Do(c));
        }
    }

    protected static void Tap(string button) => Do($"button {button} 1", "wait 0.03", $"button {button} 0");

    protected static string Logged(params string[] commands)
    {
        var log = new StringWriter();
        var error = Console.Error;
        Console.SetError(log);
        try
        {
            Do(commands);
        }
        finally
        {
            Console.SetError(error);
        }
        return log.ToString();
    }

    // Active objects only, as a player sees them.
    protected static T Find<T>(string name) where T : Component =>
        Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name == name);

    protected static string TextOf(string name) => Find<Text>(name).text;

    // A new run; unless it is spawning, the level master goes, so only the test's enemies come.
    protected static Player Battle(bool spawning = false)
    {
        Do("click Start", "wait 0.1");
        if (!spawning)
        {
            Object.Destroy(Object.FindObjectsOfType<LevelMaster>()[0].gameObject);
        }
        Do("wait 0.03");
        return Player.Instance;
    }

    // An enemy that stands still, with hp to spare.
    protected static Enemy Spawn(string name, float x, float y, float hp = 1000)
    {
        var e = Object.Instantiate(Resources.Load<GameObject>("Enemy/" + name)).GetComponent<Enemy>();
        e.transform.position = new Vector3(x, y);
        e.Hp = hp;
        e.MoveSpeed = 0;
        Do("wait 0.03");
        return e;
    }

    protected static void Switch(Player p, string agent)
    {
        p.BuyAgent(agent);
        p.ChangePlayer(agent);
    }
}
