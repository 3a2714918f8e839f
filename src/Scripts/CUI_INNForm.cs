/*
 * Inn window that lists up to four follower NPC names, each with a save button that sends that
 * follower's slot to the server. A grey cover over the extra space is kept in a flag, so reopening
 * the form restores the last state set through ShowAllGreyCover.
 */
using UnityEngine;
using Game.Connect;
using Game.Utility;

/// <summary>
/// 旅店 : 把隨從寄放在旅店 (類型31), 額外空間未開啟時蓋上灰色
/// </summary>
public class CUI_INNForm : CBaseForm
{
	private const byte C_Type_INN = 31;
	private const byte C_Kind_SaveFNpc = 3;
	private const int C_FNpcNum = 4;

	/// <summary>
	/// Sized one larger so labels line up with 1-based follower slots; slot 0 stays empty.
	/// </summary>
	private UILabel[] m_aryLabNpc = new UILabel[C_FNpcNum + 1];
	private GameObject m_goGreyCovers;
	/// <summary>
	/// Starts covered until ShowAllGreyCover is called with false.
	/// </summary>
	private bool m_bGreyCover = true;

	public override string MyObjName { get { return "Form_INN"; } }

	public override void OnCreateDo()
	{
		for (int i = 1; i <= C_FNpcNum; i++)
		{
			m_aryLabNpc[i] = FindShowComp<UILabel>("Label_Npc" + i);
			GameObject goBtn = FindShowObj("Btn_Save" + i);
			if (goBtn != null)
				g_Func.CreateBtnClick(goBtn.transform.parent.gameObject, goBtn.name, i.ToString(), this, "DoSaveFNpc");
		}
		m_goGreyCovers = FindShowObj("GreyCovers");
		LinkBtn("Btn_Close", "Disappear");
	}

	/// <summary>
	/// 隨從改變時更新
	/// </summary>
	public override void OnShowStateChange()
	{
		Cplayer cPlayer = WL.InGamePlayer;
		if (!Visible || cPlayer == null)
			return;
		// Also stops at the player's Npc array length, so a shorter array leaves the remaining
		// labels untouched.
		for (int i = 1; i <= C_FNpcNum && i < cPlayer.Npc.Length; i++)
		{
			CFollowNpc cNpc = cPlayer.Npc[i];
			g_Func.SetLabelShow(m_aryLabNpc[i], (cNpc != null && cNpc.ID != 0) ? cNpc.Name : string.Empty);
		}
		g_Func.SetGOActive(m_goGreyCovers, m_bGreyCover);
	}

	/// <summary>
	/// 額外空間未開啟時蓋上灰色
	/// </summary>
	public void ShowAllGreyCover(bool bShow)
	{
		m_bGreyCover = bShow;
		g_Func.SetGOActive(m_goGreyCovers, bShow);
	}

	private void DoSaveFNpc(GameObject goBtn)
	{
		int iIdx;
		Cplayer cPlayer = WL.InGamePlayer;
		// Ignores a name that is not a number or a slot beyond the player's Npc array.
		if (goBtn == null || cPlayer == null || !int.TryParse(goBtn.name, out iIdx) || iIdx >= cPlayer.Npc.Length)
			return;
		// Empty slots, either null or with ID 0, are not sent.
		if (cPlayer.Npc[iIdx] == null || cPlayer.Npc[iIdx].ID == 0)
			return;
		// The payload is the slot number as a single byte.
		WL.GameManager.FConnect.SedMessage(C_Type_INN, C_Kind_SaveFNpc, CBaseConnect.ByteToChar((byte)iIdx));
	}
}
