using UnityEngine.UI;
using UnityEngine;
public class ToggleButton : MonoBehaviour
{
    public GameObject ToggleTarget;
    void Start()
    {
        // Uses the GameObject.Toggle extension from Utils; needs a Button on this object.
        GetComponent<Button>().onClick.AddListener(() => { ToggleTarget.Toggle(); });
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
