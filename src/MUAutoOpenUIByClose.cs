using UnityEngine;

/// <summary>
/// Opens another UI (openUIName, the name of a UI under the Canvas) when this UI has closed.
/// UISingleBase calls Doing() at the end of its close.
/// </summary>
public class MUAutoOpenUIByClose : MonoBehaviour
{
    public string openUIName = string.Empty;

    public void Doing()
    {
        if (string.IsNullOrEmpty(openUIName))
            return;

        if (!Singleton<UIMng>.isInitialized)
            return;

        GameObject go = Singleton<UIMng>.Instance.FindUI(openUIName);
        if (go == null)
        {
            Debug.LogWarning(string.Format("MUAutoOpenUIByClose: UI {0} not found", openUIName));
            return;
        }

        UISingleBase singleUI = go.GetComponent<UISingleBase>();
        if (singleUI != null)
        {
            singleUI.OpenUI();
            return;
        }

        UIMultiBase multiUI = go.GetComponent<UIMultiBase>();
        if (multiUI != null)
        {
            multiUI.OpenUI();
            return;
        }

        go.SetActive(true);
    }
}
