using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Collects touch gestures into flags for one frame; readers set reset to clear them on the next
/// Update.
/// </summary>
public class MAInputController : MAControllerBase {
	/// <summary>
	/// 觸碰區域(抓舉目前螢幕的觸碰畫面區域)
	/// </summary>
	public enum TouchArea {
		/// <summary>
		/// 未知(通常超過區域外時)
		/// </summary>
		None = 0,

		/// <summary>
		/// 左邊
		/// </summary>
		Left = 1,

		/// <summary>
		/// 右邊
		/// </summary>
		Right = 2,

		/// <summary>
		/// 中間
		/// </summary>
		Center = 4,
	}

	/// <summary>
	/// 是否碰觸了畫面
	/// </summary>
	public bool doTap {
		get;
		private set;
	} // 是否觸碰螢幕

	/// <summary>
	/// 碰觸區域
	/// </summary>
	public TouchArea tapArea {
		get;
		private set;
	} // 觸碰區域

	/// <summary>
	/// 是否短碰
	/// </summary>
	public bool doTouch {
		get;
		private set;
	} // 短碰(按一下)

	/// <summary>
	/// 短碰區域
	/// </summary>
	public TouchArea touchArea {
		get;
		private set;
	} // 觸碰區域

	/// <summary>
	/// 是否有滑動螢幕
	/// </summary>
	public bool doSwipe {
		get;
		private set;
	} // 為了滑動

	/// <summary>
	/// 滑動起始區域
	/// </summary>
	public TouchArea swipeBeginArea {
		get;
		private set;
	} // 滑動起始區域

	/// <summary>
	/// 滑動結束區域
	/// </summary>
	public TouchArea swipeEndArea {
		get;
		private set;
	} // 滑動終止區域

	/// <summary>
	/// 是否長碰(按住按鈕)
	/// </summary>
	public bool doHold {
		get;
		private set;
	}

	/// <summary>
	/// 長碰區域表
	/// </summary>
	public List<TouchArea> listHoldArea {
		get;
		private set;
	} // 長碰區域表

	/// <summary>
	/// 雙指長碰用House存放ID(用來跟短碰判定做個區別，先碰到的人，不該被誤判為單一短碰)
	/// </summary>
	Dictionary<int, TouchArea> dicTouchArea = new Dictionary<int, TouchArea>(); // 觸碰區域房間

	/// <summary>
	/// Reset flag
	/// </summary>
	public bool reset {
		get;
		set;
	} // 重置

	/// <summary>
	/// Short taps are paired: the second slot holds the latest tap, so two taps in the same frame
	/// become one combined touch.
	/// </summary>
	TouchArea lastShortTapArea;  // 上一次短碰區域
	TouchArea lastShortTapArea2;  // 上一次短碰區域
	float lastShortTabTime;      // 上一次短碰時間(交叉短碰用時間判定) 
	float lastShortTabTime2;     // 上一次短碰時間(2)

