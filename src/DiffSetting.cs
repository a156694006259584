/*
 * Binds a difficulty slider to saved preferences, derives a second scaling value from its position
 * and relabels it every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class DiffSetting : MonoBehaviour
{
    public Text DiffText;
    public Slider Diffculty;
    // Start is called before the first frame update
    void Start()
    {
        Diffculty.value = PlayerPrefs.GetFloat("Diffculty");

        // Seeds the derived value on a first run, since the listener writes it only when the
        // slider moves.
        if (!PlayerPrefs.HasKey("MathDiffculty"))
        {
            PlayerPrefs.SetFloat("MathDiffculty", 0.3f);
        }

        Diffculty.onValueChanged.AddListener(v =>
        {
            PlayerPrefs.SetFloat("Diffculty", v);
            // For v = 2 this gives 0.3 + 1.8 * 0.4 = 1.02, and v = 5 gives 2.1.
            PlayerPrefs.SetFloat("MathDiffculty", 0.3f + 1.8f * (v / 5));
        });
    }

    // Update is called once per frame
    void Update()
    {
        var t = "";

        // A non-whole slider value matches no case and leaves the label suffix empty.
        switch (Diffculty.value)
        {
            case 0:
                t = "0理智博士";
                break;

            case 1:
                t = "失忆博士";
                break;

            case 2:
                t = "博士";
                break;

            case 3:
                t = "老练博士";
                break;

            case 4:
                t = "历战博士";
                break;

            case 5:
                t = "巴别塔恶灵";
                break;
        }

        DiffText.text = "难度：" + t;
    }
}
