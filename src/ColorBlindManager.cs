using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class ColorBlindManager : MonoBehaviour
{
    public float V;
    public PostProcessVolume Volume;
    public AudioListener AudioListener;
    public GameObject CameraParticles;
    // Start is called before the first frame update
    void Start()
    {
        Volume = GetComponent<PostProcessVolume>();
        AudioListener = GetComponent<AudioListener>();
    }
    void Update()
    {
        // A missing "Volume" key reads as 0, muting audio until a value is saved.
        V = PlayerPrefs.GetFloat("Volume"); //Volume
        AudioListener.volume = V;
        // Post-processing needs Quality above 1; particles need only above 0.
        Volume.enabled = PlayerPrefs.GetFloat("Quality") > 1; //Quality
        CameraParticles.SetActive(PlayerPrefs.GetFloat("Quality") > 0);
        
        

    }
    public static void Toggle(GameObject go) // this is to toggle things
    {
        go.SetActive(!go.activeSelf);
    }
}
