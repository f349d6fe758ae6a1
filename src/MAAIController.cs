/*
 * Drives a computer-controlled fighter each frame from its battle state. In attack state it chains
 * attack actions, taking the follow-ups and wait windows from the attack Input signals in its own
 * action data. In defence state it watches the target's current attack and schedules a guard to
 * land on that attack's Hit frame. Both paths share the actionDelta timer. Guard success is a
 * random roll against a percentage built from difficulty and HP. Each path may activate one
 * stage-chosen skill, limited by the useSkillAI flag.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// AI Controller
/// </summary>
public class MAAIController : MAControllerBase {
	/// <summary>
	/// Actor information
	/// </summary>
	SFActor actorBase;

	/// <summary>
	/// Next attack information
	/// </summary>
	AttackInfo nextInfo;

    /// <summary>
    /// Target action that has already scheduled a guard. It is cleared when the target returns to
    /// Idle, so the same attack used again later is handled again.
    /// </summary>
    string lastTargetAttackAction;
    /// <summary>
    /// Guard action named by the target attack's Hit signal. It is used as the correct guard when
    /// the defence roll succeeds, and as the one to avoid when it fails.
    /// </summary>
    string defenceActionName;

	// Attack Information
	class AttackInfo {
		public string actionName;
		public string farActionName;
		/// <summary>
		/// Wait window in seconds before issuing this follow-up. The minimum is the Input signal's
		/// start frame plus its pre-input frames, and the maximum is its end frame, each divided by
		/// 30.
		/// </summary>
		public float orgiDeltaMin;
		public float orgiDeltaMax;
	}
	
	/// <summary>
	/// Attack actions as an information group
	/// </summary>
	Dictionary<string, List<AttackInfo>> dicAttackInfo = new Dictionary<string, List<AttackInfo>>();

	// 每個動作放置的時間(會扣掉前搖.當動作完成的一半時間+-亂數)
	float actionDelta = 2;

	// 防禦動作
	string[] guardList = { "Guard_L", "Guard_M", "Guard_R" };

	/// <summary>
	/// Mentions component as soon as the instance is loaded(Before the Start())
	/// </summary>
	protected override void Awake() {
		base.Awake();

		// 取得基本的Actor資訊
		actorBase = SundriesFunc.GetComponent<SFActor>(gameObject);
	}

	/// <summary>
	/// Before starting the first at time of Update
	/// Calculate the attack information of all actions.
	/// </summary>
	protected override void Start() {
		base.Start();

		// 分析動作訊號，並分析攻擊動作相關資訊
		CalculateAttackActionInfo();
	}

	/// <summary>
	/// Destroy is called when the app is closed.
	/// </summary>
	void OnDestroy() {
		dicAttackInfo.Clear();
	}

	/// <summary>
	/// Reset the state of this instance.
	/// </summary>
	public void Reset() {
		// 因為以前的資訊都不對了，所以全部清除!
		nextInfo = null;

		// 每個動作放置的時間(會扣掉前搖.當動作完成的一半時間+-亂數)
		actionDelta = 0;
	}

	/// <summary>
	/// Calculate all attack action information
	/// </summary>
	void CalculateAttackActionInfo() {
		// 跑所有動作
		for (int i = 0; i < actorBase.actionBase.GetElementCount(); ++i) {
			// 拿到動作元件
			ActionBase.ActionElement element = actorBase.actionBase.GetElement(i);

			// 準備攻擊資訊集
			List<AttackInfo> listInfo = null;
			// Actions sharing a name share one list, so their options merge.
			if (dicAttackInfo.ContainsKey(element.name)) {
				listInfo = dicAttackInfo[element.name];
			} else {
				// 該動作沒有任何攻擊資訊，新增之
				listInfo = new List<AttackInfo>();
				dicAttackInfo.Add(element.name, listInfo);
			}

			// 跑所有訊號
			foreach (ActionSignal sig in element.listSignal) {
				// 只找輸入訊號
				if (sig.signalName != "Input") {
					continue;
				}

				// 只找攻擊狀態的訊號
				InputSignal isig = sig.GetSignalStructure<InputSignal>();
				// Only Input signals applied in the Attack state become follow-up options.
				if (isig.applyState != InputSignal.applyStateEnum.Attack) {
					continue;
				}

				// 新增攻擊資訊
				AttackInfo info = new AttackInfo();
				info.actionName = isig.action;
				info.farActionName = isig.farAction;
				// Example: startFrame 9, preInputFrame 3 and endFrame 18 give a window of 0.4 to
				// 0.6 seconds.
				info.orgiDeltaMin = ((float)sig.startFrame / (float)30);
				info.orgiDeltaMax = ((float)sig.endFrame / (float)30);
				info.orgiDeltaMin += ((float)isig.preInputFrame / (float)30);
				listInfo.Add(info);
			}

			// 如果該攻擊沒有任何訊號，就移除之
			if (listInfo.Count == 0) {
				// Because empty lists are removed, every key in dicAttackInfo holds at least one
				// option, which the random index picks in UpdateAttack rely on.
				dicAttackInfo.Remove(element.name);
			}
		}
	}

	/// <summary>
	/// Per Frame
	/// </summary>
	protected override void Update() {
		base.Update();

		// 跑狀態分析
		switch (actorBase.battleState) {
			case SFActor.BattleState.Attack:
				// 如果可以做攻擊動作，就做攻擊動作
				if (actorBase.IsAttackable()) UpdateAttack();
				break;
			case SFActor.BattleState.Defence:
				// 如果可以做防禦動作，就做防禦動作
				if (actorBase.IsDefensible() && actorBase.conditionGuardFail == false) UpdateDefence();
				break;
		}
	}

	/// <summary>
	/// Attac Behavior per Frame
	/// </summary>
	void UpdateAttack() {
		// 扣動作計量
		actionDelta -= Time.deltaTime;
		// The timer only counts down while in Attack state and attackable, and no attack is issued
		// until it reaches zero.
		if (actionDelta > 0) {
			// 時間未到，無法做事
			return;
		}

		// 攻擊狀態未開放時，不做攻擊，待命
		if (actorBase.checkHit == false) return;

        // Below 20 stamina the AI waits without attacking.
        if (actorBase.stateBase.stamina < 20.0f)
        {
            // 體力不多時，不做攻擊
            return;
        }

		// 技能啟動中不做攻擊
		if (actorBase.targetActor.skillBase.skillState != MASkillBase.SkillState.None
            || actorBase.skillBase.skillState != MASkillBase.SkillState.None) {
			// 技能啟動中不做攻擊
			return;
		}


		// 確保動作在資料中
		string currentAction = actorBase.GetCurrentAction();
		// If the current action has no attack Input signals there is nothing to chain from, so the
		// AI waits.
		if (dicAttackInfo.ContainsKey(currentAction) == false) {
			// 動作訊息沒有資料
			return;
		}

		// 如果STAMINA不夠，就不要攻擊了
		if (actorBase.stateBase.stamina <= 0.0f) return;

		// 下一個動作設定
		AttackInfo info = nextInfo;
		// A follow-up stored when the previous attack was issued takes priority. Otherwise one
		// option of the current action is picked at random.
		if (info == null) {
			// 沒有指定下個動作，就隨機取得動作
			info = dicAttackInfo[currentAction][Random.Range(0, dicAttackInfo[currentAction].Count)];
		}

		// During the tutorial the AI waits until input is allowed. On the listed steps it replaces
		// the pick with the option whose action name ends in the attack type the guide asks for.
		if (!GameFrame.Instance.tutorialClear) {
			// 教學中尚未允許輸入，待命
			if (!GameFrame.Instance.tutorialInput) {
				return;
			}

			TutorialGuide.Stap nowStap = Singleton<UIMng>.Instance.FindUI<TutorialGuide>().tutorialStap;
			if ((nowStap == TutorialGuide.Stap.stap5_1) || (nowStap == TutorialGuide.Stap.stap5_2) || (nowStap == TutorialGuide.Stap.stap5_3)
			    || (nowStap == TutorialGuide.Stap.stap9_1) || (nowStap == TutorialGuide.Stap.stap6_1)) {
				// 依教學指定的攻擊方向選擇動作
				info = dicAttackInfo[currentAction].Find(x => x.actionName.Substring(x.actionName.Length - 1, 1).Contains(Singleton<UIMng>.Instance.FindUI<TutorialGuide>().GetAttackType()));
			}
		}

		// Find returns null when no option matches the tutorial's attack type, and the AI then
		// waits this frame.
		if (info == null) {
			return;
		}
		
		string action = info.actionName;
		// 離對方是遠距離攻擊?
		if (info.farActionName != string.Empty) {
			// 離對方是否足夠遠，夠的話就遠距離攻擊!
			Vector3 dist = actorBase.targetActor.trans.position - trans.position;
			// The far action is used when the distance to the target is at least farAttackLength;
			// otherwise the near action is used.
			float length = Mathf.Sqrt(dist.sqrMagnitude);
			if (length >= actorBase.stateBase.farAttackLength) {
				action = info.farActionName;
			}
		}
        
        // 技能發動確認
        CheckUseSkillAttack();

		// 開始執行攻擊行為
		actorBase.CmdAttack(action, 1f);

		// 攻擊狀態被使用
		actorBase.checkHit = false;

		// If the issued action has its own follow-ups, one is stored in nextInfo and the wait is
		// drawn from its window. Otherwise the wait is 1 to 1.5 seconds and the next pick is
		// random.
		if (dicAttackInfo.ContainsKey(info.actionName) == false) {
			// 動作訊息沒有資料
			actionDelta = Random.Range(1.0f, 1.5f);

			// 下個動作沒有定義
			nextInfo = null;
		} else {
			// 每個動作放置的時間(會扣掉前搖.當動作完成的一半時間+-亂數)
			nextInfo = dicAttackInfo[info.actionName][Random.Range(0, dicAttackInfo[info.actionName].Count)];
			actionDelta = Random.Range(nextInfo.orgiDeltaMin, nextInfo.orgiDeltaMax);
		}
		
        // 先前有SlowMotion的一律乘倍數
		int index = actorBase.actionBase.GetElementIndex(actorBase.GetCurrentAction());
		// A SlowMotion signal on the current action re-times its span: the normal duration is
		// subtracted and the span divided by the signal's frame value is added. Example: a 6-frame
		// span with frame 0.5 swaps 0.2 seconds for 0.4, lengthening the wait by 0.2.
		ActionSignal actionSignal = actorBase.actionBase.GetSignal(index, "SlowMotion", 0);
		if (actionSignal != null) {
			float time = (float)(actionSignal.endFrame - actionSignal.startFrame) / (float)30;
			actionDelta -= time;
			actionDelta += (float)(actionSignal.endFrame - actionSignal.startFrame) / (30.0f * actionSignal.GetSignalStructure<SlowMotionSignal>().frame);
		}
	}

    /// <summary>
    /// Activates at most one skill per fighter, since useSkillAI stays set once it is set. Above 50
    /// stamina it continues only on a 20 percent roll; at 50 or below it always continues. The flag
    /// is set before the stage switch, so a stage ID that is not listed uses up the chance without
    /// activating anything.
    /// </summary>
    void CheckUseSkillAttack()
    {
        // 已發動過技能
        if (actorBase.useSkillAI)
        {
            return;
        }

        // 機率...
        if ((actorBase.stateBase.stamina > 50.0f) && (Random.Range(0, 100) < 80)) {
            return;
        }
      
        // 主動技能啟動...
        actorBase.useSkillAI = true;

        // 發動哪個技能?
        switch (Singleton<TFMng>.Instance.GetTF<MatchingTF>().stageTableID)
        {
            case 203:
                actorBase.ActiveSkill(MASkillBase.ActiveSkill.DamageRecorvery);
                break;

            case 403:
                actorBase.ActiveSkill(MASkillBase.ActiveSkill.StaminaRecorvery);
                break;

            case 503:
                actorBase.ActiveSkill(MASkillBase.ActiveSkill.DamageRecorvery);
                break;

            case 303:
            case 903:
                actorBase.ActiveSkill(MASkillBase.ActiveSkill.PosionDamage);
                break;

            case 1001:
                actorBase.ActiveSkill(MASkillBase.ActiveSkill.GuardFail);
                break;

            case 1101:
                actorBase.ActiveSkill(MASkillBase.ActiveSkill.StaminaRecorvery);
                break;
        }
    }

    /// <summary>
    /// Same one-time flag and stamina roll as CheckUseSkillAttack, with defensive skills chosen by
    /// stage.
    /// </summary>
    void CheckUseSkillDefence()
    {
        // 已發動過技能
        if (actorBase.useSkillAI)
        {
            return;
        }

        if ((actorBase.stateBase.stamina > 50.0f)
            && (UnityEngine.Random.Range(0, 100) < 80))
        {
            return;
        }

        // 主動技能啟動...
        actorBase.useSkillAI = true;

        // 發動哪個技能?
        switch (Singleton<TFMng>.Instance.GetTF<MatchingTF>().stageTableID)
        {
            case 603:
                actorBase.ActiveSkill(MASkillBase.ActiveSkill.DefenceRecovery);
                break;

            case 803:
                actorBase.ActiveSkill(MASkillBase.ActiveSkill.DamageReflect);
                break;
        }
    }
	
	/// <summary>
	/// Deffence Behavior per Frame
	/// </summary>
	void UpdateDefence() {
        // 菜單中防禦太過殺手...
        if (GameFrame.Instance.tutorialClear == false)
        {
            // 尋找對應Cutorial
            TutorialGuide tutorial = Singleton<UIMng>.Instance.FindUI<TutorialGuide>();
            // During the tutorial the AI does not guard if no guide UI is found or on the listed
            // steps.
            if (tutorial == null)
            {
                // 沒有，跳出
                return;
            }

            TutorialGuide.Stap nowStap = Singleton<UIMng>.Instance.FindUI<TutorialGuide>().tutorialStap;
            if ((nowStap == TutorialGuide.Stap.stap8_1) || (nowStap == TutorialGuide.Stap.stap9_1))
            {
                // 沒有，跳出
                return;
            }
        }

		// lastTargetAttackAction keeps one attack from being scheduled twice, and the target
		// returning to Idle clears it.
		if (actorBase.targetActor.GetCurrentAction() == "Idle") {
			lastTargetAttackAction = string.Empty;
		}

        // 判定進入防禦時間...等同於敵方被攻擊時...情形
        if ((actorBase.targetActor.GetCurrentAction().Contains("Attack_")) 
            && (actorBase.GetCurrentAction() == "Idle")
            && (lastTargetAttackAction != actorBase.targetActor.GetCurrentAction() )) {

			// 敵方攻擊訊號
            int           index            = actorBase.targetActor.actionBase.GetElementIndex(actorBase.targetActor.GetCurrentAction());
            // The target's first Hit signal gives the guard action and the hit time. Its
            // SlowMotion signal, if any, stretches that time the same way as in UpdateAttack.
            ActionSignal  actionSignal     = actorBase.targetActor.actionBase.GetSignal(index, "Hit", 0);
            ActionSignal  actionSlowSignal = actorBase.targetActor.actionBase.GetSignal(index, "SlowMotion", 0);

            // HitSignal 
            HitSignal     hitSignal        = null;
            SlowMotionSignal slowSignal    = null;
            if (actionSignal != null) {
                // Hit訊號資訊
                hitSignal = actionSignal.GetSignalStructure<HitSignal>();
            }

            if (actionSlowSignal != null) {
                slowSignal = actionSlowSignal.GetSignalStructure<SlowMotionSignal>();
            }


			// 如果有Hit訊號.....
			if (hitSignal != null) {
                //　攻擊者防禦時機...
				int           indexGuard    = actorBase.actionBase.GetElementIndex(hitSignal.guardAction);
				// GuardTiming is read from this actor's guard action, so the guard starts early
				// enough for its timing frame to meet the hit.
				ActionSignal  signalGuard   = actorBase.actionBase.GetSignal(indexGuard, "GuardTiming", 0);

                // 決定，AI要發生防禦動作的時機...
                // =(hit訊號時間) - (guard出現時機)
                // ＊具體來說...
                // 例如Hit訊號出現在0.36sec，而guard出現在0.13的話...
                // 本動作設定的時間會是(0.36-0.13) = 0.23sec
                float   time = ((float)actionSignal.startFrame / (float)30);

                // 有ＳＬＯＷ設定時...
                if (actionSlowSignal != null) {
                    float   stime = (float)(actionSlowSignal.endFrame - actionSlowSignal.startFrame) / (float)30;
                    time -= stime;
                    time += (float)(actionSlowSignal.endFrame - actionSlowSignal.startFrame) / (30.0f * slowSignal.frame);
                }

                if (signalGuard != null) {
    				// Example: a hit at 0.36 s and a guard timing of about 0.13 s give 0.23 s.
    				// That value is then shifted by -0.5 to +0.02 s, so the guard mostly starts
    				// earlier.
    				actionDelta = time - ((float)signalGuard.startFrame / (float)30);
                    actionDelta += UnityEngine.Random.Range(-0.5f, 0.02f);
                }
                else {
                    // 如果對方沒有設定防禦訊號，AI就抓一個固定值開始防禦
                    actionDelta = time - 0.2f;
                }

                // Clamped to 0.01 so the timer stays positive and the countdown below runs at
                // least once.
                actionDelta = Mathf.Max(actionDelta, 0.01f);

                // 被攻擊後(本次)，需前往防禦的動作!?
				defenceActionName = hitSignal.guardAction;
			}

			// 被攻擊時間點待確認(hit時間反算): lastTargetAttackAction
			lastTargetAttackAction = actorBase.targetActor.GetCurrentAction();
		}
        
        //  如果計時還沒有到...
		if (actionDelta > 0) {
			// The guard fires only if the timer runs out while this actor is Idle. If the actor is
			// busy, the timer is left at or below zero and no guard is issued for that attack.
			actionDelta -= Time.deltaTime;
			if (actionDelta <= 0 && actorBase.GetCurrentAction() == "Idle") {
                // 計時時間到...執行防禦
                // ＊進到這裡代表「必須防禦」的意思...
                // ＊先是防禦行為，再用亂數決定要不要防禦 
				if (CheckDefence(actorBase.stateBase.difficulty)) {
                    CheckUseSkillDefence();
                    // 要防禦
                    actorBase.CmdDefence(defenceActionName);
                    
                    // 動作做過，不再理會之。
					actionDelta = 0;
				}
				else {
                    // 不防禦！就防禦個其他方向...
					while (true) {
						// On a failed roll a random guard other than the correct one is drawn,
						// repeating until it differs.
						string action = guardList[Random.Range(0, guardList.Length)];
						if (defenceActionName != action) {
							actorBase.CmdDefence(action);
						
                            // 動作做過，不再理會之。
							actionDelta = 0;
							break;
						}
					}
				}
			}
		}
	}

	// 確認防禦
	bool CheckDefence(TableEnum.EnamyDifficulty diff) {

		// Random.Range with ints excludes 100, so check runs from 0 to 99 and a value of 70
		// succeeds 70 times in 100.
		int check = Random.Range(0, 100);
		if (check < GetDefence(diff)) {
			return true;
		}

		return false;
	}

	// 防禦成功機率(0以上的數字)
	int GetDefence(TableEnum.EnamyDifficulty diff) {
        // Novice類...
		if ((diff == TableEnum.EnamyDifficulty.Balance)
         || (diff == TableEnum.EnamyDifficulty.AttackUp)
         || (diff == TableEnum.EnamyDifficulty.DefenceUp)) {
			return 70;
		}

		// For other difficulties the base is 50. Subtract 20 at 80 percent HP or more, add 20
		// below 50 percent, then add 10 per enum step above 1. Example: HP 90 of 100 with
		// difficulty value 3 gives 50 - 20 + 20 = 50.
		int percent = 50;
        // HP溢出時(狀況良好)
		if (actorBase.stateBase.hp >= actorBase.stateBase.maxHp * 0.8f) {
			percent -= 20;
		} else if (actorBase.stateBase.hp < actorBase.stateBase.maxHp * 0.5f) {
            // HP低落時(狀況不佳)
			percent += 20;
		}

		// 難易度高一次，防禦提高10
		percent += ((int)diff - 1) * 10;

        return percent;
	}
}
