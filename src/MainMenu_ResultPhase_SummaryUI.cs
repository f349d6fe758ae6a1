/*
 * Result summary window with no behaviour beyond what UISingleBase provides.
 */
using UnityEngine;

public class MainMenu_ResultPhase_SummaryUI : UISingleBase
{
}
