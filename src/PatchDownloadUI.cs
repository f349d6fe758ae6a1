/*
 * Shows patch download progress: UpdateValue, given the source address, the file name and a 0 to 1
 * ratio, refreshes both labels and the bar's fill.
 */
using UnityEngine;
using UnityEngine.UI;

public class PatchDownloadUI : UISingleBase 
{
    Text locationLabel;
    Text downloadNameLabel;
    Image progressBar;

    protected override void Awake()
    {
        base.Awake();

        MatchingUIComponent<Text>("locationLabel");
        MatchingUIComponent<Text>("downloadNameLabel");
        MatchingUIComponent<Image>("progressBar");
    }

    public void UpdateValue(string locationUrl, string downloadFile, float ratio)
    {
        locationLabel.text = "Location : " + locationUrl;
        downloadNameLabel.text = downloadFile;

        progressBar.fillAmount = ratio;
    }
}
