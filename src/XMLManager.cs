/*
 * Keeps scores in the static ScoreDB and persists them as XML at StreamingAssets/XML/Score.xml
 * under Application.dataPath. AddScore appends a record and rewrites the whole file, while
 * LoadItem replaces ScoreDB with the file's contents. LoadItem therefore needs to run before
 * AddScore, or records already on disk are overwritten by the in-memory list alone.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Xml.Serialization;

[ExecuteInEditMode]
public class XMLManager
{

    public static ScoreDataBase ScoreDB = new ScoreDataBase();

    #region 保存
    public static void SaveItem()
    {
        XmlSerializer SerializeItem = new XmlSerializer(typeof(ScoreDataBase)); //实例化类型序列化器类,XmlSerializer是一个把XML文件转换成各种不同类型的加载器
        var path = Application.dataPath + "/StreamingAssets/XML/Score.xml";  //文件路径
        // FileMode.Create truncates an existing file, so each save replaces the file's entire
        // contents.
        var fileStream = new FileStream(path, FileMode.Create); //开启文件流
        SerializeItem.Serialize(fileStream, ScoreDB);   //该方法保存XML文件

        fileStream.Close(); //关闭文件流
    }
    #endregion
    #region 读取
    public static void LoadItem()
    {
        XmlSerializer serialize = new XmlSerializer(typeof(ScoreDataBase));
        var path = Application.dataPath + "/StreamingAssets/XML/Score.xml";
        // FileMode.Open throws if the file does not exist yet.
        using var fileStream = new FileStream(path, FileMode.Open);
        // DTD processing is prohibited and no resolver is set, so external references are not
        // fetched while reading.
        var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
        using (var reader = XmlReader.Create(fileStream, settings))
        {
            ScoreDB = serialize.Deserialize(reader) as ScoreDataBase;
        }
        fileStream.Close();
    }
    #endregion
    public static void AddScore(ScoreInfo scoreInfo)
    {
        ScoreDB.ScoreList.Add(scoreInfo);
        SaveItem();
    }
}
[Serializable]
public class ScoreInfo
	{
    public int Score;
    public int KillCount;
    public string Time;
}
[Serializable]
public class ScoreDataBase
{
    /// <summary>
    /// The list is serialized under an element named "Score".
    /// </summary>
    [XmlArray("Score")]
    public List<ScoreInfo> ScoreList = new List<ScoreInfo>();  //存储成绩信息的类
}
