// Small working replacement for Easy Save 3 (ES3), written from the game's calls: one save file
// under Application.persistentDataPath holding each key's value as JSON, written on each save.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public static class ES3
{
    static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true };

    static string FilePath => Path.Combine(Application.persistentDataPath, "SaveFile.es3");

    static Dictionary<string, JsonElement> Read() => FileExists()
        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
        : new Dictionary<string, JsonElement>();

    public static bool FileExists() => File.Exists(FilePath);

    public static void DeleteFile() => File.Delete(FilePath);

    public static void Save<T>(string key, T value)
    {
        var data = Read();
        data[key] = JsonSerializer.SerializeToElement(value, json);
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(FilePath, JsonSerializer.Serialize(data));
    }

    public static T Load<T>(string key) => Read()[key].Deserialize<T>(json);
}
