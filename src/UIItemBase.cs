/*
 * Gives list items two protected helpers that pass the item itself to UIMng's component matching
 * and lookup by field name, with throwException true by default.
 */
using UnityEngine;

/// <summary>
/// ScrollViewContent 에 들어가는 목록 아이템의 기본.
/// </summary>
public class UIItemBase : MonoBehaviourEx
{
    protected bool MatchingUIComponent<T>(string fieldName, bool throwException = true) where T : Component
    {
        return UIMng.MatchingUIComponent<T>(this, fieldName, throwException);
    }

    protected T GetUIComponent<T>(string fieldName, bool throwException = true) where T : Component
    {
        return UIMng.GetUIComponent<T>(this, fieldName, throwException);
    }
}
