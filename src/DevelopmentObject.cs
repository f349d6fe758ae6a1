using UnityEngine;

/// <summary>
/// 액터에 붙여 만든 객체 표시 (CreateActor 가 다시 만들 때 지운다).
/// </summary>
public class DevelopmentObject : MonoBehaviour
{
}
