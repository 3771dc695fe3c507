// Stand-in for Unity's Standard Assets: the cross-platform input manager (sharing the host-set state of
// UnityEngine.Input) and the ColorCorrectionCurves image effect (a component that is only enabled or not).
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        public static float GetAxis(string name) { return Input.GetAxis(name); }
        public static bool GetButton(string name) { return Input.GetButton(name); }
        public static bool GetButtonDown(string name) { return Input.GetButtonDown(name); }
        public static void SetAxis(string name, float value) { Input.SetAxis(name, value); }
        public static void SetButtonDown(string name) { Input.SetButtonDown(name); }
    }
}

namespace UnityStandardAssets.ImageEffects
{
    public class ColorCorrectionCurves : MonoBehaviour { }
}
