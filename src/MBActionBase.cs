/*
 * Runs a frame-based action timeline on top of ActionBase: the current action's frame is elapsed
 * time times fps, each update fires the signals whose frame window was crossed, and at the end the
 * action loops, chains to its next action or stops. An optional mixed action runs the same way on
 * animation layer 1 for one bone, and while it is active only its signals are processed. Requests
 * from SetActionQueue are applied at the start of the next Update through SetAction, which
 * switches aniBase animation and sends OnChangeAction. That message reaches this class too and
 * destroys maintained objects not allowed in the new action. Signals go to shared receivers first,
 * then to ordinary ones; the built-in OnSignal spawns "GameObject" signal prefabs and tracks them
 * in a list that Update prunes and OnDestroy clears.
 */
using UnityEngine;
using System.Collections.Generic;

public class MBActionBase : ActionBase
{
    /// <summary>
    /// Signature for signal receivers; start and end times are Time.time values that ProcessSignal
    /// derives from the signal's frame range.
    /// </summary>
    public delegate void OnSignalFunc(ActionSignal signal, float signalStartTime, float signalEndTime, int signalArrayIndex, bool firstEnterSignal);
    /// <summary>
    /// Record of an object spawned by a signal. actionName is the mixed action if one was active
    /// when it was added, otherwise the current action. listMaintenanceAction lists the actions it
    /// may survive into; when the list is empty, action changes never destroy it.
    /// </summary>
    public class GameObjectStruct
    {
        public string actionName;
        public int signalIndex;
        public string signalNick;
        public GameObject go;
        public ObjectPoolComponent poolBase;
        public Animation ani;
        public Animator animator;
        public ParticleSystem ps;
        public List<string> listMaintenanceAction = new List<string>();
    }

    /// <summary>
    /// Multicast receivers. The constructor subscribes this class's own handlers. ProcessSignal
    /// invokes the shared set first, then this set unless the signal is flagged as ignored.
    /// </summary>
    OnSignalFunc m_OnSignal;
    OnSignalFunc m_OnSharedSignal;

    /// <summary>
    /// Assigning with = replaces any check delegates already held, so the pre and post pool
    /// handlers are always the first subscribers. Extra handlers are added through
    /// InsertPreSignalReceiver and InsertPostSignalReceiver.
    /// </summary>
    public MBActionBase()
    {
        InsertSignalReceiver(new OnSignalFunc(OnSignal));
        InsertSharedSignalReceiver(new OnSignalFunc(OnSharedSignal));
        CheckInitSignalFunc = new Func(CheckInitSignal);
        CheckPreSignalFunc = new Func(CheckPreSignal);
        CheckPostSignalFunc = new Func(CheckPostSignal);

        // A nonzero default keeps the frame-to-time division in SetAction valid before SetFPS is
        // called.
        fps = 30f;
    }

    string curActionName = string.Empty;  // 기본 액션 이름
    int curActionIndex = -1;          // 기본 액션의 현재 인덱스
    /// <summary>
    /// A non-empty queueActionName marks a pending switch; GetCurrentAction reports it before
    /// ProcessAction applies it.
    /// </summary>
    string queueActionName = string.Empty;
    float queueBlendFrame = 0f;
    float queueStartFrame = 0f;

    /// <summary>
    /// Recomputed each update as (Time.time - actionTime) * fps.
    /// </summary>
    public float curFrame { get; protected set; }     // 현재의 프레임 위치
    float prevFrame;                  // 전 프레임 위치
    public float fps { get; protected set; }        // 프레임 FPS
    int curLoopCount = 0;             // 기본 액션의 루프 횟수
    float prevTime;
    /// <summary>
    /// The Time.time at which frame 0 would have played. Example: SetAction at frame 15 with fps 30
    /// at Time.time 10 gives 9.5.
    /// </summary>
    public float actionTime { get; protected set; }   // 현재 액션이 시작된 시간 

    //-- mixed action
    bool changeMixedAction = false;
    /// <summary>
    /// Has its own rate, set only by SetMixedFPS; SetFPS does not change it.
    /// </summary>
    float mixedFps = 30f;
    string mixedActionName = string.Empty; // 믹스된 액션 이름
    string mixedBoneName = string.Empty;  // 적용되는 본의 이름
    int mixedActionIndex = -1;            // 믹스된 액션의 현재 인덱스
    float mixedActionTime;                // 현재 액션이 시작된 시간 
    /// <summary>
    /// Lower end of the next mixed signal window, kept apart from prevFrame so the two timelines
    /// fire independently.
    /// </summary>
    float mixedPrevFrame;                 // 전 프레임 위치

