/*
 * Runs a skill contest between this actor and its target. Entering DoCompete queues clash actions
 * for both sides and switches to an action camera. For an ally using ComboHit it also opens a
 * tapping UI with an empty gauge and a competeTime limit. Update ends the contest as a win when
 * the gauge fills or a loss when the timer stops, and any result then returns the state to None.
 * Hit, guard and attack-hit events store the damage they carry in skillDamage.
 */
using UnityEngine;

public class MAActiveStoneSkill : MASkillBase {
	/// <summary>
	/// 輸入行為
	/// </summary>
	MAInputController inputBase;

	DeltaImp enemyGaugeSyncDelta = new DeltaImp(0.5f, DeltaImp.VariationType.Loop, true);

	/// <summary>
	/// 用於取得基本資訊
	/// </summary>
	protected override void Awake() {
		base.Awake();

		inputBase = SundriesFunc.GetComponent<MAInputController>(gameObject);
		// Loads competeGauge and competeTime from the skill table; OpenCompete uses competeTime as
		// the contest timer limit.
		MatchingSkillTableValue("competeGauge");
		MatchingSkillTableValue("competeTime");
	}
	
	/// <summary>
	/// Whether it can use this skill
	/// </summary>
	/// <returns><c>true</c> if this skill is usable; otherwise, <c>false</c>.</returns>
	public override bool IsUsable() {
		// 沒有基本資訊不能動
		if (actorBase == null) return false;

		// 只有本地玩家可以動作
		if (!actorBase.isLocalActor) return false;

		// 攻擊時機...可使用...
		if (!actorBase.IsAttackable()) return false;

		// 對方有石化也不能用
		if (actorBase.targetActor.skillBase.skillState != SkillState.None) return false;
        
		// Usable only by the local actor, while attackable, and while the target has no skill
		// running.
		return true;
	}

	/// <summary>
	/// To the trigger event
	/// </summary>
	/// <param name="triggerEvent">Trigger event.</param>
	/// <param name="parameters">Parameters.</param>
	public override void OnTriggerEvent(TriggerEvent triggerEvent, params object[] parameters) {
		// parameters[0] carries the damage for each recorded event. Convert.ToSingle accepts any
		// boxed numeric type.
		switch (triggerEvent) {
			case TriggerEvent.OnHit: {
				// 記錄技能傷害
				float damage = System.Convert.ToSingle(parameters[0]);
				float delta = System.Convert.ToSingle(parameters[1]);
				skillDamage = damage;

				} break;

			case TriggerEvent.OnGuard: {
				// 記錄技能傷害
				float damage = System.Convert.ToSingle(parameters[0]);
				float delta = System.Convert.ToSingle(parameters[1]);
				skillDamage =damage;
				} break;

			case TriggerEvent.OnAttackHit: {
				// 攻擊成功時，記錄技能傷害
				float damage = System.Convert.ToSingle(parameters[0]);
				skillDamage = damage;
				} break;
			case TriggerEvent.OnAttackBlock: {
				// 攻擊是否被弾返
				} break;
		}
	}

	/// <summary>
	/// 27.技能顯示
	/// </summary>
	/// <param name="show">If set to <c>true</c> show.</param>
	public void ShowSkill(bool show, bool ally) {
		// When ally is true this actor's own display flag is set; otherwise the target skill's
		// flag is set.
		if (ally) {
			showSkill = show;
		} else {
			actorBase.targetActor.skillBase.showSkill = show;
		}
	}

	/// <summary>
	/// 將石化度算進攻擊總數(發動者為攻擊方時)
	/// </summary>
	float CheckStoneSkillGauge(float value) {
		// 石化值有刷新的話...強化與石化的屬性設定
		if (actorBase.stoneSkillGaugeUp > 0) {
			// Each point of stoneSkillGaugeUp adds 10 percent, so 3 points turn 100 into 130.
			value += (value * (actorBase.stoneSkillGaugeUp * 0.1f));	
		}

		return value;
	}

	/// <summary>
	/// Start to skill
	/// </summary>
	public override void BeginSkill() {
		// 技能開始執行時，啟用該技能的發動

		base.BeginSkill();
	}

	protected override void Update() {
		base.Update();

		switch (skillState) {
			// -------1. 力比べ
			case SkillState.DoCompete: {
				// 攻撃側によるCompleteが終了したかの判定
				if (IsCompeteUser()) {
					// 力比べ中はゲージを満たせば勝ち、時間切れで負け
					if (skillUI != null && !remainCompete.Update()) {
						// With the contest UI open, the contest is lost when remainCompete.Update
						// returns false. It is won when the skill is shown and either no UI was
						// opened or the gauge ratio has reached 1.
						ChangeSkillState(SkillState.ResultLose);
					// 石化スキル発動者の確認は、showSkillで可能
					} else if (showSkill && (skillUI == null || allyGaugeRatio >= 1.0f)) {
						ChangeSkillState(SkillState.ResultWin);
					}
				} else {
					// Completeの制限時間を更新
					remainCompete.Update();
				}
				} break;

			// -------9. ResultWin (Skill Success)
			// --------10. Result lose (Defenseless Success)
			case SkillState.ResultWin:
			// A result lasts one frame: the display is hidden and the state returns to None.
			case SkillState.ResultLose: {
				// 石化スキル結果を表示
				ShowSkill(false, true);

				// 石化スキル終了
				ChangeSkillState(SkillState.None);
				} break;
		}
	}

