/*
 * Loads saved score records and writes one line per record, with time, score and kill count, into
 * a UI Text.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class HighScore : MonoBehaviour
{
    public Text Log;

    private void Start()
    {
        XMLManager.LoadItem();
        var str = new StringBuilder();
        foreach (var s in XMLManager.ScoreDB.ScoreList)
        {
            str.Append(string.Format("||{0}|| 龙门币：{1} 杀敌数：{2}\n",s.Time, s.Score, s.KillCount));
        }

        Log.text = str.ToString();
    }
}
