/*
 * Spawns enemies over time. Start gathers spawn points from SpawnSLot's children and runs ThinkP.
 * Every Interval seconds, ThinkP advances Timer, sets Diffculty to elapsed minutes and, with
 * chance Rate, spawns the prefab named by GetEName. AddEnemey scales the new enemy's Hp by a
 * stored difficulty setting. StartLevel and Think instead spawn a fixed list from UXInfos.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class LevelMaster : MonoBehaviour
{
    /// <summary>
    /// One scripted spawn: the prefab, the delay after the previous entry, and the side of the
    /// player it appears on.
    /// </summary>
    [Serializable]
    public struct UXInfo
    {
        public GameObject Enemy;
        public float Delay;
        public bool isFlip;
    }

    public List<UXInfo> UXInfos = new List<UXInfo>();
    private List<Vector3> SpawnPos = new List<Vector3>();

    public int Wave = 0;
    [Header("参数")]
    public float Interval = 0.25f;

    public float Rate = 0.5f;
    public float UpgradeRate = 0.2f;
    public GameObject Player;
    public Transform SpawnSLot;
    public GameObject TestEnemey;

    [Header("Debug")]
    public float Timer = 0f;

    public float Diffculty = 0f;
    private int Counter = 0;

	// Use this for initialization
	void Start () {
        Player = GameObject.FindWithTag("Player");

        // Enumerating a Transform yields its direct children. AddEnemey picks among these, so
        // SpawnSLot needs at least one child.
        foreach(Transform t in SpawnSLot)
        {
            SpawnPos.Add(t.position);
        }

        StartProcedualLevel();
	}

    private void GMInit()
    {
        var p = Player.GetComponent<Player>();
        // After one second, buys every agent listed in StatusSave and switches the player to
        // GMMode.
        p.DelayAction(1f, () => {
            foreach (var s in p.StatusSave)
            {
                p.BuyAgent(s.Key);
            }
            p.GMMode = true;
        });
    }
	
    IEnumerator Think(UXInfo info,float time)
    {
        yield return new WaitForSeconds(time);
        var go = Instantiate(info.Enemy);
        // Appears 10 units right of the player when flipped, left otherwise, at y = 0.
        go.transform.position = info.isFlip ? new Vector3(Player.transform.position.x + 10f, 0, 0) : new Vector3(Player.transform.position.x - 10f, 0, 0);
        go.GetComponent<Enemy>().Flip = info.isFlip;
    }

    private void AddEnemey(string EName)
    {
        var prefab = Resources.Load<GameObject>("Enemy/"+EName);
        Debug.Log(EName);
        var go = Instantiate(prefab);
        var IdxPos = UnityEngine.Random.Range(0,SpawnPos.Count);
        go.transform.position = SpawnPos[IdxPos];
        var e = go.GetComponent<Enemy>();
        var diffcult = PlayerPrefs.GetFloat("MathDiffculty", 0.3f);
        // This runs before the enemy's Start, so HpMax and score use the scaled Hp. With no stored
        // setting, the factor is 0.3, so Hp 100 becomes 30.
        e.Hp *= diffcult;
        Counter++;
    }

    private void StartLevel()
    {
        float time = 0f;
        foreach(UXInfo u in UXInfos)
        {
            // Delays are cumulative: 1, 2 and 0.5 spawn at 1, 3 and 3.5 seconds.
            time += u.Delay;
            StartCoroutine(Think(u,time));
        }
    }

    private void StartProcedualLevel()
    {
        StartCoroutine(ThinkP());
    }

    private bool R(float Rate)
    {
        return UnityEngine.Random.Range(0f, 1f) < Rate;
    }

    IEnumerator ThinkP()
    {
        while (true)
        {
            yield return new WaitForSeconds(Interval);
            Timer += Interval;
            Diffculty = Timer / 60f;

            // With Interval 0.25 and Rate 0.5, this averages two spawns per second.
            if (R(Rate))
            {
                AddEnemey(GetEName());
            }
        }
    }

    private string GetEName()
    {
        string Name = "";
        // The level is the truncated number of minutes plus one, capped at 7. At Diffculty 1.5,
        // names come from tiers 1–2, or tier 3 on the 10% roll, which goes one tier above the
        // current range.
        int level = (int)Diffculty;
        level += 1;
        if (level >= 7)
            level = 7;

        if (R(0.1f))
        {
            Name = (level + 1).ToString();
        }
        else
        {
            // The integer Range excludes its upper bound, hence level + 1.
            Name = UnityEngine.Random.Range(1, level + 1).ToString();
        }
        if (R(UpgradeRate))
        {
            Name += "2";//重载
        }
        else
        {
            Name += "1";
        }
        Debug.Log("EName:" + Name);
        return Name;
    }

	// Update is called once per frame
	void Update () {
		
	}
}
