/*
 * Tracks which backpack slot holds the GPS item in use and the map points the server has saved for
 * each GPS slot, from message group 74. RevGPSLocateResult fills a per-slot array of points.
 * mEGPSKind and GetMapPoint read that array through mbyToolGridIdx, so setting the slot index
 * changes which points they return. Clear forgets the selected slots but keeps the saved points.
 * ResetOnLogout also drops the points.
 */
using System.Collections.Generic;
using Game.Logic;
using Game.Connect;

/// <summary>
/// 傳送小精靈(GPS) : 使用中的GPS道具、各道具記錄的定位點 (大類 74)
/// </summary>
public class CGPSManager : CBaseManage
{
	/// <summary>
	/// Compared against the item ID in the tool slot. A match means three points; any other item in
	/// a valid slot means one.
	/// </summary>
	private const ushort C_GPS3ItemID = 34195;	//可記錄三個定位點的GPS

	//可記錄的定位點數
	public enum E_GPSKind : byte
	{
		None = 0,
		Slot_1 = 1,
		Slot_3 = 3,
	}

	//一個定位點
	public struct rMapPoint
	{
		public ushort SceneNum;
		public ushort MapX;
		public ushort MapY;
	}

	//使用中的GPS道具所在的背包格
	public byte mbyToolGridIdx = 0;
	//升級用的GPS所在的背包格
	public byte mbyUpgradeGPSItemIdx = 0;

	//各背包格的GPS記錄的定位點 (1起算)
	private Dictionary<byte, rMapPoint[]> m_tPoints = new Dictionary<byte, rMapPoint[]>();

	/// <summary>
	/// 使用中的GPS可記錄的定位點數
	/// </summary>
	public E_GPSKind mEGPSKind
	{
		// Slot 0, or a slot past the backpack, counts as no GPS. For example, slot 5 holding item
		// 34195 gives Slot_3, and slot 5 holding any other item gives Slot_1.
		get
		{
			Cplayer cMain = WL.InGamePlayer;
			if (cMain == null || mbyToolGridIdx == 0 || mbyToolGridIdx >= cMain.Thing.Length)
				return E_GPSKind.None;
			return (cMain.Thing[mbyToolGridIdx].ID == C_GPS3ItemID) ? E_GPSKind.Slot_3 : E_GPSKind.Slot_1;
		}
	}

	/// <summary>
	/// Looks the point up in the array of the GPS in use. An unknown slot, or an index past the
	/// array end, returns an all-zero point instead of throwing.
	/// </summary>
	public rMapPoint GetMapPoint(byte byPointIdx)
	{
		rMapPoint[] aryPoint;
		if (!m_tPoints.TryGetValue(mbyToolGridIdx, out aryPoint) || byPointIdx >= aryPoint.Length)
			return new rMapPoint();
		return aryPoint[byPointIdx];
	}

	public void Clear()
	{
		mbyToolGridIdx = 0;
		mbyUpgradeGPSItemIdx = 0;
	}

	/// <summary>
	/// 74-1 定位結果 : [背包格, 定位點編號, 場景, X, Y]
	/// </summary>
	public void RevGPSLocateResult(string strPacket, ref int iPos)
	{
		// All five fields are read before the point number is checked, so iPos always moves past
		// the whole record even when the point is dropped.
		byte byGridIdx = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		byte byPointIdx = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		rMapPoint rPoint = new rMapPoint();
		rPoint.SceneNum = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
		rPoint.MapX = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
		rPoint.MapY = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
		// Only point numbers 1 to 3 are stored. A value of 0 or 4 is ignored without any message.
		if (byPointIdx < 1 || byPointIdx > (byte)E_GPSKind.Slot_3)
			return;
		rMapPoint[] aryPoint;
		if (!m_tPoints.TryGetValue(byGridIdx, out aryPoint))
		{
			// The array is made on the first result for a backpack slot. Later points for that
			// slot overwrite entries in it.
			aryPoint = new rMapPoint[(int)E_GPSKind.Slot_3 + 1];
			m_tPoints[byGridIdx] = aryPoint;
		}
		aryPoint[byPointIdx] = rPoint;
		UIHandle.AC_shortMsgForm.showMsg("定位成功", 1.5f);
		// The form is redrawn only while it is open, so a closed form shows new data the next time
		// it opens.
		if (UIHandle.GPSForm != null && UIHandle.GPSForm.Visible)
			UIHandle.GPSForm.SetAndShowFormInfo();
	}

	public override void ResetOnLogout()
	{
		Clear();
		m_tPoints.Clear();
	}
}
