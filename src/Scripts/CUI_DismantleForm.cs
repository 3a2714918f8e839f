/*
 * Sends a dismantle request for the item picked in the inherited selection form, paired with the
 * tool slot stored in the dismantle manager. It sends only when an item is picked, the tool slot
 * holds an item and no fight is running.
 */
using Game.Connect;
using Game.Logic;
using Game.PacketType;

/// <summary>
/// 分解視窗 : 用鉗子分解選取的裝備
/// </summary>
public class CUI_DismantleForm : CUI_ThingSelectForm
{
	public override string MyObjName { get { return "Form_Dismantle"; } }

	protected override void OnConfirm()
	{
		Cplayer cPlayer = WL.InGamePlayer;
		CDismantleManager cMgr = WL.GameManager.DismantleManager;
		if (cPlayer == null || cMgr == null)
			return;
		// Slot 0 means nothing is selected, so it is checked before any tool or fight test.
		if (m_bySelectIdx == 0)
		{
			UIHandle.AC_shortMsgForm.showMsg("請選擇要分解的物品", 1.5f);
			return;
		}
		// A tool counts as present only when the manager names a nonzero slot and the item in that
		// slot of the player's items has a nonzero ID.
		if (cMgr.mbyToolGridIdx == 0 || cPlayer.Thing[cMgr.mbyToolGridIdx].ID == 0)
		{
			UIHandle.AC_shortMsgForm.showMsg("沒有分解工具", 1.5f);
			return;
		}
		if (WL.IsFighting)
		{
			UIHandle.AC_shortMsgForm.showMsg("戰鬥中不可分解", 1f);
			return;
		}
		// The payload is two bytes: the selected slot, then the tool slot. The selection is reset
		// right after sending, without waiting for the server's reply.
		WL.GameManager.FConnect.SedMessage(PacketTypes.C_Type_Players, PacketTypes.C_Type_Players_DismantleItem,
			CBaseConnect.ByteToChar(m_bySelectIdx) + CBaseConnect.ByteToChar(cMgr.mbyToolGridIdx));
		SetSelectItem(0);
	}
}
