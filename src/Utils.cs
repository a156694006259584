/*
 * Static helpers for finding config assets by name in Resources folders, playing a one-shot sound
 * on a temporary object, and spawning effect prefabs with optional timed destruction. Toggle is an
 * extension method, called as go.Toggle().
 */
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering.PostProcessing;
using DG.Tweening;
public static class Utils
{
    public static PlayerConfig GetPlayerConfig(string name)
    {
        // Every asset in the folder is loaded on each call. The loop keeps the last match, so a
        // later duplicate name wins, and the result is null when nothing matches.
        PlayerConfig[] ps = Resources.LoadAll<PlayerConfig>("PlayerConfig/");
        PlayerConfig config = null;
        foreach (PlayerConfig p in ps)
        {
            if (p.name == name)
            {
                config = p;
            }
        }
        return config;
    }
    public static ItemConfig GetItemConfig(string name)
    {
        ItemConfig[]  ps = Resources.LoadAll<ItemConfig>("ItemConfig/");
        ItemConfig config = null;
        foreach (ItemConfig p in ps)
        {
            if (p.name == name)
            {
                config = p;
            }
        }
        return config;
    }
    public static void Audio(string path)
    {
        // A null path is turned into an empty string before loading.
        AudioClip clip = Resources.Load<AudioClip>(path ?? "");
        if (clip == null)
        {
            Debug.LogError("音效" + path + "不存在！");
            return;
        }
        // A new GameObject is created per call and destroyed once clip.length seconds have passed,
        // which matches the playback length at normal pitch.
        GameObject ao = new GameObject();
        AudioSource audioSource = ao.AddComponent<AudioSource>();
        audioSource.clip = clip;
        audioSource.Play();
        GameObject.Destroy(ao, clip.length);
    }
    public static void AddEffect(string name, Vector3 pos, float time = -1)
    {
        GameObject prefab = Resources.Load<GameObject>("Effect/" + name);
        if (prefab == null)
        {
            Debug.LogError("特效" + name + "不存在！");
            return;
        }
        // Resolves the prefab by name, then delegates to the GameObject overload; nothing is
        // returned to the caller.
        AddEffect(prefab, pos, time);
    }
    public static GameObject AddEffect(string name, Transform parent, float time = -1)
    {
        GameObject prefab = Resources.Load<GameObject>("Effect/" + name);
        if (prefab == null)
        {
            Debug.LogError("特效" + name + "不存在！");
            return null;
        }
        // The effect spawns at the parent's position with the prefab's own rotation, then is
        // parented so it follows the parent afterward.
        GameObject p = GameObject.Instantiate(prefab, parent.position, prefab.transform.rotation);
        // A time of -1 means the effect is kept. Any other value, even 0, schedules its
        // destruction.
        if (time != -1)
        {
            GameObject.Destroy(p, time);
        }
        p.transform.SetParent(parent);
        return p;
    }
    public static void AddEffect(GameObject go, Vector3 pos, float time = -1)
    {
        GameObject p = GameObject.Instantiate(go, pos, go.transform.rotation);
        if (time != -1)
        {
            GameObject.Destroy(p, time);
        }
    }
    public static void Toggle(this GameObject go)
    {
        go.SetActive(!go.activeSelf);
    }
}