    /// <summary>
    /// Objects spawned by GameObject signals. Update drops dead entries, OnChangeAction destroys
    /// disallowed ones, and OnDestroy removes the rest.
    /// </summary>
    List<GameObjectStruct> listGameObjectMaintenance = new List<GameObjectStruct>();
    string prevActionName;
    string prevMixedActionName;

    public MBAniBase aniBase { get; protected set; }
    protected List<Renderer> listRenderer;
    List<Renderer> listHideMesh = new List<Renderer>();
    /// <summary>
    /// True only while ProcessSignal runs for the mixed element. Receivers can read it, and
    /// ProcessSignal uses it to stop early once the mixed action is cleared.
    /// </summary>
    public bool isMixedProcessSignal { get; protected set; }

    /// <summary>
    /// Both are filled lazily on the first GameObject signal OnSignal handles.
    /// </summary>
    SFActor actorBase;
    SFLocalActor targetActor;

    protected override void Start()
    {
        base.Start();

        // aniBase may be null; the animation calls in SetAction, SetMixedAction, ResetMixedAction
        // and SetFPS check for that.
        aniBase = SundriesFunc.GetComponent<MBAniBase>(gameObject);
        listRenderer = SundriesFunc.GetComponents<Renderer>(gameObject);
    }

    public void InsertSignalReceiver(OnSignalFunc func)
    {
        m_OnSignal += func;
    }

    public void RemoveSignalReceiver(OnSignalFunc func)
    {
        m_OnSignal -= func;
    }

    public void InsertSharedSignalReceiver(OnSignalFunc func)
    {
        m_OnSharedSignal += func;
    }

    public void RemoveSharedSignalReceiver(OnSignalFunc func)
    {
        m_OnSharedSignal -= func;
    }

    public void InsertPreSignalReceiver(Func func)
    {
        CheckPreSignalFunc += func;
    }

    public void RemovePreSignalReceiver(Func func)
    {
        CheckPreSignalFunc -= func;
    }

    public void InsertPostSignalReceiver(Func func)
    {
        CheckPostSignalFunc += func;
    }

    public void RemovePostSignalReceiver(Func func)
    {
        CheckPostSignalFunc -= func;
    }

    /// <summary>
    /// Returns the queued name while a switch is pending, so callers see the requested action one
    /// update before it plays.
    /// </summary>
    public string GetCurrentAction()
    {
        if(string.IsNullOrEmpty(queueActionName))
        {
            return curActionName;
        }

        return queueActionName;
    }

    public bool IsQueueAction()
    {
        return string.IsNullOrEmpty(queueActionName) == false;
    }

    public string GetMixedAction()
    {
        return mixedActionName;
    }

    public ActionElement GetCurrentActionElement()
    {
        return GetElement(GetCurrentAction());
    }

