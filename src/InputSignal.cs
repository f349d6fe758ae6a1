/// <summary>
/// 입력을 받는 구간. 맞는 입력이 들어오면 action(멀면 farAction)을 실행한다.
/// </summary>
public class InputSignal : ISignalStructure
{
    public enum applyStateEnum
    {
        Attack,
        Defence,
    }

    public enum inputTypeEnum
    {
        None,
        Tap,
        Touch,
        Swipe,
        Hold,
    }

    /// <summary>
    /// Both action names default to empty strings, not null.
    /// </summary>
    public string action = string.Empty;
    public string farAction = string.Empty;
    public int preInputFrame;
    public applyStateEnum applyState;
    public inputTypeEnum inputType;
    public int touchCount;
    /// <summary>
    /// Starts as an empty array, so a signal without touch areas can be looped over without a null
    /// check.
    /// </summary>
    public MAInputController.TouchArea[] touchArea = new MAInputController.TouchArea[0];
}