	/// <summary>
	/// Change the state of skill
	/// </summary>
	protected override void ChangeSkillState(SkillState state) {
		// 呼叫基礎
		base.ChangeSkillState(state);

		// 結果... 勝敗有關的話，弄到顯示結束
		// 石化石...
		if (state == SkillState.ResultWin) {
			while (true) {
				if (showSkill) break;
			}
		}

		// 力比べの結果を知らせて画面を閉じる
		if (skillUI != null && state != SkillState.DoCompete) {
			// Any state other than DoCompete closes the open contest UI and clears skillUI, then
			// shows the alarm for the new state.
			skillUI.CloseUI();
			skillUI = null;
			Singleton<UIMng>.Instance.FindUI<SkillStateAlarmUI>().OpenUI(state);
		}

		switch (skillState) {
			case SkillState.DoCompete: {
				// 自分が石化スキルの発動者
				// ----WAIT_STATE_CLASH_ATTACK->ConvertToIdle_ActionAttacker
				// ----WAIT_STATE_CLASH_DEFENCE->ConvertToDefense_ActionAttacker
				// 自分が防御の発動者
				// ----WAIT_STATE_CLASH_ATTACK->ConvertToIdle_ActionDefender
				// ----WAIT_STATE_CLASH_DEFENCE->ConvertToDefense_ActionDefender
				if (actorBase.skillBase.useSkill == ActiveSkill.ComboHit) {
					// 石化石兩者情形
					// 對發動者：後手必殺的拳技行為 => 敵：當格檔的話 如受傷動作中..
					actorBase.SetActionQueue("Skill_ExplosiveBeat_Block", 0);
					// ComboHit user: this actor blocks and the target fails. Only an ally opens
					// the tapping contest UI.
					actorBase.targetActor.SetActionQueue("Skill_ExplosiveBeat_Fail", 0);

					ShowActionCamera(true, actorBase.skillBase.useSkill);
					if (actorBase.isAlly) OpenCompete(Singleton<UIMng>.Instance.FindUI<SpeedTapSkillUI>());
				} else if (
				    // 玄武或白虎一定會成功...(不管另一方是拳技或蟻踩)
				    (actorBase.targetActor.skillBase.useSkill == ActiveSkill.DamageReflect)
				    || (actorBase.targetActor.skillBase.useSkill == ActiveSkill.DefenceRecovery)
				    || (actorBase.targetActor.skillBase.useSkill == ActiveSkill.PowerReflect)) {
					// 玄武 白虎是一定會贏的...展示
					actorBase.targetActor.SetActionQueue("Igh_Defence", 0);
					// A target using DamageReflect, DefenceRecovery or PowerReflect has its
					// defence staged, and the camera follows the target.
					actorBase.SetActionQueue("Skill_ExplosiveBeat_Fail", 0);

					ShowActionCamera(false, actorBase.targetActor.skillBase.useSkill);
				} else {
					// 雙方技能相同...
					actorBase.SetActionQueue("Igh_Attack", 0);
					actorBase.targetActor.SetActionQueue("Skill_ExplosiveBeat_Fail", 0);

					ShowActionCamera(true, actorBase.skillBase.useSkill);
				}
				} break;

			case SkillState.ResultWin: {
				// 石化スキル発動者
				// ----WAIT_STATE_ACTION_ACTIVESKILL_ATTACKER->ConvertToIdle_ActionAttackerEnchant
				// 石化スキル防御者
				// ----WAIT_STATE_ACTION_ACTIVESKILL_DEFENDER->ConvertToAttacked_HitAction
				if (actorBase.skillBase.useSkill == ActiveSkill.ComboHit) {
					// 發動者
					actorBase.SetActionQueue("Skill_ExplosiveBeat_Success", 0);

					// 受動者
					actorBase.targetActor.SetActionQueue("Skill_ExplosiveBeat_Hit",0);
				}
				} break;

			// 敗北側は処理なし
			case SkillState.ResultLose:
				// Losing clears this actor's active skill.
				actorBase.ActiveSkill(ActiveSkill.None);
				break;
		}
	}

	/// <summary>
	/// 力比べ: 画面を開いてゲージを空にし、制限時間を測る
	/// </summary>
	void OpenCompete(SkillUIBase ui) {
		// The gauge is emptied and the timer restarted at competeTime before the UI opens with
		// this skill as its currentSkill.
		allyGauge = 0f;
		remainCompete.Reset(competeTime);
		skillUI = ui;
		skillUI.currentSkill = this;
		skillUI.OpenUI();
		Singleton<UIMng>.Instance.FindUI<SkillStateAlarmUI>().OpenUI(SkillState.DoCompete);
	}

	void ShowActionCamera(bool ally, ActiveSkill skill) {
		// 設定があってから...
		(GCamera.main).gameObject.SetActive(false);

		// The main camera is turned off, and the camera of the side whose skill is shown is turned
		// on with that side's skill and table ID.
		if (ally) {
			actorBase.ActionCamera.gameObject.SetActive(true);
			actorBase.ActionCamera.GetComponent<ActionCamera>().ShowSkillAction((int)actorBase.skillBase.useSkill, true, (GameFrame.EnamyCharacter)actorBase.actorTableID);
		} else {
			actorBase.targetActor.ActionCamera.gameObject.SetActive(true);
			actorBase.targetActor.ActionCamera.GetComponent<ActionCamera>().ShowSkillAction((int)actorBase.targetActor.skillBase.useSkill, false, (GameFrame.EnamyCharacter)actorBase.targetActor.actorTableID);
		}

		Singleton<UIMng>.Instance.FindUI<SkillMainHudUI>().ShowSkillText(skill);
	}
}
