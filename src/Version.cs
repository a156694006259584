using UnityEngine;
using UnityEngine.UI;
public class Version : MonoBehaviour
{
    void Start()
    {
        // Application.version is the product version set in the player settings.
        GetComponent<Text>().text = "版本号："+Application.version;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
