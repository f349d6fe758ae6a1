/*
 * Exit confirmation dialog: the exit button quits the application and the cancel button closes the
 * dialog immediately.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenu_ExitGame : UISingleBase
{
    private Button button_Cancel;
    private Button button_Exit;

    private Text text_Cancel;
    private Text text_OK;
    private Text text_Message;


    protected override void Awake()
    {
        base.Awake();

        // Each name passed here is also the name of a field declared above.
        this.MatchingUIComponent<Button>("button_Cancel");
        this.MatchingUIComponent<Button>("button_Exit");

        this.MatchingUIComponent<Text>("text_Cancel");
        this.MatchingUIComponent<Text>("text_OK");
        this.MatchingUIComponent<Text>("text_Message");
    }

    public void OpenUI()
    {
        base.OpenUI();
    }

    protected override void Start()
    {
        base.Start();

        // Listeners are added in Start, after Awake has run the component lookups.
        this.button_Exit.onClick.AddListener(EnterExit);
        this.button_Cancel.onClick.AddListener(OnClose);
    }

    void EnterExit()
    {
        Application.Quit();
    }

    void OnClose()
    {
        this.CloseUI(0.0f);
    }
}
