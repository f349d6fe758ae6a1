/*
 * General confirm popup: OpenUI sets the message and button labels, and the caller's OnOK or
 * OnCancel delegate runs when its button is pressed, just before the popup closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class Popup_CommonUI : UISingleBase {

    public delegate void OnOKCallback();
    public delegate void OnCancelCallback();

    Text caution;
    
    public OnOKCallback OnOK;
    public OnCancelCallback OnCancel;

    public Text okText;
    public Text cancelText;
    public Button cancelButton;

    protected override void Awake()
    {
        base.Awake();

        MatchingUIComponent<Text>("caution");

        cancelButton = GetUIComponent<Button>("DisAcceptButton");
        okText = GetUIComponent<Text>("AcceptButton/Text");
        cancelText = GetUIComponent<Text>("DisAcceptButton/Text");
    }
	
	public void OpenUI(string cautionString, bool cancel = true)
	{
		base.OpenUI();

        // Callbacks are cleared on every open, so a caller must assign them after calling OpenUI.
        OnOK = null;
        OnCancel = null;

        caution.text = cautionString;
        // Default labels come from string IDs 1 and 2; the four-argument overload replaces either
        // one only when its string is not null.
        okText.text = Singleton<StringMng>.Instance.GetString(1);
        cancelText.text = Singleton<StringMng>.Instance.GetString(2);

        if (cancel == false)
        {
            cancelButton.gameObject.SetActive(false);
        }
        else
        {
            cancelButton.gameObject.SetActive(true);
        }
	}

    public void OpenUI(string cautionString, bool cancel, string okString, string cancelString)
    {
        this.OpenUI(cautionString, cancel);

        if (okString != null)
        {
            okText.text = okString;
        }

        if (cancelString != null)
        {
            cancelText.text = cancelString;
        }
    }

    public void OnButtonOK()
    {
        // The callback runs before CloseUI, and a null delegate is skipped.
        if (OnOK != null)
        {
            OnOK();
        }

        this.CloseUI();
    }

    public void OnButtonCancel()
    {
        if (OnCancel != null)
        {
            OnCancel();
        }

        this.CloseUI();
    }
}