    /// <summary>
    /// For an unknown name it logs and returns, leaving frame, time and animation unchanged.
    /// Otherwise curFrame and prevFrame both start at frame, so the first signal window opens
    /// there.
    /// </summary>
    public void SetAction(string actionName, float frame, float blendFrame, bool loop = false)
    {
        prevActionName = curActionName;

        int elementIndex = GetElementIndex(actionName);
        if (elementIndex == -1)
        {
            Debug.LogWarning(string.Format("Can't Find Action : {0} -> {1} [{2}] (PrevAction : {3})",actionFileName, actionName, gameObject.name, prevActionName));
            return;
        }

        ActionElement element = GetElement(elementIndex);
        curActionIndex = elementIndex;
        curActionName = actionName;
        curFrame = prevFrame = (float)frame;
        // Back-dates the start so the elapsed time equals frame / fps. The clamp to 0 matters only
        // when that lies before time zero.
        actionTime = (Time.time - frame / fps);
        
        if (actionTime < 0f)
            actionTime = 0f;

        if ( aniBase != null && element.linkAniName != null)
        {
            aniBase.ChangeAnimationLayer(element.linkAniName, 0, string.Empty, false);
            // A negative start frame plays the animation from 0, while curFrame keeps the negative
            // value.
            aniBase.ChangeAnimation(element.linkAniName, (frame < 0) ? 0f : frame, blendFrame, true);
        }

        // SendMessage is synchronous and reaches every component on this GameObject, including
        // this class's OnChangeAction, after curActionName already holds the new action.
        SendMessage("OnChangeAction", (!string.IsNullOrEmpty(prevActionName))?prevActionName: string.Empty,  SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Takes effect at the next ProcessAction, but loopCount replaces curLoopCount at once. A
    /// loopCount of -1 loops forever, and a blendFrame of -1 reuses the blendFrame of the element
    /// playing when the queue is applied.
    /// </summary>
    public void SetActionQueue(string actionName, int loopCount = 0, float blendFrame = 3f, float startFrame = 0f)
    {
        queueActionName = actionName;
        queueBlendFrame = blendFrame;
        queueStartFrame = startFrame;

        curLoopCount = loopCount;
    }

    public void SetMixedAction(string actionName, string boneName, float blendFrame, float frame)
    {
        prevMixedActionName = mixedActionName;

        mixedActionIndex = GetElementIndex(actionName);
        if (mixedActionIndex == -1)
            return;

        mixedActionName = actionName;
        mixedBoneName = boneName;
        mixedActionTime = (Time.time - frame / mixedFps);
        // Starts the first mixed signal window one frame before the requested start.
        mixedPrevFrame = frame - 1;

        ActionElement element = GetElement(mixedActionIndex);
        if ( aniBase != null && element.linkAniName != null)
        {
            // Layer 1 is limited to mixedBoneName; the main action always goes to layer 0.
            aniBase.ChangeAnimationLayer(element.linkAniName, 1, mixedBoneName);
            aniBase.ChangeAnimation(element.linkAniName, frame, blendFrame, false);
        }

        // Lets ProcessMixedAction see that the mixed action was replaced while its end-of-action
        // signals ran.
        changeMixedAction = true;
        SendMessage("OnChangeMixedAction", (!string.IsNullOrEmpty(prevMixedActionName)) ? prevMixedActionName : string.Empty, SendMessageOptions.DontRequireReceiver);

    }

    public bool IsMixedAction()
    {
        return mixedActionIndex != -1;
    }

    /// <summary>
    /// prevMixedActionName is updated even when nothing is playing. bSendMessage false suppresses
    /// OnChangeMixedAction.
    /// </summary>
    public void ResetMixedAction(bool bSendMessage = true)
    {
        prevMixedActionName = mixedActionName;

        if (string.IsNullOrEmpty(mixedActionName))
            return;

        if ( aniBase != null && mixedActionIndex != -1)
        {
            aniBase.StopAnimation(GetElement(mixedActionIndex).linkAniName);
        }

        mixedActionName = string.Empty;
        mixedActionIndex = -1;

        changeMixedAction = true;

        if (bSendMessage)
            SendMessage("OnChangeMixedAction", (!string.IsNullOrEmpty(prevMixedActionName)) ? prevMixedActionName : string.Empty, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Rebases actionTime so the frame stays continuous at the new rate: curFrame 30 at prevTime 10
    /// switched to 60 fps gives actionTime 9.5, and (10 - 9.5) * 60 = 30. If fps was zero or less,
    /// prevTime is stale, so it is taken from now.
    /// </summary>
    public void SetFPS(float changeFps)
    {
        if (changeFps == fps)
            return;

        if (changeFps > 0)
        {
            if (fps <= 0)
                prevTime = Time.time;
            actionTime = prevTime - (curFrame / changeFps);
            if (IsMixedAction())
            {
                float frame = (prevTime - mixedActionTime) * mixedFps;
                mixedActionTime = prevTime - (frame / mixedFps);

            }
        }
        else
        {
            // A zero or negative rate pauses. ProcessAction returns before recomputing curFrame
            // while fps is zero or less, so the frame stays frozen.
            actionTime = Time.time;
            if (IsMixedAction())
            {
                mixedActionTime = Time.time;
            }
        }
        fps = changeFps;
        if (aniBase != null)
        {
            aniBase.SetFPS(fps);
        }
    }

    /// <summary>
    /// Unlike SetFPS it does not rebase mixedActionTime, so the next update recomputes the mixed
    /// frame from the same start time at the new rate.
    /// </summary>
    public void SetMixedFPS(float changeFps)
    {
        mixedFps = changeFps;
        if (aniBase != null)
        {
            aniBase.SetFPS(mixedFps, 1);
        }
    }

    protected override void Update()
    {
        base.Update();

        // With time stopped, frames, signals and list pruning all wait. Dead maintained objects
        // are dropped only after the action has advanced.
        if (Time.timeScale <= 0)
            return;

        ProcessAction();
        UpdateGameObjectMaintenance(Time.deltaTime);
    }

    void ProcessAction()
    {
        // 무언가 셋팅이 잘못 되었다.
        if(listActionElement == null)
        {
            return;
        }

        // 요청된 액션이 있다면 액션 교체
        if (string.IsNullOrEmpty(queueActionName) == false)
        {
            // -1 marks "use the blend of the element now playing". If no element is playing, -1 is
            // passed on unchanged.
            if (queueBlendFrame == -1)
            {
                ActionElement e = GetElement(curActionIndex);
                if (e != null)
                {
                    queueBlendFrame = e.blendFrame;
                }
            }
            // The queue is cleared only after SetAction returns, so a SetActionQueue call from an
            // OnChangeAction handler is erased.
            SetAction(queueActionName, queueStartFrame, queueBlendFrame, false);
            queueActionName = string.Empty;
        }

        // 액션이 셋팅되지 않았다
        if (curActionIndex == -1)
        {
            return;
        }

        if (string.IsNullOrEmpty(curActionName))
        {
            return;
        }

        ActionElement element = GetElement(curActionIndex);
        if (element == null)
            return;

        if (fps <= 0f)
        {
            return;
        }

        // prevTime records when frames were last computed; SetFPS rebases from it.
        curFrame = (Time.time - actionTime) * fps;
        prevTime = Time.time;

        if (curFrame < 0f)
        {
            // A negative frame, meaning actionTime lies in the future, is forced past the end so
            // the action finishes in this update.
            curFrame = element.length + 1f;
        }

        if (curFrame > element.length)
        {
            // 실행해볼 시그널이 남아있다면 액션을 넘어가기전에 실행시켜준다.
            ProcessSignal(element, curFrame, prevFrame, fps);

            // 기본 액션이 끝나면
            if ((curLoopCount > 0) || (curLoopCount == -1))
            {
                // 무한 루프가 아니라면 루프 카운트를 감소시키고
                if (curLoopCount > 0)
                    curLoopCount--;

                // 오버된 만큼 새로운 액션의 시작 프레임을 정한다.
                float startFrame = curFrame - element.length;

                // 다음 액션이 자신과 동일하다면
                if (element.nextActionName == element.name)
                {
                    startFrame += element.nextActionFrame;
                    if (startFrame > element.length)
                        startFrame = element.length;
                }

                // Restarts with no blend, and prevFrame is then overridden so the next window
                // starts just before nextActionFrame.
                SetAction(curActionName, startFrame, 0f, true);
                prevFrame = element.nextActionFrame -1f;
            }
            else
            {
                // 다음 액션이 없는 액션을 종료함
                if (string.IsNullOrEmpty(element.nextActionName))
                {
                    // An action with no successor ends here; nothing further is processed until a
                    // new action is set.
                    curActionIndex = -1;
                    curFrame = -1f;
                    curActionName = string.Empty;
                    return;
                }

                // 오버된 만큼 다음 액션의 시작 프레임을 정한다.
                float startFrame = curFrame - element.length;

                // 다음 액션이 자신과 동일하다면 
                if (element.nextActionName == element.name)
                {
                    startFrame += element.nextActionFrame;
                    if (startFrame > element.length)
                        startFrame = element.length;
                }
                else
                {
                    // 실제 의도된 프레임을 가질수 있도록 작은 수치를 사용함 ( 정수로 계산됨 )
                    startFrame = element.nextActionFrame != 0 ? element.nextActionFrame - 0.001f : 0f;
                }

                // The blend comes from the ending element, not the next one. Example:
                // nextActionFrame 5 gives start 4.999 and prevFrame 4, so the new action's window
                // is 4 to 4.999.
                SetAction(element.nextActionName, startFrame, element.blendFrame, false);

                //  First, we set prevFrame to curFrame and send it to ProcessSignal. Then, when we go into the ProcessSignal,
                //  we get the signal from the new next action. Then, it works by getting into the signal frame of the previous motion.
                //  This fix is very temporary, and we need to change everything when remodeling the actionbase.
                //  Therefore, to distinguish the new action, which has already been switched, I changed the current frame of the action to be sent to the ProcessSignal.
                prevFrame = element.nextActionFrame - 1f;
            }

            // 액션이 셋팅되지 않았다
            if (curActionIndex == -1)
            {
                return;
            }

            // Re-fetched so the signal pass below uses the action just entered rather than the one
            // that ended.
            element = GetElement(curActionIndex);
            if (element == null)
                return;
        }

        // While a mixed action runs, the main action's signals are skipped in this update; only
        // its frame advances.
        if (mixedActionIndex != -1)
        {
            ProcessMixedAction();
        }
        else
        {
            ProcessSignal(element, curFrame, prevFrame, fps);
        }

        // 다음 프레임의 시그널 체크를 위해 현재 시간을 필드에 지정한다.
        if (curFrame == prevFrame)
        {
            prevFrame = curFrame + 0.001f;
        }
        else
        {
            prevFrame = curFrame;
        }
    }

    /// <summary>
    /// Mixed timeline step. Exceptions are logged, and the flag is cleared so later main-action
    /// signals are not treated as mixed.
    /// </summary>
    void ProcessMixedAction()
    {
        try
        {
            ActionElement mixedElement = GetElement(mixedActionIndex);
            if (mixedElement != null)
            {
                float mixedCurFrame = (Time.time - mixedActionTime) * mixedFps;
                bool processSignal = true;

                // 덧셈 애니메이션이 끝났습니다.
                if (mixedCurFrame > mixedElement.length)
                {
                    // changeMixedAction is cleared before the last signals fire. A handler that
                    // calls SetMixedAction or ResetMixedAction sets it again, and then the loop or
                    // reset below is skipped.
                    processSignal = false;
                    isMixedProcessSignal = true;

                    changeMixedAction = false;

                    ProcessSignal(mixedElement, mixedCurFrame, mixedPrevFrame, mixedFps);

                    isMixedProcessSignal = false;

                    // 원래의 덧셈모션이 초기화되었다면 그대로 진행한다.
                    if (changeMixedAction == false)
                    {
                        // 원래의 덧셈모션과 연결된 모션이 있다면 재생한다.
                        if (mixedElement.nextActionName == mixedElement.name)
                        {
                            // 오버된 만큼 다음 액션의 시작 프레임을 정한다.
                            float startFrame = mixedCurFrame - mixedElement.length;

                            // 무한 루프 액션. outbound 방지해보자.
                            startFrame += mixedElement.nextActionFrame;
                            if (startFrame > mixedElement.length)
                                startFrame = mixedElement.length;

                            // SetMixedAction sends OnChangeMixedAction again and sets
                            // changeMixedAction, which is cleared below. A mixed action whose next
                            // action is some other name is not chained; it ends through
                            // ResetMixedAction.
                            SetMixedAction(mixedActionName, mixedBoneName, 0f, startFrame);
                            mixedCurFrame = startFrame;
                            mixedPrevFrame = mixedElement.nextActionFrame - 1f;

                            // 프로세스 시그널이 true인 순간 다시 false가 되었습니다.
                            // 시그널을 실행하지 못했으므로 다시 true로 해줍니다.
                            processSignal = true;
                        }
                        else
                        {
                            // 원래의 덧셈 모션 종료 한다.
                            ResetMixedAction();
                        }
                    }

                    changeMixedAction = false;
                }

                // 실행 해맞자
                if (processSignal)
                {
                    isMixedProcessSignal = true;
                    // Snapshot used to tell whether a handler moved mixedPrevFrame, for example by
                    // restarting the mixed action. Only an untouched value is advanced to the
                    // current frame.
                    float prevFrame = mixedPrevFrame;

                    ProcessSignal(mixedElement, mixedCurFrame, mixedPrevFrame, mixedFps);

                    isMixedProcessSignal = false;
                    if (mixedPrevFrame == prevFrame)
                    {
                        if (mixedCurFrame == mixedPrevFrame)
                        {
                            mixedPrevFrame = mixedCurFrame + 0.001f;
                        }
                        else
                        {
                            mixedPrevFrame = mixedCurFrame;
                        }
                    }
                }


            }
        }
        catch (System.Exception e)
        {
            isMixedProcessSignal = false;
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Rates at or below 0.001 fire nothing. The loop may stop early once a main action is queued,
    /// or once the mixed action is cleared during a mixed pass.
    /// </summary>
    void ProcessSignal(ActionElement Element, float fFrame, float fPrevFrame, float fFps)
    {
        if (fFps <= 0.001f)
            return;

        // 시그널 처리
        foreach (ActionSignal signal in Element.listSignal)
        {
            // Lets the signal know its owner while the receivers run; it is cleared after each
            // fired signal.
            signal.currentActionBase = this;

            bool isFirstEnterSignal = false;
            if (signal.CheckSignal(fPrevFrame, fFrame, out isFirstEnterSignal))
            {
                // 요청된 시간에 대한 시그널의 시간을 구한다.
                // actionTime < (targetTime) - targetFrame / Fps
                // actionTime > targetTime - (targetFrame - curFrame) / Fps
                // actionTime > targetTime - targetFrame / Fps + curFrame / Fps

                float raitoStartTime = (Time.time - ((1f / fFps) * (fFrame - signal.startFrame)));
                float raitoEndTime = (Time.time + ((1f / fFps) * (signal.endFrame - fFrame)));

                // 공유되는 시그널 처리
                m_OnSharedSignal(signal, raitoStartTime, raitoEndTime, signal.signalListArrayIndex, isFirstEnterSignal);

                // A shared receiver can flag the signal as ignored for this component. That skips
                // the ordinary receivers once, and the flag is reset here.
                if (signal.IsIgnore(this))
                {
                    signal.IsIgnore(this, false);
                    signal.currentActionBase = null;
                    continue;
                }
                else
                {
                    // 시그널 처리
                    m_OnSignal(signal, raitoStartTime, raitoEndTime, signal.signalListArrayIndex, isFirstEnterSignal);

                    // Temporary values a receiver changed are restored after each firing.
                    if (signal.modifyTempValue)
                    {
                        signal.ResetTempValue();
                    }
                }

                signal.currentActionBase = null;
            }

            // 요청된 주 액션이 있다면 시그널 처리도 멈춘다.
            if(string.IsNullOrEmpty(queueActionName) == false)
            {
                break;
            }

            // 처리 도중 덧셈 애니메이션이 취소됬다면 시그널 처리도 멈춘다.
            if (isMixedProcessSignal)
            {
                if(string.IsNullOrEmpty(mixedActionName))
                {
                    break;
                }
            }
        }

    }

    /// <summary>
    /// Uses the playing action's index, not a queued one, and treats endFrame as exclusive.
    /// </summary>
    public bool IsInsideSignalRange(string signalName)
    {
        List<ActionSignal> signals = GetSignals(curActionIndex, signalName);
        if (signals == null)
            return false;

        foreach (ActionSignal signal in signals)
        {
            if (curFrame >= signal.startFrame && curFrame < signal.endFrame)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Matches both the signal's array index and the active action name, mixed first, so the same
    /// signal in another action does not count.
    /// </summary>
    public bool IsMaintenanceObject(int signalIndex)
    {
        string action = null;
        if(IsMixedAction())
        {
            action = GetMixedAction();
        }
        else
        {
            action = GetCurrentAction();
        }

        foreach (GameObjectStruct s in listGameObjectMaintenance)
        {
            if (s.signalIndex == signalIndex && s.actionName == action)
                return true;
        }

        return false;
    }

    /// <summary>
    /// maintenanceAction is split on ';', so "Idle;Run" yields two allowed actions. Empty parts
    /// such as one from a trailing ';' are kept as empty names.
    /// </summary>
    public void AddGameObjectMaintenance(int signalIndex, string signalNick, GameObject go, string maintenanceAction)
    {
        GameObjectStruct instance = new GameObjectStruct();

        // 덧셈동작 처리
        if(IsMixedAction())
        {
            instance.actionName = GetMixedAction();
        }
        else
        {
            instance.actionName = GetCurrentAction();      
        }

        instance.signalIndex = signalIndex;
        instance.signalNick = signalNick;

        instance.go = go;

        if (string.IsNullOrEmpty(maintenanceAction) == false)
        {
            string[] actions = maintenanceAction.Split(';');
            foreach (string actionName in actions)
            {
                instance.listMaintenanceAction.Add(actionName);
            }
        }

        instance.poolBase = SundriesFunc.GetComponent<ObjectPoolComponent>(instance.go);

        listGameObjectMaintenance.Add(instance);


        //1. control particle, animation start
        instance.ps = SundriesFunc.GetComponentInChildren<ParticleSystem>(go);
        // Only the first ParticleSystem and Animation found are started, and only when they are
        // not set to start on their own.
        if (instance.ps != null)
            if (instance.ps.playOnAwake == false)
                instance.ps.Play();

        instance.ani = SundriesFunc.GetComponentInChildren<Animation>(go);
        if (instance.ani != null)
            if (instance.ani.clip != null)
                if(instance.ani.playAutomatically == false)
                    instance.ani.Play(instance.ani.clip.name);

        instance.animator = SundriesFunc.GetComponent<Animator>(go);
        if (instance.animator == null)
            instance.animator = SundriesFunc.GetComponentInChildren<Animator>(go);


        if (instance.animator != null)
        {
            // Replays the Animator's current state on layer 0; the Animator on the object itself
            // takes priority over one on its children.
            instance.animator.Play(instance.animator.GetCurrentAnimatorStateInfo(0).fullPathHash);
        }
    }   

    /// <summary>
    /// Drops entries whose object Unity has destroyed or whose pool component reports destruction;
    /// deltaTime is not read. Decrementing i after RemoveAt keeps the next element from being
    /// skipped.
    /// </summary>
    public void UpdateGameObjectMaintenance(float deltaTime)
    {
        //2. Destroy
        for (int i = 0; i < listGameObjectMaintenance.Count; i++)
        {
            GameObjectStruct os = listGameObjectMaintenance[i];

            if (os.go == null || (os.poolBase && os.poolBase.destroyed))
            {
                listGameObjectMaintenance.RemoveAt(i);
                i--;
            }
        }
    }

    
    /// <summary>
    /// Receives the SendMessage from SetAction and compares against curActionName, which already
    /// holds the new action. Entries with an empty allowed list are kept.
    /// </summary>
    public void OnChangeAction(string prevAction)
    {
        for (int i = 0; i < listGameObjectMaintenance.Count; i++)
        {
            GameObjectStruct os = listGameObjectMaintenance[i];

            if (os.go == null)
            {
                listGameObjectMaintenance.RemoveAt(i);
                i--;
                continue;
            }
            
            bool bDestory = false;

            if (os.listMaintenanceAction.Count > 0)
            {
                if (os.listMaintenanceAction.FindIndex(p => p.Equals(curActionName)) == -1)
                {
                    bDestory = true;
                }
            }

            if (bDestory)
            {
                DestroyGameObjectMaintenance(os);
                listGameObjectMaintenance.RemoveAt(i);
                i--;
            }
        }

    }

    /// <summary>
    /// Only objects with a ParticleSystem are stopped and destroyed after duration plus start
    /// lifetime, so live particles can fade out. Other objects are only removed from the list by
    /// the caller.
    /// </summary>
    void DestroyGameObjectMaintenance(GameObjectStruct obj)
    {
        if (obj.ps != null)
        {
            obj.ps.Stop(true);                                
            SundriesFunc.Destroy(obj.go, obj.ps.duration + obj.ps.startLifetime);                
        }
    }

    void CheckInitSignal(ActionElement element, int nElementIndex, ActionSignal signal, int nSignalArrayIndex, ActionBase ActionBase)
    {
    }

    /// <summary>
    /// Reserves pool space for the base prefab of each GameObject signal; guard and critical
    /// prefabs are not allocated here. CheckPostSignal releases the same prefab.
    /// </summary>
    void CheckPreSignal(ActionElement element, int nElementIndex, ActionSignal signal, int nSignalArrayIndex, ActionBase ActionBase)
    {           
        switch (signal.signalName)
        {
            case "GameObject":
                GameObjectSignal goSignal = signal.GetSignalStructure<GameObjectSignal>();

                GameObject go1 = goSignal.prefabObject;
                if (go1 != null)
                {
                    Singleton<ObjectPoolMng>.Instance.Allocation(go1, (int)EPoolElementType.PoolElement_GameObjectSignal);
                }

                break;
        }        
    }

    void CheckPostSignal(ActionElement element, int nElementIndex, ActionSignal signal, int nSignalArrayIndex, ActionBase ActionBase)
    {
        switch (signal.signalName)
        {
            case "GameObject":
                GameObjectSignal goSignal = signal.GetSignalStructure<GameObjectSignal>();

                GameObject go1 = goSignal.prefabObject;
                if (go1 != null)
                {
                    Singleton<ObjectPoolMng>.Instance.Deallocation(go1);
                }

                break;
        }
    }
  
    void OnSharedSignal(ActionSignal Signal, float fSignalStartTime, float fSignalEndTime, int nSignalArrayIndex, bool firstEnterSignal)
    {
    }

    /// <summary>
    /// Stops every child particle system, used at quality level 0. Any exception is swallowed, and
    /// the same object is returned.
    /// </summary>
    GameObject SetParticle(GameObject objInst)
    {
        try
        {
            //2. control particle
            if (objInst.GetComponentInChildren<ParticleSystem>() != null)
            {
                ParticleSystem[] pss = objInst.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem ps in pss)
                {
                    ps.Stop();
                }
            }
        }
        catch (System.Exception)
        {
        }

        return objInst;
    }

    void OnSignal(ActionSignal Signal, float fSignalStartTime, float fSignalEndTime, int nSignalArrayIndex, bool firstEnterSignal)
    {
        switch (Signal.signalName)
        {
            case "GameObject":
                GameObjectSignal goSignal = Signal.GetSignalStructure<GameObjectSignal>();
                // 종류별 중복 표현이 불가능한 경우 검사
                if (!goSignal.canDuplicate && IsMaintenanceObject(nSignalArrayIndex))
                {
                    break;
                }

                // SFActor가 있는지 캐싱
                if (actorBase == null)
                {
                    // actorBase is read from this GameObject, and targetActor is taken from the
                    // actor's target.
                    actorBase = this.GetComponent<SFActor>();

                    // 타겟 기본 actor도 잡아놔서
                    targetActor = actorBase.targetActor.GetComponent<SFLocalActor>();
                }

                {
                    // 오프셋 적용
                    Vector3 position = trans.position;

                    Vector3 offset = goSignal.offset;

                    // The offset is in local axes: (1, 0, 2) moves one unit right and two forward.
                    position += trans.forward * offset.z;
                    position += trans.right * offset.x;
                    position += trans.up * offset.y;

                    // 회전 적용
                    Vector3 rotation = goSignal.rotate;

                    GameObject instance = null;
                    // In an action whose name contains "Block_", a Perfect timing on this actor
                    // spawns the guard prefab. Otherwise a Perfect timing on the target spawns the
                    // critical-hit prefab.
                    if (actorBase.GetCurrentAction().Contains("Block_"))                                            // 가드 액션이면
                    {
                        // SFActor의 타이밍 타입에 따라서 생성
                        instance = SundriesFunc.Instantiate(
                            actorBase.timing == TimingResultUI.ResultType.Perfect ? goSignal.guardPerfectObject : goSignal.prefabObject, position, trans.rotation * Quaternion.Euler(rotation), true, (int)EPoolElementType.PoolElement_GameObjectSignal);

                        if (GameFrame.Instance.quality == 0)
                        {
                            SetParticle(instance);
                        }
                    }
                    else
                    {
                        // 크리티컬 히트인지
                        if (targetActor != null && targetActor.timing == TimingResultUI.ResultType.Perfect)
                        {
                            // 크리티컬 히트
                            instance = SundriesFunc.Instantiate(
                                goSignal.criticalHitObject, position, trans.rotation * Quaternion.Euler(rotation), true, (int)EPoolElementType.PoolElement_GameObjectSignal);
                        }
                        else
                        {
                            instance = SundriesFunc.Instantiate(
                                goSignal.prefabObject, position, trans.rotation * Quaternion.Euler(rotation), true, (int)EPoolElementType.PoolElement_GameObjectSignal);
                        }

                        if (GameFrame.Instance.quality == 0)
                        {
                            SetParticle(instance);
                        }                      
                    }

                    if (instance != null)
                    {
                        // 본 연결 검사
                        string parentBone = goSignal.parentBone;

                        if (string.IsNullOrEmpty(parentBone) == false)
                        {
                            // "parent" in any letter case, or a bone aniBase does not know,
                            // attaches to this transform and keeps the world pose.
                            if (parentBone.ToLower() == "parent" ||
                                aniBase.DicBoneTransform.ContainsKey(parentBone) == false)
                            {
                                // 강제로 부모에 연결
                                instance.transform.parent = this.trans;
                            }
                            else
                            {
                                // 지정한 본에 연결
                                instance.transform.parent = aniBase.DicBoneTransform[parentBone];
                                // The world-space offset becomes the bone-local position, and
                                // rotation is reset to the bone's own, so the signal's rotate
                                // value does not carry over.
                                instance.transform.localPosition = position - trans.position;
                                instance.transform.localRotation = Quaternion.identity;
                            }
                        }

                        // 스케일 적용
                        Vector3 scale = goSignal.scale;

                        if (scale != Vector3.one)
                        {
                            Vector3 newScale = instance.transform.localScale;

                            // Multiplies each axis: a local scale of (2, 2, 2) with a signal scale
                            // of (0.5, 1, 1) gives (1, 2, 2).
                            newScale.x = newScale.x * scale.x;
                            newScale.y = newScale.y * scale.y;
                            newScale.z = newScale.z * scale.z;

                            instance.transform.localScale = newScale;
                        }

                        // 유지되는 객체 정보 구조체 생성 및 리스트 추가
                        AddGameObjectMaintenance(nSignalArrayIndex, Signal.nickName, instance, goSignal.maintenanceAction);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Live maintained objects are destroyed at once, except those their pool already marked
    /// destroyed.
    /// </summary>
    protected override void OnDestroy()
    {
        foreach (GameObjectStruct obj in listGameObjectMaintenance)
        {
            if (obj.go == null || (obj.poolBase && obj.poolBase.destroyed))
            {
                continue;
            }

            SundriesFunc.DestroyImmediate(obj.go);
        }

        foreach (Renderer r in listHideMesh)
        {
            r.gameObject.SetActive(true);
        }

        listGameObjectMaintenance.Clear();
    }
}
