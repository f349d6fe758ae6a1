/*
 * Holds one signal's values. Scale starts at Vector3.one and both strings start empty, so unset
 * fields give unit scale and empty names, not zero or null.
 */
using UnityEngine;

/// <summary>
/// 이펙트 프리팹 생성.
/// </summary>
public class GameObjectSignal : ISignalStructure
{
    public GameObject prefabObject;
    public GameObject guardPerfectObject;
    public GameObject criticalHitObject;
    public bool canDuplicate;
    public Vector3 offset;
    public Vector3 rotate;
    public Vector3 scale = Vector3.one;
    public string parentBone = string.Empty;
    public string maintenanceAction = string.Empty;
}
