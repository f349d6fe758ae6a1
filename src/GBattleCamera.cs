/*
 * Drives the battle camera relative to the attached actor's "Bip001" bone in three modes chosen by
 * flags in Update: turn-change framing, finish sequence, and smoothed follow. Awake places the
 * camera from THCameraPositionTable using the two teams' size types. Start then records the offset
 * from the bone and turns GCamera's preset positions into bone-relative offsets, so those presets
 * follow the bone as it moves. ShowChangeTurnAction, ShowFinishAction and EndFinishAction flip the
 * flags; the finish coroutine steps through poses and then closes the HUD UIs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GBattleCamera : GCameraBase
{
    public SFActor      attachActor;
    Transform           boneTrans;
    Vector3             offsetDist;
    Quaternion          offsetRot;
    Vector3             defaultAngle;
    Vector3             defaultVector;

    // 피니시 액션
    bool                 showFinishRotation;
    bool showFinishAction;
    bool showChangeAction;
    bool showChangeRotation;
    
    float               dealyTime;
    int                 idx;
    List<Vector3>       finishPosition;
    List<Vector3>       finishRotation;

    // 턴 변경
    Vector3 changePositionAlly;
    Vector3 changePositionEnamy;

    /// <summary>
    /// Chooses between the ally and enemy pose during turn-change framing; ChangeTurn sets it.
    /// </summary>
    bool isEnamy { get; set; }

    protected override void Awake()
    {
        base.Awake();
        SetCameraPosition();
    }

    protected override void Start()
    {
        base.Start();
        
        boneTrans       = SundriesFunc.GetComponentInChildren<Transform>(attachActor.gameObject, "Bip001", true);
        // This offset depends on the position set in Awake's SetCameraPosition, so the table
        // placement becomes the follow distance.
        offsetDist      = trans.position - boneTrans.position;
        
        finishPosition = GetComponent<GCamera>().finishPosition;
        // finishPosition refers to the GCamera's own list, so these entries are rewritten in place
        // as bone-relative offsets.
        for (int i = 0; i < finishPosition.Count; i++)
        {
            finishPosition[i] = finishPosition[i] - boneTrans.position;
        }

        finishRotation = GetComponent<GCamera>().finishRotation;
        changePositionAlly = GCamera.main.changePositionAlly - boneTrans.position;
        changePositionEnamy = GCamera.main.changePositionEnamy - boneTrans.position;
    }

    void SetCameraPosition()
    {
        // When several users share a team, the last one listed sets that team's size type.
        MatchingTF matchingTF = Singleton<TFMng>.Instance.GetTF<MatchingTF>();

        int allySizeType = 0;
        int enemySizeType = 0;

        foreach(MatchingTF.UserInfo userInfo in matchingTF.listUserInfo)
        {
            switch(userInfo.team)
            {
                case MatchingTF.Team.Ally:
                    allySizeType = userInfo.sizeType;
                    break;
                case MatchingTF.Team.Enemy:
                    enemySizeType = userInfo.sizeType;
                    break;
            }
        }

        // Sizes 1–4 map to table key (ally−1)·4+enemy. For example, ally 2 and enemy 3 count up to
        // key 7. If either size is outside 1–4, no row is used and the position is left unchanged.
        int loopCount = 1;


        for(int i = 1; i < 5; i++)
        {
            for(int e = 1; e < 5; e++)
            {
                if (i == allySizeType && e == enemySizeType)
                {
                    THCameraPositionTable cameraPosition = Singleton<GTableMng>.Instance.Key2Item<int, THCameraPositionTable>(loopCount);

                    trans.position = new Vector3(cameraPosition.cameraPositionX, cameraPosition.cameraPositionY, cameraPosition.cameraPositionZ);
                    defaultVector = new Vector3(cameraPosition.cameraRotationX, cameraPosition.cameraRotationY, cameraPosition.cameraRotationZ);

                    trans.rotation = Quaternion.Euler(defaultVector);
                    offsetRot = trans.rotation;
                    defaultAngle = new Vector3(trans.rotation.x, trans.rotation.y, trans.rotation.z);

                    break;
                }

                loopCount++;
            }
        }


    }

    /// <summary>
    /// Each pose is placed relative to the bone's current position, and the coroutine waits
    /// dealyTime between poses. finishRotation is read with the same index, so it needs at least as
    /// many entries as finishPosition.
    /// </summary>
    IEnumerator FinishAction()
    {
        for(int i = 0; i < finishPosition.Count; i++)
        {
            trans.position = finishPosition[i] + boneTrans.position;
            trans.rotation = Quaternion.Euler(finishRotation[i]);
            
            yield return new WaitForSeconds(dealyTime);
        }

        Singleton<UIMng>.Instance.FindUI<BattleMainHudUI>().CloseUI(0f);
        Singleton<UIMng>.Instance.FindUI<SkillMainHudUI>().CloseUI(0f);
        Singleton<UIMng>.Instance.FindUI<PauseUI>().CloseUI(0f);
        
        if (Singleton<UIMng>.Instance.FindUI<TutorialGuide>() != null)
        {
            Singleton<UIMng>.Instance.FindUI<TutorialGuide>().CloseUI(0f);
        }

        yield break;
    }

    public void SetDealyTime(float time)
    {
        if (finishPosition != null)
        {
            // The whole time is divided by 60 and spread evenly across the poses. For example, 120
            // with 4 poses gives 0.5 per pose. Before Start assigns finishPosition, the call does
            // nothing and the delay stays 0.
            dealyTime = (time / 60) / finishPosition.Count;
        }
    }

    public void ShowChangeTurnAction(bool isEnamy)
    {
        showChangeAction = true;
        StartCoroutine("ChangeTurn", isEnamy);

    }

    IEnumerator ChangeTurn(bool isEnamy)
    {
        this.isEnamy = isEnamy;
        // The turn-change pose holds for 0.5 s. Then showChangeRotation lets the follow branch
        // glide back while keeping the turn-change rotation.
        yield return new WaitForSeconds(0.5f);
        showChangeAction = false;
        showChangeRotation = true;
    }
    public void ShowFinishAction()
    {
        showFinishAction = true;
        StartCoroutine("FinishAction");
    }

    public void EndFinishAction()
    {
        showFinishAction = false;
        showFinishRotation = true;
    }
    public override void OnActived()
    {}

    protected override void Update()
    {

       base.Update();

        // In turn-change framing, position and rotation are forced every frame, and the method
        // returns before the follow logic.
        if (showChangeAction)
        {
            if (!isEnamy)
            {
                trans.position = changePositionAlly + boneTrans.position;
                trans.rotation = Quaternion.Euler(GCamera.main.changeRotationAlly);
            }

            else
            {
                trans.position = changePositionEnamy + boneTrans.position;
                trans.rotation = Quaternion.Euler(GCamera.main.changeRotationEnamy);
            }

            return;
        }
        else if (showFinishAction)
        {
            // 아무일도 일어나지 않음

            return;
        }
        else
        {
            // 양쪽 캐릭터 Content Moving 

            Vector3 curTrans    = trans.position - offsetDist;
            Vector3 dest        = boneTrans.position;
            Vector3 distVec     = dest - curTrans;
            // The follow step uses addValue = min(1, 2·distance²). For example, distance 0.5 gives
            // 0.5, and in original-speed mode any distance over 2 jumps to 10. Otherwise the step
            // speed is the fixed cameraMoveSpeed.
            float distValue     = Mathf.Sqrt(distVec.sqrMagnitude);
            distVec.Normalize();

            float addValue      = Mathf.Min(1f, distValue * distValue * 2f);

            // 카메라 이동속도 원본과 수정된 버전 구분

            if (GCamera.main.originalMoveSpeed)
            {
                if (distValue > 2)
                    addValue = 10;
                curTrans        += distVec * (Time.deltaTime * addValue);
            }

            else
            {
                curTrans        += distVec * (Time.deltaTime * GCamera.main.cameraMoveSpeed);
            }

            distVec              = dest -  curTrans;

            // If the step didn't bring the camera closer (an overshoot), it snaps straight to the
            // bone.
            if (Mathf.Sqrt(distVec.sqrMagnitude) >= distValue)
            {
                curTrans   = dest;
            }

            if (showChangeRotation)
            {
                trans.position = curTrans + offsetDist;
                // Vector3 == compares within a small tolerance. The turn-change rotation is kept
                // until the follow offset is reached again, and only then does the normal rotation
                // come back.
                if (trans.position - boneTrans.position == offsetDist)
                {
                    showChangeRotation = false;
                }
            }

            else
            {
                trans.position = curTrans + offsetDist;
                trans.rotation = offsetRot;
            }

        }


        // After EndFinishAction, LookAt overrides the follow rotation every frame.
        if (showFinishRotation)
        {
            trans.LookAt(boneTrans);
            
        }
    }
}
