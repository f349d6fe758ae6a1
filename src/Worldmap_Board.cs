using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 스토리 월드맵. 마지막으로 깬 스테이지의 다음 스테이지까지 보여 주고, 고른 스테이지의 시나리오를 연다.
/// </summary>
public class Worldmap_Board : UISingleBase
{
    public override void OpenUI()
    {
        base.OpenUI();
        ShowChapter(0);

        int lastClearMap = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().userInfo.lastClearMap;
        GTable table = Singleton<GTableMng>.Instance.GetTable<THStageTable>();
        bool open = true;
        for (int i = 0; i < table.itemCount; i++)
        {
            int stage = table.Index2Key<int>(i);
            GetUIComponent<Button>("stage" + stage).gameObject.SetActive(open);

            // 아직 깨지 않은 첫 스테이지까지만 연다
            if (stage > lastClearMap)
                open = false;
        }
    }

    // 그 스테이지의 장(chapter)만 보여 준다 (0 = 모든 장)
    public void ShowChapter(int stage)
    {
        foreach (Transform world in transform)
            world.gameObject.SetActive(stage == 0 || world.name == "world" + stage / 100);
    }

    public void OnClickStage(int stage)
    {
        Singleton<UIMng>.Instance.FindUI<MainMenu_ScenarioUI>().OpenUI(stage);
    }
}
