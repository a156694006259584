/*
 * Title screen button handlers: load build-index scene 1, quit, open an external profile page, or
 * flip an object's active state.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
public class TitleButton : MonoBehaviour
{
    public void StartGame()
    {
        SceneManager.LoadScene(1);
    }
    public void Exit()
    {
        Application.Quit();
    }
    public void WeiBo()
    {
        Application.OpenURL("https://weibo.example/profile");
    }
    public void Toggle(GameObject go)
    {
        go.SetActive(!go.activeSelf);
    }
}
