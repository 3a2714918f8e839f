/*
 * Plays one action of a fight unit as a series of poses on a fixed 0.2 second step, calling
 * ChangeRJ for each step, making every target take the hit near the end, and then calling
 * FinishSkill. When no action is playing and the unit is alive, it loops a status motion instead.
 * It also runs a red hit flash that turns back to white and a jump-in slide from off to the side
 * into StartPos. SetReferences must come first, because Update and SetCurrentAction do nothing
 * while the unit is null. Each frame, Update handles the jump first, then the hit light, then
 * either the action or the status motion, with the action taking priority.
 */
using System;
using UnityEngine;
using Game.Data;
using Game.Type;

/// <summary>
/// 戰鬥單位一次行動的播放 : 依動作資料逐段換姿勢, 命中時讓目標受擊, 播完結束技能
/// </summary>
public class COnceAttackMng : MonoBehaviour
{
	/// <summary>
	/// A step advances once the accumulated deltaTime reaches this value. The timer then resets to
	/// zero, so any time past 0.2 in that frame is dropped.
	/// </summary>
	private const float C_StepTime = 0.2f;		// 每段動作的時間
	private const float C_HitLightTime = 0.15f;	// 受擊閃光時間
	private const float C_JumpInTime = 0.5f;	// 跳入戰場的時間
	/// <summary>
	/// Horizontal distance, in local units, from StartPos to the point where the jump-in begins.
	/// </summary>
	private const float C_JumpInDist = 200f;

	private CFightUnit m_cUnit;
	private E_FightPartyKind m_eParty = E_FightPartyKind.None;
	private CFightRoleAction m_cRoleAct;

	private CH_TMotionInfo_RunTime m_rMotion;
	private bool m_bBeHit = false;
	private bool m_bActing = false;
	/// <summary>
	/// Makes sure targets are hit only once per action, even though UpdateAction and ClearOnce can
	/// each call ShowAllBlood more than once.
	/// </summary>
	private bool m_bBloodShown = false;
	/// <summary>
	/// This is a 1-based pose index while an action plays and 0 when idle.
	/// </summary>
	private int m_iMotionCount = 0;
	private float m_fStepTimer = 0f;

	private CH_TMotionInfo_RunTime m_rStatus;
	private bool m_bHasStatus = false;
	private int m_iStatusProgress = 0;
	private float m_fStatusTimer = 0f;

	private float m_fHitLightTimer = 0f;
	/// <summary>
	/// A negative value means no jump is running. JumpIn sets it to 0, and UpdateJumpIn sets it
	/// back to -1 on arrival.
	/// </summary>
	private float m_fJumpTimer = -1f;
	private Vector3 m_v3JumpFrom;

	/// <summary>
	/// Set true by StartBeHitLightsPlay and cleared by UpdateHitLight once C_HitLightTime has run
	/// out.
	/// </summary>
	public bool IsActinbBeHit = false;		// 受擊閃光中

	/// <summary> 目前播到第幾段動作 </summary>
	public int CurrentMotionCount
	{
		get { return m_iMotionCount; }
	}

	/// <summary> 狀態動作播到第幾段 </summary>
	public int StatusMotionProgress
	{
		get { return m_iStatusProgress; }
	}

	public void SetReferences(CFightUnit cUnit, E_FightPartyKind eParty, CFightRoleAction cRoleAct)
	{
		m_cUnit = cUnit;
		m_eParty = eParty;
		m_cRoleAct = cRoleAct;
	}

	/// <summary>
	/// 開始播放一次行動
	/// </summary>
	public void SetCurrentAction(COneSkillData cSkill, CH_TMotionInfo_RunTime rMotion, bool bBeHit)
	{
		// Without a unit nothing starts, and any earlier action state stays as it was.
		if (m_cUnit == null)
			return;
		m_rMotion = rMotion;
		m_bBeHit = bBeHit;
		m_bActing = true;
		m_bBloodShown = false;
		// Pose 1 is shown right away by the ChangeRJ below, so the first UpdateAction tick moves
		// on to pose 2.
		m_iMotionCount = 1;
		m_fStepTimer = 0f;
		// With zero points or no RJ the action still starts and ends on the first tick. For a
		// total of 0: count 1 >= -1 shows the hits, count becomes 2, 2 <= 0 fails, and FinishSkill
		// runs.
		if (rMotion.MotionTotalPoint > 0 && rMotion.MotionRj != null)
			m_cUnit.ChangeRJ();
	}

	/// <summary>
	/// 還沒顯示的命中全部顯示 (目標受擊)
	/// </summary>
	public void ShowAllBlood()
	{
		// Does nothing when no action is playing, when the action was started with bBeHit true, or
		// when the hits were already shown for this action.
		if (!m_bActing || m_bBeHit || m_bBloodShown || m_cUnit == null || CFightUI.Instance == null)
			return;
		m_bBloodShown = true;
		// Each target is looked up by column and row on the fight UI, and empty cells are skipped.
		for (int i = 0; i < m_cUnit.CurrTargetList.Count; i++)
		{
			TOneTargetInfo rTarget = m_cUnit.CurrTargetList[i];
			CFightUnit cTarget = CFightUI.Instance.GetFighter(rTarget.Col, rTarget.Row);
			if (cTarget == null)
				continue;
			cTarget.DoBeHit();
			cTarget.SyncHP();
		}
	}

