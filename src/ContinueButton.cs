using UnityEngine;

public class ContinueButton : MonoBehaviour
{
    public UnityEngine.UI.Button Button;

    // Start is called before the first frame update
    void Start()
    {
        // Drops any inspector-wired handlers so Continue is the only click action.
        Button.onClick.RemoveAllListeners();
        Button.onClick.AddListener(() =>
        {
            GameObject.Find("Loading").GetComponent<LoadMain>().Continue();
        });

        Button.interactable = ES3.FileExists();
    }
}
