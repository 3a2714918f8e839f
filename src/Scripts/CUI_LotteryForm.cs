/*
 * Online lottery window. It lights one icon per remaining draw, shows the countdown to the next
 * draw unless the count is full, and cycles through the possible rewards every half second in
 * Update. It shows the won item when told to. All values come from the lottery manager; DoUse
 * sends the draw request only when the manager reports draws left.
 */
using UnityEngine;
using Game.Data;
using Game.Logic;
using Game.PacketType;
using Game.Utility;

/// <summary>
/// 線上抽獎 : 剩餘次數、下次可抽的時間、可抽到的獎品、抽中的獎品
/// </summary>
public class CUI_LotteryForm : CBaseForm
{
	private const float C_RollTime = 0.5f;		// 輪流顯示獎品的間隔

	/// <summary>
	/// One extra element so icons line up with counts 1 to the maximum; element 0 is never filled.
	/// </summary>
	private UISprite[] m_aryRemainPic = new UISprite[COnlineLotteryManager.C_MaxRemainNum + 1];
	private UILabel m_LabRemainTime, m_LabReward, m_LabRewardItem;
	// 輪流顯示到第幾個可抽到的獎品
	private int m_iRewardIdx = 0;
	private float m_fRollTime = 0f;

	public override string MyObjName { get { return "Form_Lottery"; } }

	private COnlineLotteryManager FMgr { get { return WL.GameManager.OnlineLotteryManager; } }

	public override void OnCreateDo()
	{
		for (int i = 1; i < m_aryRemainPic.Length; i++)
			m_aryRemainPic[i] = FindShowComp<UISprite>("Spr_Remain" + i);
		m_LabRemainTime = FindShowComp<UILabel>("Label_RemainTime");
		m_LabReward = FindShowComp<UILabel>("Label_Reward");
		m_LabRewardItem = FindShowComp<UILabel>("Label_RewardItem");
		LinkBtn("Btn_Close", "Disappear");
		LinkBtn("Btn_Use", "DoUse");
	}

	public override void OnShowStateChange()
	{
		if (!Visible || FMgr == null)
			return;
		// The previous win's text is cleared each time the form opens.
		g_Func.SetLabelShow(m_LabReward, string.Empty);
		SetRemainPic(FMgr.mbyRemainNum);
		SetRemainTime();
	}

	public bool GetVisible()
	{
		return Visible;
	}

	/// <summary>
	/// 可抽到的獎品 (122-3 的清單) 輪流顯示
	/// </summary>
	void Update()
	{
		if (!Visible || FMgr == null)
			return;
		// A countdown that reaches zero or below moves to the next reward and resets to 0.5 s, so
		// one reward name changes every half second.
		m_fRollTime -= Time.deltaTime;
		if (m_fRollTime > 0f)
			return;
		m_fRollTime = C_RollTime;
		// The index is passed by ref, so the manager may change it before it is incremented here.
		ushort wItemID = FMgr.GetRewardID(ref m_iRewardIdx);
		// A zero ID leaves the previous name on the label.
		if (wItemID != 0)
			g_Func.SetLabelShow(m_LabRewardItem, DataMgrs.ItemData.GetName(wItemID));
		m_iRewardIdx++;
	}

	/// <summary>
	/// 剩餘次數 : 亮起對應數量的圖示
	/// </summary>
	public void SetRemainPic(byte byRemainNum)
	{
		// Icon i is active when i is at most the count. For example, a count of 2 lights icons 1
		// and 2 and hides the rest.
		for (int i = 1; i < m_aryRemainPic.Length; i++)
			g_Func.SetGOActive(m_aryRemainPic[i], i <= byRemainNum);
	}

	/// <summary>
	/// 下次可抽的剩餘時間
	/// </summary>
	public void SetRemainTime()
	{
		if (FMgr == null)
			return;
		// At full count there is no timer to show, so the label is blanked.
		if (FMgr.mbyRemainNum >= COnlineLotteryManager.C_MaxRemainNum)
			g_Func.SetLabelShow(m_LabRemainTime, string.Empty);
		else
			g_Func.SetLabelShow(m_LabRemainTime, string.Format("{0:D2}:{1:D2}:{2:D2}", FMgr.mbyRemainHours, FMgr.mbyRemainMins, FMgr.mbyRemainSecs));
	}

	/// <summary>
	/// 抽中獎品
	/// </summary>
	public void ImmediateRewardEffect()
	{
		// Does nothing when the manager holds no won item (ID 0).
		if (FMgr == null || FMgr.mwItemID == 0)
			return;
		// The text is the item name followed by x and the quantity; it is used both on the form
		// and in the short message.
		string strMsg = DataMgrs.ItemData.GetName(FMgr.mwItemID) + " x" + FMgr.mbyQuant;
		g_Func.SetLabelShow(m_LabReward, strMsg);
		UIHandle.AC_shortMsgForm.showMsg("獲得 " + strMsg, 2f);
		WL.PlaySEB("SEB0300");
	}

	private void DoUse()
	{
		// The check runs locally before sending, so an empty count gives a message instead of a
		// request.
		if (FMgr == null || !FMgr.CheckRemainNum())
		{
			UIHandle.AC_shortMsgForm.showMsg("目前沒有抽獎次數", 1.5f);
			return;
		}
		WL.GameManager.FConnect.SedMessage(PacketTypes.C_Type_OnlineLottery, PacketTypes.C_Type_OnlineLottery_Use);
	}
}