	/// <summary>
	/// Mentions component.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		listHoldArea = new List<TouchArea>();
	}

	/// <summary>
	/// Raises the enable event.
	/// </summary>
	void OnEnable() {
		Gesture.onMultiTapE       += OnMultiTap;
		Gesture.onTouchDownE      += OnTouchDown;
		Gesture.onTouchUpE        += OnTouchUp;
		Gesture.onDraggingStartE  += OnDraggingStart;
		Gesture.onDraggingEndE    += OnDraggingEnd;
	}

	/// <summary>
	/// Raises the disable event.
	/// </summary>
	void OnDisable() {
		Gesture.onMultiTapE      -= OnMultiTap;
		Gesture.onTouchDownE     -= OnTouchDown;
		Gesture.onTouchUpE       -= OnTouchUp;
		Gesture.onDraggingStartE -= OnDraggingStart;
		Gesture.onDraggingEndE   -= OnDraggingEnd;
	}

	/// <summary>
	/// Per fream
	/// </summary>
	protected override void Update() {
		// 整體重設值
		if (reset) ResetInput();
	}

	/// <summary>
	/// 重新設定輸入
	/// (理論上輸入只能持續一個FRAME，請每幀Update的最後重置輸入內容)
	/// </summary>
	public void ResetInput() {
		// tapArea and the finger table are left as they are.
		doTap = false;
		doTouch = false;
		doSwipe = false;
		doHold = false;

		touchArea = TouchArea.None;
		swipeBeginArea = TouchArea.None;
		swipeEndArea = TouchArea.None;

		listHoldArea.Clear();

		reset = false;
	}

	/// <summary>
	/// 取得觸碰區域
	/// </summary>
	/// <returns>The touch area.</returns>
	/// <param name="pos">Position.</param>
	TouchArea GetTouchArea(Vector2 pos) {
		// Areas are bit flags, so a quick double tap can report two at once, e.g. Left | Right =
		// 3.
		TouchArea area = TouchArea.None;

		// 畫面上方20%不觸發區域判定
		if (pos.y > Screen.height*0.8) return TouchArea.None;

		// 左右中三等份
		if (pos.x < Screen.width * 0.333f) {
			area |= TouchArea.Left;
		} else if (pos.x > Screen.width * 0.666f) {
			area |= TouchArea.Right;
		} else {
			area |= TouchArea.Center;
		}

		return area;
	}

	/// <summary>
	/// 多段YsTap
	/// </summary>
	/// <param name="tap">Tap</param>
	public void OnMultiTap(Tap tap) {
		TouchArea area = GetTouchArea(tap.pos);

		// 雙碰時不作待機處理
		if (Input.touchCount > 1) {
			// With more than one finger down the tap is only remembered for pairing, not reported.
			lastShortTapArea = area;
			lastShortTabTime = Time.time;
			return;
		}

		// 2個為1組
		if (lastShortTabTime2 == Time.time) {
			// A second tap in the same frame moves the first back 0.1 s, inside the 0.2 s window,
			// so the two merge.
			lastShortTabTime = Time.time - 0.1f; // 第二個雙碰項目不作處理
			lastShortTapArea = lastShortTapArea2;

			lastShortTabTime2 = 0.0f;
		}

		lastShortTabTime2 = Time.time;
		lastShortTapArea2 = area;

		// 用上一次碰撞做判定(快速連按觸發)
		if (Time.time - lastShortTabTime < 0.2f) {
			// Taps within 0.2 s of the remembered one combine both areas.
			this.touchArea  = area;
			this.touchArea |= lastShortTapArea;
			Debug.Log("DDD : " + this.touchArea);
			this.doTouch = true;

		} else {
			// 手指方向的觸碰擷取區域
			this.touchArea = area;

			// 短碰按鈕
			this.doTouch = true;
		}
	}

	/// <summary>
	/// Swipe
	/// </summary>
	/// <param name="dragInfo">Drag info</param>
	void OnDraggingStart(DragInfo dragInfo) {
		// 紀錄滑動開始位置
		swipeBeginArea = GetTouchArea(dragInfo.pos);
	}

	/// <summary>
	/// Swipe
	/// </summary>
	/// <param name="dragInfo">Drag info</param>
	void OnDraggingEnd(DragInfo dragInfo) {
		// Only flicks count as swipes; plain drags leave doSwipe unset.
		if (dragInfo.isFlick) {
			// 取得推動方向
			swipeEndArea = GetTouchArea(dragInfo.pos);

			// 輕揮判定
			this.doSwipe = true;
		}
	}

	/// <summary>
	/// 觸碰下去後調用
	/// </summary>
	/// <param name="touch">Touch.</param>
	public void OnTouchDown(Touch touch, bool bSkill = false) {
		// 觸碰
		doTap = true;

        Debug.Log("Touch Down1!");
		// Skill presses map to the bottom-left or bottom-right corner, giving Left or Right.
		if (bSkill == false) {
			tapArea = GetTouchArea(touch.position);
		} else {
			// 技能按下時，取得左下角(Left) 或 右下角(Right) 
			Vector2 setPos = Vector2.zero;
			if (touch.position.x < Screen.width * 0.5f) {
				setPos = Vector2.zero;
			} else {
				setPos = new Vector2(Screen.width, 0.0f);
			}
			tapArea = GetTouchArea(setPos);
		}

		// 觸碰區域
		if (dicTouchArea.ContainsKey(touch.fingerId)) {
			// 舊物出清(需要的是覆蓋行為)
			dicTouchArea[touch.fingerId] = tapArea;
		} else {
			// A repeated fingerId overwrites its area.
			dicTouchArea.Add(touch.fingerId, tapArea);
		}

		// 碰觸使用多數個數
		CheckHoldState();

        Debug.Log("Touch Down!");
	}

	/// <summary>
	/// 按下放開後
	/// </summary>
	/// <param name="touch">Touch.</param>
	public void OnTouchUp(Touch touch) {
        Debug.Log("Touch UP1!");
		// 觸碰區域
		if (dicTouchArea.ContainsKey(touch.fingerId)) {
			dicTouchArea.Remove(touch.fingerId);
		}

		// 碰觸使用多數個數
		CheckHoldState();
        Debug.Log("Touch UP2!");
	}

	/// <summary>
	/// 檢查碰觸
	/// </summary>
	void CheckHoldState() {
		// 至少需要2根手指
		if (dicTouchArea.Count < 2) {
			// A hold needs two or more fingers down; listHoldArea is then refilled with each
			// finger's area.
			doHold = false;
			return;
		}

		listHoldArea.Clear();
		foreach (KeyValuePair<int, TouchArea> pair in dicTouchArea) {
			listHoldArea.Add(pair.Value);
		}

		// 有長碰區域時，即為長碰
		if (listHoldArea.Count > 0) doHold = true;
	}
}
