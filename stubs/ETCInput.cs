// Small working replacement for Easy Touch Controls' ETCInput: the on-screen stick (Horizontal,
// Vertical) and buttons (Fire1, Fire2, Dodge) read the stand-in's input device, which the host sets.
using UnityEngine;

public static class ETCInput
{
    public static float GetAxis(string axisName) => Input.GetAxis(axisName);

    public static bool GetButton(string buttonName) => Input.GetButton(buttonName);

    public static bool GetButtonDown(string buttonName) => Input.GetButtonDown(buttonName);

    public static bool GetButtonUp(string buttonName) => Input.GetButtonUp(buttonName);
}
