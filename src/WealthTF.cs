/*
 * Holds four currency amounts behind properties that only this class or a subclass can set, and
 * returns one by WealthType. Awake creates the message listener and OnDestroy finalizes it.
 */
using UnityEngine;

using NetworkCommon;

// 재화에 관련된 정보를 관리한다.
public class WealthTF : MonoBehaviour, ITFBase<WealthTF>, IMessageListener {
    public enum WealthType {
        Gold, ///< 골드
        Cash, ///< 캐시
        RedOrb, ///< 레드 필먼트
        BlueOrb, ///< 블루 필먼트
    }

    public MessageListener Listener { get; private set; }

    // 현재 Gold
    public int gold { get; protected set; }
    // 현재 Cash
    public int cash { get; protected set; }

    // 블럭을 깰때 얻는다
    public int redOrb { get; protected set; }
    // 이스톤에서 얻는다
    public int blueOrb { get; protected set; }

    void Awake() {
        Listener = new MessageListener( this );
    }

    void Start() {

    }

    void Update() {

    }

    void OnDestroy() {
        Listener.Finalization();
        Listener = null;
    }

    /// <summary>
    /// Maps each WealthType to its matching property, so Gold returns gold and BlueOrb returns
    /// blueOrb.
    /// </summary>
    public int GetWealth( WealthType type ) {
        switch(type) {
            case WealthType.Gold: return gold;
            case WealthType.Cash: return cash;
            case WealthType.RedOrb: return redOrb;
            case WealthType.BlueOrb: return blueOrb;

            // Any value outside the four named types reads as 0.
            default:
                return 0;
        }
    }

    public void RequestWealthInfo() {
    }

    void OnRecvWealthInfo() {

    }
}
