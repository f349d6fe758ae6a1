/*
 * Checks on Android whether the main expansion (OBB) file is present and offers to download it if
 * not. Init closes the screen at once when not on Android or when the main file is found.
 * Otherwise it shows the download button, or, when the downloader cannot run or storage is
 * unavailable, a message and an exit button. DownloadOBB starts the fetch and closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class OBBDownloadUI : UISingleBase
{
    private Text text_Message;
    private Button button_Download;
    private Button button_Exit;

    protected override void Awake()
    {
        base.Awake();

        MatchingUIComponent("text_Message", out text_Message, true);
        MatchingUIComponent("button_Download", out button_Download, true);
        MatchingUIComponent("button_Exit", out button_Exit, true);
    }

    public override void OpenUI()
    {
        base.OpenUI();

        button_Download.gameObject.SetActive(true);
        button_Exit.gameObject.SetActive(false);
    }

    public void Init()
    {
		// When not on Android, the check is skipped entirely.
		if ( Application.platform != RuntimePlatform.Android ) {	
			CloseUI();
			return;
		}
        if (!GooglePlayDownloader.RunningOnAndroid())
        {
            text_Message.text = "Use GooglePlayDownloader only on Android device!";

            button_Download.gameObject.SetActive(false);
            button_Exit.gameObject.SetActive(true);
            
        }
        else
        {
            string expPath = GooglePlayDownloader.GetExpansionFilePath();

            if (expPath == null)
            {
                text_Message.text = "External storage is not available!";

                button_Download.gameObject.SetActive(false);
                button_Exit.gameObject.SetActive(true);
            }
            else
            {
                string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);

                // A null main path means the file is missing, so the download button is offered.
                if (mainPath == null)
                {
                    button_Download.gameObject.SetActive(true);
                    button_Exit.gameObject.SetActive(false);
                }
                else
                {
                    CloseUI();
                }
            }
        }
    }

    public void DownloadOBB()
    {
        GooglePlayDownloader.FetchOBB();

        CloseUI();
    }

    public void ExitGame()
    {
        Application.Quit();
    }
}
