/*
 * Confirmation window that MainMenu_Option opens when the chosen language differs from the stored
 * one. It shows message 700080; OK quits the application and Cancel only closes the window.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenu_Language : UISingleBase
{
    string Language = "Language";
    string LANGUAGE_KOREA = "Korean";
    string LANGUAGE_ENGLISH = "English";

    Text text_Message;
    Button button_Ok;
    Button button_Cancel;

    void Awake()
    {
        base.Awake();

        MatchingUIComponent<Text>("text_Message");
        MatchingUIComponent<Button>("button_Ok");
        MatchingUIComponent<Button>("button_Cancel");
    }

    public override void OpenUI()
    {
        base.OpenUI();

        text_Message.text = Singleton<StringMng>.Instance.GetString(700080);
    }

    public void ButtonOk()
    {
        Application.Quit();
    }

    public void ButtonCancel()
    {
        CloseUI(0);
    }
}