	/// <summary>
	/// 中止目前的行動
	/// </summary>
	public void ClearOnce()
	{
		// Aborting an action still plays any hits that have not been shown and syncs the targets'
		// HP. Unlike a normal finish, FinishSkill is not called.
		ShowAllBlood();
		m_bActing = false;
		m_bBeHit = false;
		m_iMotionCount = 0;
		m_fStepTimer = 0f;
	}

	public void SetStatusMotion(CH_TMotionInfo_RunTime rMotion)
	{
		m_rStatus = rMotion;
		// The status motion plays only when it has points and an RJ. This keeps MotionTotalPoint
		// above 0 for the modulo in UpdateStatus.
		m_bHasStatus = rMotion.MotionTotalPoint > 0 && rMotion.MotionRj != null;
		m_iStatusProgress = m_bHasStatus ? 1 : 0;
		m_fStatusTimer = 0f;
	}

	/// <summary>
	/// 停止狀態動作 (bResetPose : 回到備戰姿勢)
	/// </summary>
	public void ClearStatusMotion(bool bResetPose)
	{
		m_bHasStatus = false;
		m_iStatusProgress = 0;
		m_rStatus = default(CH_TMotionInfo_RunTime);
		if (bResetPose && m_cUnit != null && !m_cUnit.IsDead)
			m_cUnit.SetPose(E_Pose.Prepare);
	}

	/// <summary>
	/// 受擊閃光
	/// </summary>
	public void StartBeHitLightsPlay()
	{
		IsActinbBeHit = true;
		m_fHitLightTimer = C_HitLightTime;
		if (m_cRoleAct != null)
			m_cRoleAct.ChangeSpriteColor(Color.red);
	}

	/// <summary>
	/// 從場外跳進自己的位置
	/// </summary>
	public void JumpIn()
	{
		if (m_cUnit == null || m_cUnit.RoleContainer == null)
			return;
		// The Left party, or a unit with no party whose Col is above 2, starts on the +x side. For
		// example, None with Col 3 gives StartPos + 200. Every other unit starts on the -x side.
		float fSide = (m_eParty == E_FightPartyKind.Left || (m_eParty == E_FightPartyKind.None && m_cUnit.Col > 2)) ? 1f : -1f;
		m_v3JumpFrom = m_cUnit.StartPos + new Vector3(fSide * C_JumpInDist, 0f, 0f);
		m_cUnit.RoleContainer.transform.localPosition = m_v3JumpFrom;
		m_fJumpTimer = 0f;
		m_cUnit.SetPose(E_Pose.Jump);
	}

	void Update()
	{
		if (m_cUnit == null)
			return;
		UpdateJumpIn();
		UpdateHitLight();
		// A playing action takes priority, and the status loop runs only when the unit is idle and
		// alive.
		if (m_bActing)
			UpdateAction();
		else if (m_bHasStatus && !m_cUnit.IsDead)
			UpdateStatus();
	}

	private void UpdateAction()
	{
		m_fStepTimer += Time.deltaTime;
		if (m_fStepTimer < C_StepTime)
			return;
		m_fStepTimer = 0f;
		// 最後一段打中目標
		if (m_iMotionCount >= m_rMotion.MotionTotalPoint - 1)
			ShowAllBlood();
		m_iMotionCount++;
		if (m_iMotionCount <= m_rMotion.MotionTotalPoint && m_rMotion.MotionRj != null)
		{
			m_cUnit.ChangeRJ();
			return;
		}
		// Covers the case where the branch above never fired, for example when MotionRj is null
		// and the action ends early.
		ShowAllBlood();
		m_bActing = false;
		m_iMotionCount = 0;
		m_cUnit.FinishSkill();
	}

	private void UpdateStatus()
	{
		m_fStatusTimer += Time.deltaTime;
		if (m_fStatusTimer < C_StepTime)
			return;
		m_fStatusTimer = 0f;
		// Cycles through 1..N. With N = 3: 1→2, 2→3, 3→(3%3)+1=1.
		m_iStatusProgress = m_iStatusProgress % m_rStatus.MotionTotalPoint + 1;
		m_cUnit.ChangeRJ(true);
	}

	private void UpdateHitLight()
	{
		if (!IsActinbBeHit)
			return;
		m_fHitLightTimer -= Time.deltaTime;
		if (m_fHitLightTimer > 0f)
			return;
		IsActinbBeHit = false;
		if (m_cRoleAct != null)
			m_cRoleAct.ChangeSpriteColor(Color.white);
	}

	private void UpdateJumpIn()
	{
		if (m_fJumpTimer < 0f || m_cUnit.RoleContainer == null)
			return;
		m_fJumpTimer += Time.deltaTime;
		// The rate is clamped at 1, so the last frame lands exactly on StartPos. At 0.25 s the
		// rate is 0.5, which places the unit 100 units from StartPos.
		float fRate = Mathf.Min(1f, m_fJumpTimer / C_JumpInTime);
		m_cUnit.RoleContainer.transform.localPosition = m_v3JumpFrom + (m_cUnit.StartPos - m_v3JumpFrom) * fRate;
		if (fRate < 1f)
			return;
		m_fJumpTimer = -1f;
		// After landing, the unit returns to the Prepare pose.
		m_cUnit.SetPose(E_Pose.Prepare);
	}
}
