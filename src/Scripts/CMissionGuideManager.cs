/*
 * Shows newcomer guide steps from a table in Resources. After login, each time player data
 * changes, the first step in table order whose condition holds and that this player has not yet
 * seen is shown. Data arrival sets bits in a flag mask. Change notices set a flag that Update
 * reads once per frame, and only when in game, with all required bits set and not fighting. Shown
 * steps are recorded in PlayerPrefs per player ID and step ID, so each step is shown once per
 * player on this device. Logout resets everything except the table-loaded bit.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Type;
using Game.Data;
using Game.Logic;

/// <summary>
/// 新人嚮導 : 登入後各項玩家資料都收到, 每當玩家資料改變就檢查嚮導表(Resources/Data/MissionGuide),
/// 條件達成的項目顯示說明, 每個項目只顯示一次
/// </summary>
public class CMissionGuideManager : CBaseManage
{
	private const string C_GuideFile = "Data/MissionGuide";
	private const string C_DoneKey = "MissionGuide_";

	//嚮導表的一項
	private class CGuideStep
	{
		public ushort ID;
		public E_GuideConditionType Condition;
		public int CondValue;
		public E_GuideResultType Result;
		public ushort TalkID;
	}

	private List<CGuideStep> m_tStep = new List<CGuideStep>();
	private int m_iGotInfo = 0;
	private bool m_bInGame = false;
	private bool m_bNeedCheck = false;

	/// <summary>
	/// 嚮導需要的玩家資料都收到了
	/// </summary>
	public bool IsAllInfoGot
	{
		// Every bit of CompleteMissionGuide must be set. Having only some of them is not enough.
		get { return (m_iGotInfo & (int)E_PlayerInfoGot.CompleteMissionGuide) == (int)E_PlayerInfoGot.CompleteMissionGuide; }
	}

	void Awake()
	{
		LoadGuideTable();
	}

	private void LoadGuideTable()
	{
		m_tStep.Clear();
		TextAsset asData = Resources.Load(C_GuideFile) as TextAsset;
		if (asData != null)
		{
			RTDATA tTable = new RTDATA(asData.text);
			while (tTable.NextRow())
			{
				CGuideStep cStep = new CGuideStep();
				cStep.ID = tTable.RowKey;
				cStep.Condition = tTable.Get<E_GuideConditionType>("Condition");
				cStep.CondValue = tTable.Get<int>("CondValue");
				cStep.Result = tTable.Get<E_GuideResultType>("Result");
				cStep.TalkID = tTable.Get<ushort>("TalkID");
				m_tStep.Add(cStep);
			}
		}
		// Set even when the table asset is missing. In that case the guide has no steps to show.
		m_iGotInfo |= (int)E_PlayerInfoGot.GuideData;
	}

	#region 外部通知
	/// <summary>
	/// 收到一項玩家資料
	/// </summary>
	public void OnCompleteRecvOne(E_PlayerInfoGot eGot)
	{
		m_iGotInfo |= (int)eGot;
		m_bNeedCheck = true;
	}

	/// <summary>
	/// 登入完成進入遊戲
	/// </summary>
	public void OnCompleteLoginInGame()
	{
		m_bInGame = true;
		m_bNeedCheck = true;
	}

	/// <summary>
	/// 玩家資料改變, 下一幀檢查嚮導
	/// </summary>
	public void OnPlayerInfoChangeCheck()
	{
		m_bNeedCheck = true;
	}
	#endregion

	#region 檢查
	void Update()
	{
		if (!m_bNeedCheck || !m_bInGame || !IsAllInfoGot)
			return;
		// The flag is cleared before the player and fight checks, so a check skipped during a
		// fight waits for the next change notice.
		m_bNeedCheck = false;
		Cplayer cMain = WL.InGamePlayer;
		if (cMain == null || WL.IsFighting)
			return;
		for (int i = 0; i < m_tStep.Count; i++)
		{
			CGuideStep cStep = m_tStep[i];
			if (IsStepDone(cMain, cStep) || !CheckCondition(cMain, cStep))
				continue;
			ShowStep(cMain, cStep);
			// At most one step is shown per check. The next one waits for another notice, such as
			// the dialog closing.
			break;
		}
	}

	private bool CheckCondition(Cplayer cMain, CGuideStep cStep)
	{
		switch (cStep.Condition)
		{
			case E_GuideConditionType.None: return true;
			case E_GuideConditionType.Mark: return WL.GameManager.HumManage.DetectBitMission((ushort)cStep.CondValue) == 1;
			case E_GuideConditionType.Item: return cMain.GetItemQuant((ushort)cStep.CondValue) > 0;
			case E_GuideConditionType.Lv: return cMain.Lv >= cStep.CondValue;
			case E_GuideConditionType.Pet: return cMain.IsFNpcExists((ushort)cStep.CondValue);
			case E_GuideConditionType.NonePet: return !cMain.IsFNpcExists((ushort)cStep.CondValue);
			case E_GuideConditionType.Money: return cMain.Gold >= cStep.CondValue;
			case E_GuideConditionType.NowScene: return cMain.SceneNum == cStep.CondValue;
			case E_GuideConditionType.NotNowScene: return cMain.SceneNum != cStep.CondValue;
		}
		// An unknown condition type never passes, so its step is never shown.
		return false;
	}

	private string DoneKey(Cplayer cMain, CGuideStep cStep)
	{
		// Combines the player ID and step ID. Player 1234 and step 5 give MissionGuide_1234_5.
		return C_DoneKey + cMain.ID + "_" + cStep.ID;
	}

	private bool IsStepDone(Cplayer cMain, CGuideStep cStep)
	{
		return PlayerPrefs.GetInt(DoneKey(cMain, cStep), 0) == 1;
	}

	private void ShowStep(Cplayer cMain, CGuideStep cStep)
	{
		// Marked done before the text is fetched, so a step with empty talk text is used up
		// without showing anything.
		PlayerPrefs.SetInt(DoneKey(cMain, cStep), 1);
		string strMsg = DataMgrs.TalkData.GetTalkMemo(cStep.TalkID);
		if (string.IsNullOrEmpty(strMsg))
			return;
		// A short UI message has no close callback, so it does not trigger a check for the next
		// step. Only the dialog path does.
		if (cStep.Result == E_GuideResultType.ShowOnUI)
			UIHandle.AC_shortMsgForm.showMsg(strMsg, 3f);
		else
			UIHandle.Se_TalkMsgFormPlus.showMsg(OnStepRead, null, strMsg);
	}

	//看完說明後再檢查下一項
	private void OnStepRead()
	{
		m_bNeedCheck = true;
	}
	#endregion

	public override void ResetOnLogout()
	{
		// The table-loaded bit is kept because the table loads only in Awake.
		m_iGotInfo = (int)E_PlayerInfoGot.GuideData;
		m_bInGame = false;
		m_bNeedCheck = false;
	}
}
