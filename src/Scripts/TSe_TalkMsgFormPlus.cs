/*
 * Shows queued dialogue messages one at a time: plain notices, yes/no questions and option menus,
 * with an optional speaker name. The showMsg overloads build a CTalkMsg, and AddTalk queues it in
 * FAllMsgList. OnShowStateChange displays the first entry that is not a timer message. Each button
 * or background click goes through EndFirstTalk, which removes that entry, shows the next one or
 * hides the form, and returns the entry so its callback can run. GetNews downloads a notice file
 * and queues its text as a forced message.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game.Type.Role;
using Game.Logic;
using Game.Utility;

/// <summary>
/// 對話訊息視窗 : 是否確認、選單選擇, 可顯示說話的人物 (快訊視窗也由此衍生)
/// </summary>
public class TSe_TalkMsgFormPlus : CBaseForm
{
	/// <summary>
	/// 背景圖的邊框大小
	/// </summary>
	public struct rBgPicClip
	{
		public int borderWidth;
		public int borderHeight;
	}

	/// <summary>
	/// 一則訊息
	/// </summary>
	public class CTalkMsg
	{
		public string MsgStr;
		// 時間到自動消失的訊息
		public bool IsTimerMsg;
		public float FAppearTime;
		public Action YesDelg;
		public Action NoDelg;
		public Action CloseDelg;
		public Action<int> SelectDelg;
		public List<string> SelectList;

		/// <summary>
		/// Subtracts the elapsed time and returns what is left; e.g. 3.0 minus 0.5 returns 2.5.
		/// </summary>
		public float DecAppearTime(float fTime)
		{
			FAppearTime -= fTime;
			return FAppearTime;
		}
	}

	// 公告檔
	private const string C_NewsFile = "Data/News.txt";

	public static rBgPicClip S_BgPicClip = new rBgPicClip() { borderWidth = 40, borderHeight = 30 };

	protected List<CTalkMsg> FAllMsgList = new List<CTalkMsg>();

	protected UISprite FBackground;
	protected UILabel FMainTxtLabel;
	protected UISprite FIcon_ToNext;
	protected UIEventTrigger FTrigger;
	protected BoxCollider FCollider;

	private UILabel m_LabTalkName;
	private GameObject m_goBtnYes, m_goBtnNo, m_goSelectItem;
	private List<GameObject> m_tSelectObjs = new List<GameObject>();
	private string m_strTalkName = string.Empty;
	private bool m_bTalkAtRight = false;
	private WWW m_wwwNews = null;

	public override string MyObjName { get { return "Form_TalkMsg"; } }

	protected virtual Vector3 C_DefaultPos { get { return new Vector3(0f, -180f, 0f); } }
	protected virtual Vector2 C_DefaultSize { get { return new Vector2(560f, 160f); } }
	protected virtual Vector2 C_DefaultLabelSize { get { return new Vector2(520f, 120f); } }

	#region 字串大小
	/// <summary>
	/// x : 最長一行的字數, y : 行數
	/// </summary>
	public static Vector2 GetStringMaxLineAndLen(string strMsg)
	{
		// Counts characters per line after splitting on newlines; e.g. "ab\ncde" gives (3, 2), and
		// null or empty gives (0, 0).
		if (string.IsNullOrEmpty(strMsg))
			return Vector2.zero;
		string[] aryLine = strMsg.Split('\n');
		int iMaxLen = 0;
		for (int i = 0; i < aryLine.Length; i++)
			iMaxLen = Mathf.Max(iMaxLen, aryLine[i].Length);
		return new Vector2(iMaxLen, aryLine.Length);
	}
	#endregion

	#region 連結
	public override void OnCreateDo()
	{
		LinkAllObjs();
	}

	protected virtual void LinkAllObjs()
	{
		if (!m_oShow)
			return;

		// Position and sizes come from the virtual defaults, so derived forms change them by
		// overriding those properties.
		m_oShow.transform.localPosition = C_DefaultPos;
		FBackground = FindShowComp<UISprite>("Bg");
		FMainTxtLabel = FindShowComp<UILabel>("Label_Msg");
		FIcon_ToNext = FindShowComp<UISprite>("Icon_ToNext");
		// The Bg object supplies the background sprite, the click trigger and the collider.
		FTrigger = FindShowComp<UIEventTrigger>("Bg");
		FCollider = FindShowComp<BoxCollider>("Bg");
		m_LabTalkName = FindShowComp<UILabel>("Label_TalkName");
		m_goBtnYes = FindShowObj("Btn_Yes");
		m_goBtnNo = FindShowObj("Btn_No");
		m_goSelectItem = FindShowObj("Btn_Select");

		if (FBackground != null)
		{
			FBackground.width = (int)C_DefaultSize.x;
			FBackground.height = (int)C_DefaultSize.y;
		}
		if (FMainTxtLabel != null)
		{
			FMainTxtLabel.width = (int)C_DefaultLabelSize.x;
			FMainTxtLabel.height = (int)C_DefaultLabelSize.y;
		}
		if (FTrigger != null)
			FTrigger.onClick.Add(new EventDelegate(this, "OnClickMsgBg"));

		LinkBtn("Btn_Yes", "OnClickYes");
		LinkBtn("Btn_No", "OnClickNo");
		LinkBtn("Btn_Close", "OnClickBtn_Close");
		g_Func.SetGOActive(m_goSelectItem, false);
	}
	#endregion

	#region 顯示
	/// <summary>
	/// 顯示第一則對話訊息 (時間訊息由衍生視窗處理)
	/// </summary>
	public override void OnShowStateChange()
	{
		if (!Visible)
			return;
		CTalkMsg cMsg = GetFirstTalk();
		if (cMsg == null)
			return;

		g_Func.SetLabelShow(FMainTxtLabel, cMsg.MsgStr);
		g_Func.SetLabelShow(m_LabTalkName, m_strTalkName);
		if (m_LabTalkName != null)
			m_LabTalkName.pivot = m_bTalkAtRight ? UIWidget.Pivot.Right : UIWidget.Pivot.Left;
		g_Func.SetGOActive(m_goBtnYes, cMsg.YesDelg != null);
		g_Func.SetGOActive(m_goBtnNo, cMsg.NoDelg != null);
		// The next-page icon marks messages with no yes button and no menu, which a background
		// click dismisses.
		g_Func.SetGOActive(FIcon_ToNext, cMsg.YesDelg == null && cMsg.SelectDelg == null);
		ShowSelectList(cMsg.SelectList);
	}

	private CTalkMsg GetFirstTalk()
	{
		for (int i = 0; i < FAllMsgList.Count; i++)
		{
			// Timer messages stay in the list but are never shown or removed by this form's own
			// flow.
			if (FAllMsgList[i] != null && !FAllMsgList[i].IsTimerMsg)
				return FAllMsgList[i];
		}
		return null;
	}

	/// <summary>
	/// 依選單產生選項按鈕, 按鈕名稱為選項索引
	/// </summary>
	private void ShowSelectList(List<string> tList)
	{
		// Old option buttons are destroyed first, so each refresh rebuilds the menu from scratch;
		// a null list only clears it.
		for (int i = 0; i < m_tSelectObjs.Count; i++)
			g_Func.DestroyAndGC(m_tSelectObjs[i], false);
		m_tSelectObjs.Clear();
		if (tList == null || m_goSelectItem == null)
			return;

		GameObject goParent = m_goSelectItem.transform.parent.gameObject;
		for (int i = 0; i < tList.Count; i++)
		{
			GameObject goItem = NGUITools.AddChild(goParent, m_goSelectItem);
			goItem.name = "Select_" + i;
			// Options step 40 units down from the template; e.g. option 2 sits 80 below it.
			goItem.transform.localPosition = m_goSelectItem.transform.localPosition + new Vector3(0f, -40f * i, 0f);
			g_Func.SetGOActive(goItem, true);
			g_Func.SetLabelShow(goItem.GetComponentInChildren<UILabel>(), tList[i]);
			g_Func.CreateBtnClick(goParent, goItem.name, i.ToString(), this, "OnClickSelect");
			m_tSelectObjs.Add(goItem);
		}
	}
	#endregion

	#region 外部呼叫
	/// <summary>
	/// 說話的人物
	/// </summary>
	public void SetTalkingHuman(CPlayerInfo cHum, bool bAtRight = false)
	{
		m_strTalkName = (cHum != null) ? cHum.Name : string.Empty;
		m_bTalkAtRight = bAtRight;
	}

	public void SetTalkingHuman(CFollowNpc cNpc, bool bAtRight = false)
	{
		m_strTalkName = (cNpc != null) ? cNpc.Name : string.Empty;
		m_bTalkAtRight = bAtRight;
	}

	/// <summary>
	/// 是否確認的對話
	/// </summary>
	/// <param name="bForceShow">戰鬥中也顯示</param>
	public void showMsg(Action yesDelg, Action noDelg, string strMsg, bool bForceShow = false)
	{
		showMsg(yesDelg, noDelg, null, strMsg, bForceShow);
	}

	public void showMsg(Action yesDelg, Action noDelg, Action closeDelg, string strMsg, bool bForceShow)
	{
		// During a fight, unless forced, the message is dropped and noDelg runs at once as if No
		// had been pressed; closeDelg is not called.
		if (!bForceShow && WL.IsFighting)
		{
			if (noDelg != null)
				noDelg();
			return;
		}
		CTalkMsg cMsg = new CTalkMsg();
		cMsg.MsgStr = strMsg;
		cMsg.YesDelg = yesDelg;
		cMsg.NoDelg = noDelg;
		cMsg.CloseDelg = closeDelg;
		AddTalk(cMsg);
	}

	/// <summary>
	/// 選單 : 選了第幾項(0起算)交給 selectDelg
	/// </summary>
	public void showMsg(Action<int> selectDelg, Action closeDelg, string strMsg, List<string> tList)
	{
		CTalkMsg cMsg = new CTalkMsg();
		cMsg.MsgStr = strMsg;
		cMsg.SelectDelg = selectDelg;
		cMsg.CloseDelg = closeDelg;
		cMsg.SelectList = tList;
		AddTalk(cMsg);
	}

	private void AddTalk(CTalkMsg cMsg)
	{
		FAllMsgList.Add(cMsg);
		// Opens the form when the new message is the one to display or when the form is hidden;
		// otherwise the message waits in the queue.
		if (GetFirstTalk() == cMsg || !Visible)
			Appear();
	}

	/// <summary>
	/// 關閉目前的對話 (只呼叫關閉的委派 : 時間到的回答已由呼叫者送出)
	/// </summary>
	public void OnClickBtn_Close()
	{
		CTalkMsg cMsg = EndFirstTalk();
		if (cMsg != null && cMsg.CloseDelg != null)
			cMsg.CloseDelg();
	}

	/// <summary>
	/// 登入後取得公告並顯示
	/// </summary>
	public void GetNews()
	{
		// A pending request blocks a second one until CheckNews has finished with it.
		if (WL.GameManager == null || WL.GameManager.DownloadManager == null || m_wwwNews != null)
			return;
		m_wwwNews = new WWW(WL.GameManager.DownloadManager.DownloadUrlPath + C_NewsFile);
		// The download is polled every 0.1 seconds with Invoke until it is done.
		Invoke("CheckNews", 0.1f);
	}

	private void CheckNews()
	{
		if (m_wwwNews == null)
			return;
		if (!m_wwwNews.isDone)
		{
			Invoke("CheckNews", 0.1f);
			return;
		}
		// A download error or blank text shows nothing. The request is disposed and cleared either
		// way, so GetNews can run again.
		string strNews = string.IsNullOrEmpty(m_wwwNews.error) ? m_wwwNews.text.Trim() : string.Empty;
		m_wwwNews.Dispose();
		m_wwwNews = null;
		// Queued even during a fight, with no yes or no callback, so it closes by a background
		// click or the close button.
		if (!string.IsNullOrEmpty(strNews))
			showMsg(null, null, g_Func.Nothing, strNews, true);
	}
	#endregion

	#region 按鈕
	private void OnClickYes()
	{
		// The message is ended before its callback runs, so a message the callback queues is
		// handled against the updated queue.
		CTalkMsg cMsg = EndFirstTalk();
		if (cMsg != null && cMsg.YesDelg != null)
			cMsg.YesDelg();
	}

	private void OnClickNo()
	{
		CTalkMsg cMsg = EndFirstTalk();
		if (cMsg != null && cMsg.NoDelg != null)
			cMsg.NoDelg();
	}

	private void OnClickSelect(GameObject goItem)
	{
		int iIdx;
		// The 0-based option index is parsed from the received object's name.
		if (goItem == null || !int.TryParse(goItem.name, out iIdx))
			return;
		CTalkMsg cMsg = EndFirstTalk();
		if (cMsg != null && cMsg.SelectDelg != null)
			cMsg.SelectDelg(iIdx);
	}

	/// <summary>
	/// 點背景 : 沒有按鈕的訊息直接看下一則
	/// </summary>
	private void OnClickMsgBg()
	{
		CTalkMsg cMsg = GetFirstTalk();
		// Routes through OnClickBtn_Close, so such a message runs its close callback. A message
		// with only a no callback is also dismissed here, and its no callback is not called.
		if (cMsg != null && cMsg.YesDelg == null && cMsg.SelectDelg == null)
			OnClickBtn_Close();
	}

	/// <summary>
	/// 結束第一則對話, 還有就顯示下一則, 沒有就關閉
	/// </summary>
	private CTalkMsg EndFirstTalk()
	{
		CTalkMsg cMsg = GetFirstTalk();
		if (cMsg != null)
			FAllMsgList.Remove(cMsg);
		if (GetFirstTalk() != null)
			OnShowStateChange();
		else
		{
			// Once no displayable message remains, the speaker name and menu buttons are cleared
			// before the form hides.
			m_strTalkName = string.Empty;
			ShowSelectList(null);
			Disappear();
		}
		return cMsg;
	}
	#endregion
}
