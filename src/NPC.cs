using UnityEngine;
using UnityEngine.Events;

public class NPC : MonoBehaviour
{
    public SpriteRenderer model;
    // What the scene wires this NPC to, run when the Doctor presses Fire1 beside it.
    public UnityEvent Event = new UnityEvent();

    public void E()
    {
        Event.Invoke();
    }
}
