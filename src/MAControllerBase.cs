using UnityEngine;

/// <summary>
/// Base of controllers
/// </summary>
public class MAControllerBase : MonoBehaviourEx {
}
