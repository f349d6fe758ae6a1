using UnityEngine;

/// <summary>
/// 로비 씬의 프레임.
/// </summary>
public class LobbyFrame : MonoBehaviour
{
    public PlayMakerFSM pmFsm;
    public LobbySelectCharacter selectChatacter;

    public static LobbyFrame Instance
    {
        get; protected set;
    }

    void Awake()
    {
        Instance = this;

        pmFsm = gameObject.AddComponent<PlayMakerFSM>();
        Singleton<UIMng>.Instance.Initialization();
    }

    void OnDestroy()
    {
        Singleton<UIMng>.Instance.Finalization();

        Instance = null;
    }
}
