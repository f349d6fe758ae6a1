/*
 * A camera mode with only base behaviour, used by GCamera.SetEmptyCamera.
 */
using UnityEngine;

public class GEmptyCamera : GCameraBase {
}
