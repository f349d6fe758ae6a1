using UnityEngine;

namespace Global
{
    /// <summary>
    /// Math helpers (namespace Global, imported by GCamera and GCameraBase).
    /// </summary>
    public static class MathEx
    {
        private const float REFERENCE_FPS = 60f;

        /// <summary>
        /// Turns a per-frame blend factor (0..1, meant for 60 fps) into this frame's factor, so that
        /// Vector3.Lerp(current, target, GetVelocityFactor(f)) moves at the same speed at any frame rate.
        /// 1 stays 1 (snap to the target), 0 stays 0 (no pull).
        /// </summary>
        public static float GetVelocityFactor(float factor)
        {
            factor = Mathf.Clamp01(factor);
            if (factor >= 1f)
                return 1f;
            if (factor <= 0f)
                return 0f;

            float frames = Time.deltaTime * REFERENCE_FPS;
            if (frames <= 0f)
                return 0f;

            return Mathf.Clamp01(1f - Mathf.Pow(1f - factor, frames));
        }
    }
}
