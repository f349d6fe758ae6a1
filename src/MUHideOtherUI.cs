using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// While this UI is open, the other open UIs beside it (the UISingleBase / UIMultiBase objects under the
/// same parent, normally the Canvas) are hidden; they are shown again when it closes.
/// UISingleBase / UIMultiBase call HideOtherUI(true) when the opening is finished and HideOtherUI(false) on close.
/// </summary>
public class MUHideOtherUI : MonoBehaviour
{
    public string[] exceptUI = new string[] { "FadeInOutUI" };     // never hidden (name contains one of these)

    private List<GameObject> listHiddenUI = new List<GameObject>();

    public void HideOtherUI(bool hide)
    {
        if (hide)
        {
            Hide();
        }
        else
        {
            Show();
        }
    }

    private void Hide()
    {
        Transform parent = transform.parent;
        if (parent == null)
            return;

        for (int i = 0; i < parent.childCount; ++i)
        {
            GameObject other = parent.GetChild(i).gameObject;
            if (other == gameObject)
                continue;
            if (!other.activeSelf)
                continue;
            if (IsExcepted(other))
                continue;
            if (other.GetComponent<UISingleBase>() == null && other.GetComponent<UIMultiBase>() == null)
                continue;
            if (listHiddenUI.Contains(other))
                continue;

            listHiddenUI.Add(other);
        }

        foreach (GameObject other in listHiddenUI)
        {
            if (other != null)
                other.SetActive(false);
        }
    }

    private void Show()
    {
        List<GameObject> listShow = new List<GameObject>(listHiddenUI);
        listHiddenUI.Clear();

        foreach (GameObject other in listShow)
        {
            if (other != null)
                other.SetActive(true);
        }
    }

    private bool IsExcepted(GameObject other)
    {
        if (exceptUI == null)
            return false;

        foreach (string name in exceptUI)
        {
            if (!string.IsNullOrEmpty(name) && other.name.Contains(name))
                return true;
        }
        return false;
    }
}
