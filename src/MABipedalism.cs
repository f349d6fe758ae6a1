/*
 * Moves an actor along a TraceLine path measured from 0 to 1. Start snaps traceDelta to the
 * nearest sampled point. Each Update in Attack, Defence or Wait state advances traceDelta by the
 * animation's motion plus queued movement and places the actor on the path. The actor is kept on
 * its own side of the target along x, and movement is zeroed after each use.
 */
using UnityEngine;

/// <summary>
/// Bipedalism
/// </summary>
public class MABipedalism : MAMovementBase {
	/// <summary>
	/// Actor information
	/// </summary>
	SFActor actorBase;

	/// <summary>
	/// Animation
	/// </summary>
	MBAniBase aniBase;

	/// <summary>
	/// 換方向後最終位置
	/// </summary>
	public Vector3 tracePos {
		get;
		private set;
	}

	/// <summary>
	/// Trace point on traceDelta rate
	/// 描密線(只是我們用來描線用的參考線，不是地板、牆壁作碰撞偵測的地方)偏移量(軌跡位置)
	/// </summary>
	public float traceDelta {
		get;
		private set;
	}

	/// <summary>
	/// Mentions component.
	/// </summary>
	protected override void Awake() {
		base.Awake();

		// actor基本STATE
		actorBase = SundriesFunc.GetComponent<SFActor>(gameObject);

		// 播放圖
		aniBase = SundriesFunc.GetComponent<MBAniBase>(gameObject);

		// 取得描線器
		traceBase = SundriesFunc.GetComponent<TraceLine>(gameObject);
	}

	protected override void Start() {
		base.Start();

		// 最近的點轉換
		float distance = float.MaxValue;
		float delta = 0.0f;
		// Samples traceBase.length evenly spaced points; with length 10 these are 0, 0.1 up to
		// 0.9, and the closest by squared distance wins.
		for (int i=0; i<(int)traceBase.length; ++i) {
			float currentDelta = (1.0f / traceBase.length) * i;
			Vector3 dist = traceBase.GetPointAt(currentDelta) - trans.position;
			if (dist.sqrMagnitude < distance) {
				distance = dist.sqrMagnitude;
				delta = currentDelta;
			}
		}
		traceDelta = delta;
	}

	protected override void Update() {
		base.Update();

		// 所有角色可能位置都不會面對對方的狀況，特別是移動距離過大時還是會圍攏回來
		if (actorBase.battleState != SFActor.BattleState.Attack
         && actorBase.battleState != SFActor.BattleState.Defence
			&& actorBase.battleState != SFActor.BattleState.Wait) {
			return;
		}

		// 強制性全體同步面對方向
		if (actorBase.isAlly) {
			// Allies stay left of the target and others stay right. Crossing over snaps the actor
			// 1 unit to its own side and skips the rest of the frame.
			if (transform.position.x >= actorBase.targetActor.trans.position.x) {
				trans.position = new Vector3(actorBase.targetActor.trans.position.x-1, trans.position.y, trans.position.z);
				return;
			}
		}
		if (!actorBase.isAlly) {
			if (transform.position.x <= actorBase.targetActor.trans.position.x) {
				trans.position = new Vector3(actorBase.targetActor.trans.position.x+1, trans.position.y, trans.position.z);
				return;
			}
		}

		// 動畫偏差取得
		Vector3 calcAniDistnace = aniBase.calcAniDistnace;
		movement += Vector3.right * calcAniDistnace.x;
		movement += Vector3.forward * calcAniDistnace.z;

		// 前往下一個位置
		float delta = traceDelta;

		// 接近的距離後百分比
		float percent = (1.0f / traceBase.length);

		// 現在的距離後百分比幾成
		traceDelta += percent * ((traceDirection == TraceDirection.Forward) ? movement.z : -movement.z);

		// 超過描密線偏移值過大，就不繼續了!
		endOfTrace = false;
		// One unit of movement.z moves 1/length along the path, reversed when traceDirection is
		// Backward. Clamping keeps the actor on the path, and reaching either end sets endOfTrace.
		traceDelta = Mathf.Clamp01(traceDelta);
		if (traceDelta <= 0 || traceDelta >= 1.0f) {
			endOfTrace = true;
		}

		// 偏差回復
		Vector3 pos = traceBase.GetPointAt(delta);
		// The actor's offset from its old path point is carried over. Above 0.1 it shrinks by a
		// deltaTime fraction of itself each frame, so drift eases back onto the path.
		Vector3 fixVec = transform.position - pos;
		if (Mathf.Sqrt(fixVec.sqrMagnitude) > 0.1f) {
			fixVec -= fixVec * (Time.deltaTime * 1.0f);
		}

		// 實際位置計算
		tracePos = traceBase.GetPointAt(traceDelta);
		Vector3 newPos = tracePos + fixVec;
		trans.position = newPos;

		// 映射到當前路線位置的軌跡(為了感覺有面對當前方向)
		Vector3 newDir = traceBase.GetPointAt(traceDelta + ((traceDirection == TraceDirection.Forward) ? 0.01f : -0.01f)) - tracePos;
		newDir.y = 0.0f;
		newDir.Normalize();
		trans.forward = newDir;

		// 移動計量歸零
		movement = Vector3.zero;
	}
}
