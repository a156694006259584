/*
 * Acts as the single-instance spawner for floating combat text, with instance assigned only in
 * Start. DMG converts a world position into parent canvas space, places a damage number there, and
 * drifts it by a random offset while fading over DMGTime. Miss, Text and Hit spawn prefabs under
 * this object that destroy themselves.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PiaoZi : MonoBehaviour
{
    public static PiaoZi instance;
    public Canvas parentCanvas;
    public GameObject MissPrefab;
    public GameObject HitPrefab;
    public GameObject DMGPrefab;
    public float DMGminHeight;
    public float DMGmaxHeight;
    public float DMGminWidth;
    public float DMGmaxWidth;
    public float DMGTime;
    private void Start()
    {
        instance = this;
    }

    public void DMG(float dmg, Vector3 pos, bool isMagic)
    {
        // Damage numbers are opt-in: with no stored setting, show is 0 and nothing appears.
        var show = PlayerPrefs.GetInt("PiaoZi",0);
        if(show == 0)
        {
            return;
        }

        var go = Instantiate(DMGPrefab, transform);
        var txt = go.GetComponentInChildren<Text>();
        // f0 rounds to a whole number, so 12.6 shows as 13. Magic damage is blue and physical red.
        txt.text = string.Format("{0:f0}", dmg);
        txt.color = isMagic ? Color.blue : Color.red;

        var screenpos = Camera.main.WorldToScreenPoint(pos);

        // Converts the world point to the screen, then to the canvas's local space, then back to a
        // world position for placement.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(parentCanvas.transform as RectTransform, screenpos, parentCanvas.worldCamera, out Vector2 localPos);

        go.transform.position = parentCanvas.transform.TransformPoint(localPos);
        Debug.Log(localPos);
        Debug.Log("----------------");
        // The drift target adds a random width and height offset to the canvas-local point,
        // keeping this object's z.
        var pos1 = (new Vector3(localPos.x, localPos.y, transform.position.z) + new Vector3(Random.Range(DMGminWidth, DMGmaxWidth), Random.Range(DMGminHeight, DMGmaxHeight), 0));
        Debug.Log(pos1);
        go.transform.DOLocalMove(pos1, DMGTime);
        go.GetComponent<CanvasGroup>().DOFade(0f, DMGTime);
        // The number is destroyed after one second whatever DMGTime is.
        Destroy(go.gameObject, 1f);
    }

    public void Miss()
    {
        var go = Instantiate(MissPrefab, transform);
        Destroy(go.gameObject, 5f);
    }

    public void Text(string text)
    {
        // Reuses the miss prefab, replacing its label with the given text.
        var go = Instantiate(MissPrefab, transform);
        var txt = go.GetComponentInChildren<Text>();

        txt.text = text;

        Destroy(go.gameObject, 5f);
    }

    public void Hit()
    {
        var go = Instantiate(HitPrefab, transform);
        Destroy(go.gameObject, 1f);
    }
}
