using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 스토리 월드맵.
/// </summary>
public class Worldmap_Board : UISingleBase
{
}
