/*
 * OK resets the matching data, then sends "Back" to the lobby state machine.
 */
using UnityEngine;

public class MainMenu_ResultPhase_RewardUI : UISingleBase
{
    public void OnButtonOK()
    {
		// 매칭데이터 초기화
		Singleton<TFMng>.Instance.GetTF<MatchingTF>().Initialize(false);
		// 뒤로가기
		LobbyFrame.Instance.pmFsm.SendEvent("Back");
    }
}
