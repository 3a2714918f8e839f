/*
 * Recycle-bin form built on the bag-slot picker. Confirming sends the selected slot, its whole
 * quantity and the bin furniture index mwTrashCanFurIdx, then clears the selection.
 */
using Game.Connect;
using Game.Logic;

/// <summary>
/// 回收桶 : 把選取的物品丟進帳篷裡的回收桶
/// </summary>
public class CUI_TrashCanForm : CUI_ThingSelectForm
{
	// 回收桶家具
	public ushort mwTrashCanFurIdx = 0;

	public override string MyObjName { get { return "Form_TrashCan"; } }

	protected override void OnConfirm()
	{
		Cplayer cPlayer = WL.InGamePlayer;
		if (cPlayer == null || mwTrashCanFurIdx == 0)
			return;
		if (m_bySelectIdx == 0)
		{
			UIHandle.AC_shortMsgForm.showMsg("請選擇要回收的物品", 1.5f);
			return;
		}
		// A nonzero result from the client lock check stops without sending anything.
		if (WL.GameManager.ThingManage.IsClientLockCheck(m_bySelectIdx) != 0)
			return;
		WL.GameManager.FConnect.SedMessage(62, 5, CBaseConnect.ByteToChar(m_bySelectIdx)
			+ CBaseConnect.ByteToChar(cPlayer.Thing[m_bySelectIdx].Quant) + CBaseConnect.WordToChar(mwTrashCanFurIdx));
		SetSelectItem(0);
	}
}
