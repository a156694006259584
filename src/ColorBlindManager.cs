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
        // Missing keys read as Title's first-run defaults, so audio isn't muted before a value is
        // saved.
        V = PlayerPrefs.GetFloat("Volume", 0.5f); //Volume
        AudioListener.volume = V;
        // Post-processing needs Quality above 1; particles need only above 0.
        Volume.enabled = PlayerPrefs.GetFloat("Quality", 3) > 1; //Quality
        CameraParticles.SetActive(PlayerPrefs.GetFloat("Quality", 3) > 0);
        
        

    }
    public static void Toggle(GameObject go) // this is to toggle things
    {
        go.SetActive(!go.activeSelf);
    }
}
