// Stand-in for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects): camera
// components that keep their settings; nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class MotionBlur : MonoBehaviour
    {
        public float blurAmount = 0.8f;
        public bool extraBlur;
    }

    public class ColorCorrectionCurves : MonoBehaviour
    {
        public float saturation = 1f;
    }

    public class Grayscale : MonoBehaviour
    {
        public float rampOffset;
    }
}
