/*
 * Plays clips from the attached AudioSource once, on Start, in one of three modes picked in
 * priority order: Loop first, then isSeqence, otherwise one random clip. Loop mode replays only
 * the first clip every Interval seconds for about LifeSpan seconds. Sequence mode plays every clip
 * in list order, waiting per clip either its matching Time entry or the clip's own length.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 音效控制脚本
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SFX : MonoBehaviour
{
    // 在Unity里填入一串音效剪辑，随机挑选一个来播放
    // randomize the audio clip's pitch
    public List<AudioClip> clips = new List<AudioClip>();
    public List<float> Time = new List<float>();
    public float LifeSpan = 5;
    public bool isSeqence = false;
    public bool RandomPitch = true;
    public float Interval = 0;
    public bool Loop = false;

    void Start()
    {
        AudioSource audio = GetComponent<AudioSource>();
        if (Loop)
        {
            StartCoroutine(LoopCo(audio));
            return;
        }
        if (isSeqence)
        {
            StartCoroutine(Seq(audio));
            return;
        }
        // The int overload excludes the upper bound, so index runs from 0 to clips.Count - 1.
        int index = Random.Range(0, clips.Count);
        audio.clip = clips[index];
        if (RandomPitch)
            audio.pitch = Random.Range(0.9f, 1.1f);
        audio.Play();
    }
    System.Collections.IEnumerator LoopCo(AudioSource audio)
    {
        // The count is fractional and the loop runs while it stays positive. For example, LifeSpan
        // 5 and Interval 2 give 2.5, so the clip plays at 2.5, 1.5 and 0.5, three plays in all.
        float count = LifeSpan / Interval;
        audio.clip = clips[0];
        while (count > 0)
        {
            audio.Play();
            yield return new WaitForSeconds(Interval);
            count--;
        }
    }

    System.Collections.IEnumerator Seq(AudioSource audio)
    {
        for (int i = 0; i < clips.Count; i++)
        {
            audio.clip = clips[i];
            audio.Play();
            // A non-empty Time list is indexed with the same i as clips, so it needs one entry per
            // clip.
            if (Time.Count > 0)
            {
                yield return new WaitForSeconds(Time[i]);
            }
            else
            {
                yield return new WaitForSeconds(clips[i].length);
            }
        }
    }
    void Update()
    {

    }
}
