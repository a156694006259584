/*
 * Binds the settings sliders and toggles to PlayerPrefs. Start seeds defaults for missing keys,
 * copies the stored values into the controls, and only then registers listeners that write each
 * change back. Toggle shows or hides a panel and freezes scaled game time while it is visible.
 */
using UnityEngine.UI;
using UnityEngine;
public class Title : MonoBehaviour
{
    public Slider Volume;
    public Slider Quality;
    public Slider BGMVolume;

    public Toggle ShowCursor;
    public Toggle PiaoZi;
    // Start is called before the first frame update
    void Start()
    {
        //设置初始化状态参数
        if (!PlayerPrefs.HasKey("ShowCursor"))
        {
            PlayerPrefs.SetInt("ShowCursor", 0);
        }
        if (!PlayerPrefs.HasKey("Volume"))
        {
            PlayerPrefs.SetFloat("Volume", 0.5f);
        }
        if (!PlayerPrefs.HasKey("Quality"))
        {
            PlayerPrefs.SetFloat("Quality", 3);
        }
        // Values are assigned before any listener is added, so loading them does not trigger a
        // write back to PlayerPrefs.
        Volume.value = PlayerPrefs.GetFloat("Volume");
        ShowCursor.isOn = PlayerPrefs.GetInt("ShowCursor") == 0 ? false : true;
        // PiaoZi and BGMVolume are not seeded above. GetInt falls back to 0, so PiaoZi starts off,
        // and BGMVolume starts at the explicit default of 1.
        PiaoZi.isOn = PlayerPrefs.GetInt("PiaoZi") == 0 ? false : true;
        BGMVolume.value = PlayerPrefs.GetFloat("BGMVolume", 1);
        Quality.value = PlayerPrefs.GetFloat("Quality");

         //每个滑块和开关的回调
        Volume.onValueChanged.AddListener((v) =>
        {
            PlayerPrefs.SetFloat("Volume", v);
        });
        ShowCursor.onValueChanged.AddListener((v) =>
        {
            PlayerPrefs.SetInt("ShowCursor", v ? 1 : 0);
        });

        PiaoZi.onValueChanged.AddListener((v) =>
        {
            PlayerPrefs.SetInt("PiaoZi", v ? 1 : 0);
        });

        BGMVolume.onValueChanged.AddListener((v) =>
        {
            PlayerPrefs.SetFloat("BGMVolume", v);
        });
        Quality.onValueChanged.AddListener((v) =>
        {
            PlayerPrefs.SetFloat("Quality", v);
            // The float is truncated to a quality index, so a value of 2.7 would select level 2.
            QualitySettings.SetQualityLevel((int)v, false);
        });
    }
    // Update is called once per frame
    void Update()
    {

    }
    public void Toggle(GameObject go)
    {
        go.SetActive(!go.activeSelf);
        if (go.activeSelf)
        {
            // A timeScale of 0 stops scaled time while the panel is open. Hiding the panel
            // restores normal speed at 1.
            Time.timeScale = 0;
        }
        else { Time.timeScale = 1; }
    }
}
