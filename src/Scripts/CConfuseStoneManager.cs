/*
 * Tracks one chaos-crystal enhancement. The UI side stores the bag slots of the crystal and of the
 * target equipment, plus the level before enhancing. RevPacketFromGS then reports the server's
 * result, refreshes the open form with the new and previous level, and carries the new level
 * forward.
 */
using Game.Logic;
using Game.Connect;

/// <summary>
/// 混沌結晶石強化 : 記錄選擇的結晶石與裝備格, 接收伺服器的強化結果 (23-214)
/// </summary>
public class CConfuseStoneManager : CBaseManage
{
	private const string C_SuccessSound = "SEB0300";
	private const string C_FailedSound = "SEB0301";

	//混沌結晶石所在的背包格
	public byte mbyThingGridIdx = 0;
	//被強化的裝備所在的背包格
	public byte mbyEnhanceItemIdx = 0;
	//強化前的等級
	private byte m_byPreLv = 0;

	public void SetPreLv(byte byLv)
	{
		m_byPreLv = byLv;
	}

	public void Clear()
	{
		mbyThingGridIdx = 0;
		mbyEnhanceItemIdx = 0;
		m_byPreLv = 0;
	}

	/// <summary>
	/// 23-214 強化結果 : [成功, 強化後等級]
	/// </summary>
	public void RevPacketFromGS(string strPacket, ref int iPos)
	{
		bool bSuccess = CBaseConnect.PacketReadOne<bool>(strPacket, ref iPos);
		byte byNewLv = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		UIHandle.AC_shortMsgForm.showMsg(bSuccess ? "強化成功! 目前等級 " + byNewLv : "強化失敗", 2f);
		WL.PlaySEB(bSuccess ? C_SuccessSound : C_FailedSound);
		CUI_ConfuseStoneForm cForm = UIHandle.ConfuseStoneForm;
		if (cForm != null && cForm.Visible)
		{
			cForm.FreshFireEffect(byNewLv, m_byPreLv);
			cForm.OnShowStateChange();
		}
		// Storing the new level makes it the previous level for the next result, so repeated
		// enhancements without a new SetPreLv still compare against the latest level.
		m_byPreLv = byNewLv;
	}

	public override void ResetOnLogout()
	{
		Clear();
	}
}
