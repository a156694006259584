/*
 * Shows the cursor image only while the ShowCursor preference is nonzero; a missing key reads as
 * zero.
 */
using UnityEngine;

public class Cursor : MonoBehaviour
{
    public Canvas parentCanvas;
    public UnityEngine.UI.Image image;

    void Start()
    {
        image.enabled = false;
    }

    void Update()
    {
        image.enabled = PlayerPrefs.GetInt("ShowCursor") == 0 ? false : true;
    }
}
