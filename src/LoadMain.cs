using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadMain : MonoBehaviour
{
    // Marks the battle scene about to load as a continued run, for SaveManager to restore.
    public static bool isContinue;

    public void Continue()
    {
        isContinue = true;
        SceneManager.LoadScene(1);
    }
}
