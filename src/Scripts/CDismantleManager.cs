/*
 * Keeps which bag slot holds the dismantling tool and what kind of tool it is. On the server's
 * dismantle result it announces the item gained, plays a sound and, if the dismantle form is open,
 * refreshes the affected slot and then the whole list; logout resets the tool fields.
 */
using Game.Data;
using Game.Logic;
using Game.Connect;

/// <summary>
/// 分解 : 使用中的鉗子與分解結果 (23-143)
/// </summary>
public class CDismantleManager : CBaseManage
{
	private const string C_SuccessSound = "wav0152";

	//分解工具種類
	public enum E_ToolKind : byte
	{
		None = 0,
		Plier = 1,			//鉗子
		SmallPlier = 2,		//端子鉗 (使用次數少)
	}

	//分解工具所在的背包格
	public byte mbyToolGridIdx = 0;
	public E_ToolKind mEToolKind = E_ToolKind.None;

	/// <summary>
	/// 23-143 分解結果 : [分解的背包格, 獲得物品ID, 數量]
	/// </summary>
	public void RevDismantle(string strPacket)
	{
		// Reading begins at position 1, so the packet's first character is skipped rather than
		// read as a field.
		int iPos = 1;
		byte byIdx = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		ushort wItemID = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
		byte byQuant = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		UIHandle.AC_shortMsgForm.showMsg("分解成功, 獲得 " + DataMgrs.ItemData.GetName(wItemID) + " x" + byQuant, 2f);
		WL.PlaySEB(C_SuccessSound);
		if (UIHandle.DismantleForm != null && UIHandle.DismantleForm.Visible)
		{
			UIHandle.DismantleForm.FreshOneItemInfo(byIdx);
			UIHandle.DismantleForm.FreshAllItemInfo();
		}
	}

	public override void ResetOnLogout()
	{
		mbyToolGridIdx = 0;
		mEToolKind = E_ToolKind.None;
	}
}
