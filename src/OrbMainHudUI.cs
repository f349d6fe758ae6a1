/*
 * Shows counters for two orb colours, red and blue, on the main HUD, each with an icon and a count
 * label bound in Awake by name prefix.
 */
using NetworkCommon;

using UnityEngine;
using UnityEngine.UI;

public class OrbMainHudUI : UISingleBase {

    private OrbInfo[] orbInfo = new OrbInfo[2];

    private class OrbInfo
    {
        public Image icon;
        public Text text;
        public VarianceDeltaImp delta = new VarianceDeltaImp(-1, 1, DeltaImp.VariationType.Decrease, false);
    }

    protected override void Awake ()
	{
		base.Awake ();

        // Prefixes are indexed like orbInfo, so entry 0 binds redIcon and redCount, and entry 1
        // binds blueIcon and blueCount.
        string[] names = new string[] { "red", "blue" };

        for (int loop = 0; loop < orbInfo.Length; ++loop)
        {
            orbInfo[loop] = new OrbInfo();

            orbInfo[loop].icon = GetUIComponent<Image>(names[loop] + "Icon", true);
            orbInfo[loop].text = GetUIComponent<Text>(names[loop] + "Count", true);
        }
    }

    protected override void Update ()
	{
		base.Update ();

        for (int loop = 0; loop <orbInfo.Length; ++loop)
        {
        }
    }
}
