/*
 * Keeps one music player alive across scenes, playing the saved track at the saved volume.
 */
using UnityEngine;

public class BGM : MonoBehaviour
{
    public AudioSource AudioSource;

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        AudioSource = GetComponent<AudioSource>();
        var bgm = PlayerPrefs.GetString("BGM", "m_bat_indust_loop");
        AudioSource.clip = Resources.Load<AudioClip>("BGM/" + bgm);
        AudioSource.Play();

        // The count includes this object, so a second copy is destroyed after briefly starting its
        // clip.
        if (FindObjectsOfType<BGM>().Length > 1)
        {
            Destroy(gameObject);
        }
    }

    private void Update()
    {
        AudioSource.volume = PlayerPrefs.GetFloat("BGMVolume", 1);
    }
}
