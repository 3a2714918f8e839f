/*
 * Queues warning messages and shows them one at a time, each with its own yes and no callbacks.
 * showMsg appends a message and opens the form for the first queued message or when the form is
 * hidden. DoAnswer drops the front message, shows the next one or hides, and then runs the chosen
 * callback. Closing through Disappear discards every queued message without calling any callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game.Utility;

/// <summary>
/// 警告訊息視窗 : 確定 / 取消 各自呼叫傳入的方法, 多則訊息依序顯示
/// </summary>
public class CWarningMsgForm : CBaseForm
{
	private struct rWarningMsg
	{
		public Action YesDelg;
		public Action NoDelg;
		public string Msg;
		public bool ShowNoBtn;
	}

	private List<rWarningMsg> m_tMsgList = new List<rWarningMsg>();
	private UILabel m_LabMsg;
	private GameObject m_goBtnNo;

	public override string MyObjName { get { return "Form_WarningMsg"; } }

	public override void OnCreateDo()
	{
		m_LabMsg = FindShowComp<UILabel>("Label_Msg");
		m_goBtnNo = FindShowObj("Btn_No");
		LinkBtn("Btn_Yes", "OnClickYes");
		LinkBtn("Btn_No", "OnClickNo");
	}

	public override void OnShowStateChange()
	{
		if (!Visible || m_tMsgList.Count == 0)
			return;
		g_Func.SetLabelShow(m_LabMsg, m_tMsgList[0].Msg);
		// The No button shows only when it was requested and a no callback exists.
		g_Func.SetGOActive(m_goBtnNo, m_tMsgList[0].ShowNoBtn && m_tMsgList[0].NoDelg != null);
	}

	/// <summary>
	/// 顯示訊息, noDelg 為 null 時只有確定鈕
	/// </summary>
	/// <param name="bShowNoBtn">是否顯示取消鈕</param>
	public void showMsg(Action yesDelg, Action noDelg, string strMsg, bool bShowNoBtn = true)
	{
		rWarningMsg rMsg = new rWarningMsg();
		rMsg.YesDelg = yesDelg;
		rMsg.NoDelg = noDelg;
		rMsg.Msg = strMsg;
		rMsg.ShowNoBtn = bShowNoBtn;
		m_tMsgList.Add(rMsg);
		if (m_tMsgList.Count == 1 || !Visible)
			Appear();
	}

	/// <summary>
	/// 關閉時放棄還沒回應的訊息
	/// </summary>
	public override void Disappear()
	{
		m_tMsgList.Clear();
		base.Disappear();
	}

	private void OnClickYes()
	{
		DoAnswer(true);
	}

	private void OnClickNo()
	{
		DoAnswer(false);
	}

	/// <summary>
	/// 回應第一則訊息, 先換下一則(或關閉)再呼叫回應的方法
	/// </summary>
	private void DoAnswer(bool bYes)
	{
		if (m_tMsgList.Count == 0)
		{
			Disappear();
			return;
		}
		rWarningMsg rMsg = m_tMsgList[0];
		m_tMsgList.RemoveAt(0);
		if (m_tMsgList.Count > 0)
			OnShowStateChange();
		else
			base.Disappear();

		// The callback runs last, after the queue has advanced, so a message it queues is shown by
		// showMsg against the updated queue.
		Action tDo = bYes ? rMsg.YesDelg : rMsg.NoDelg;
		if (tDo != null)
			tDo();
	}
}
