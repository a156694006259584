/*
 * Saves the player's run to ES3 on demand and, in a battle scene started with isContinue set,
 * restores it one frame after start. Awake publishes the instance for other code, and the flag is
 * cleared so that only that one load restores.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SaveManager : MonoBehaviour
{
    public static SaveManager instance;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        if (LoadMain.isContinue)
        {
            LoadMain.isContinue = false;
            StartCoroutine(LoadGame());
        }
    }

    public void SaveGame()
    {
        var p = Player.Instance;
        // Each ES3.Save reads and rewrites the whole file, so these seven keys cost seven writes.
        ES3.Save("score", p.score);
        ES3.Save("Killcount", p.Killcount);
        ES3.Save("isCheat", p.isCheat);
        ES3.Save("OwnAgent", p.OwnAgent);
        ES3.Save("OwnItems", p.OwnItems);
        ES3.Save("CurrentName", p.CurrentName);
        ES3.Save("StatusSave", p.StatusSave);
    }

    private IEnumerator LoadGame()
    {
        // One frame, so that the Player has built its roster in its Start.
        yield return null;
        var p = Player.Instance;
        p.score = ES3.Load<float>("score");
        p.Killcount = ES3.Load<int>("Killcount");
        p.isCheat = ES3.Load<bool>("isCheat");
        p.OwnAgent = ES3.Load<List<string>>("OwnAgent");
        p.OwnItems = ES3.Load<List<string>>("OwnItems");
        foreach (var s in ES3.Load<Dictionary<string, Player.PlayerStatus>>("StatusSave"))
        {
            // Only hp and mp are copied, into entries the Player has already built.
            p.StatusSave[s.Key].hp = s.Value.hp;
            p.StatusSave[s.Key].mp = s.Value.mp;
        }
        p.FreshModel(ES3.Load<string>("CurrentName"));
    }
}
