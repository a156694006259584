using UnityEngine;
using UnityEngine.UI;


public class DevLog : MonoBehaviour 
{
    public TextAsset text;
    public Text Log;
    // Start is called before the first frame update
    void Start()
    {
        // Copies the whole bundled file into the label once, at startup.
        Log.text = text.ToString();
    }
}
