/*
 * Tracks tents by owner PID from server packets and keeps a display object only for tents in the
 * player's current scene. That object is created under the current map, from a Resources prefab or
 * as a bare sprite object. Packets listing existing tents only fill the table, and AddAllCamp
 * shows them later; new and changed tents are shown at once. When the camp switch is Closed, every
 * shown tent is drawn at half size.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Logic;
using Game.Utility;
using Game.Connect;

/// <summary>
/// 帳篷 : 玩家在地圖上搭的帳篷, 只顯示主角所在場景的帳篷; 帳篷開關關閉時縮小顯示
/// </summary>
public class CCampManager : CBaseManage
{
	private const string C_CampPrefab = "Prefabs/Camp";
	private const float C_SmallScale = 0.5f;

	private class CCampInfo
	{
		public int OwnerID;
		public string OwnerName;
		public ushort SceneNum;
		public ushort X;
		public ushort Y;
		public ushort ItemID;
		public GameObject ShowObj;
	}

	/// <summary>
	/// There is one entry per owner PID, and reading the same PID again updates that entry in
	/// place.
	/// </summary>
	private Dictionary<int, CCampInfo> m_tCamp = new Dictionary<int, CCampInfo>();

	#region 接收
	/// <summary>
	/// 65-1 新帳篷 : [帳篷]
	/// 帳篷 : [PID, 名字長度, 名字, 場景, X, Y, 帳篷物品ID]
	/// </summary>
	public void RevNewCamp(string strPacket, ref int iPos)
	{
		ShowCamp(ReadCamp(strPacket, ref iPos));
	}

	/// <summary>
	/// 65-3 已有的帳篷 : [帳篷] 重複 (之後 AddAllCamp 顯示)
	/// </summary>
	public void RevOldCamp(string strPacket, ref int iPos)
	{
		// All entries are read up to the end of the packet, and none is shown until AddAllCamp
		// runs.
		while (iPos < strPacket.Length)
			ReadCamp(strPacket, ref iPos);
	}

	/// <summary>
	/// 65-4 收起帳篷 : [PID]
	/// </summary>
	public void RevPlayersCloseCamp(string strPacket, ref int iPos)
	{
		int iPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
		CCampInfo cCamp;
		if (!m_tCamp.TryGetValue(iPID, out cCamp))
			return;
		if (cCamp.ShowObj != null)
			g_Func.DestroyAndGC(cCamp.ShowObj, false);
		m_tCamp.Remove(iPID);
	}

	/// <summary>
	/// 65-14 帳篷換外觀 : [PID, 帳篷物品ID]
	/// </summary>
	public void RevChangCamp(string strPacket, ref int iPos)
	{
		int iPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
		ushort wItemID = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
		CCampInfo cCamp;
		// A change for an unknown owner is ignored, though both fields have already been read so
		// iPos still advances.
		if (!m_tCamp.TryGetValue(iPID, out cCamp))
			return;
		cCamp.ItemID = wItemID;
		ShowCamp(cCamp);
	}

	private CCampInfo ReadCamp(string strPacket, ref int iPos)
	{
		int iPID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
		CCampInfo cCamp;
		if (!m_tCamp.TryGetValue(iPID, out cCamp))
		{
			cCamp = new CCampInfo();
			m_tCamp[iPID] = cCamp;
		}
		cCamp.OwnerID = iPID;
		cCamp.OwnerName = CHumManage.PacketReadName(strPacket, ref iPos);
		cCamp.SceneNum = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
		cCamp.X = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
		cCamp.Y = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
		cCamp.ItemID = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
		return cCamp;
	}
	#endregion

	#region 顯示
	/// <summary>
	/// 顯示主角所在場景的所有帳篷
	/// </summary>
	public void AddAllCamp()
	{
		foreach (CCampInfo cCamp in m_tCamp.Values)
			ShowCamp(cCamp);
	}

	private void ShowCamp(CCampInfo cCamp)
	{
		CMap cMap = NowScene.CurrMap;
		// For a tent in another scene, or when no map or player exists, the object is destroyed
		// but the record is kept, so a later AddAllCamp can recreate it.
		bool bShow = cMap != null && WL.InGamePlayer != null && cCamp.SceneNum == WL.InGamePlayer.SceneNum;
		if (!bShow)
		{
			if (cCamp.ShowObj != null)
				g_Func.DestroyAndGC(cCamp.ShowObj, false);
			cCamp.ShowObj = null;
			return;
		}
		if (cCamp.ShowObj == null)
		{
			cCamp.ShowObj = g_Func.LoadPrefabFormResources(C_CampPrefab, cMap.transform);
			if (cCamp.ShowObj == null)
			{
				// Fallback when the prefab cannot be loaded: an empty object with a sprite under
				// the map.
				cCamp.ShowObj = new GameObject();
				cCamp.ShowObj.transform.parent = cMap.transform;
				cCamp.ShowObj.AddComponent<UISprite>();
			}
			cCamp.ShowObj.name = "Camp" + cCamp.OwnerID;
		}
		// Y is negated: a tent at X 100, Y 50 goes to local position (100, -50).
		cCamp.ShowObj.transform.localPosition = new Vector3(cCamp.X, -cCamp.Y, 0f);
		UISprite cSprite = cCamp.ShowObj.GetComponent<UISprite>();
		if (cSprite != null)
			cSprite.spriteName = cCamp.ItemID.ToString();
		UILabel cLabel = cCamp.ShowObj.GetComponentInChildren<UILabel>();
		if (cLabel != null)
			cLabel.text = cCamp.OwnerName;
		SetCampScale(cCamp);
	}

	/// <summary>
	/// 帳篷開關改變 : 關閉時縮小
	/// </summary>
	public void ChangeCampSize()
	{
		foreach (CCampInfo cCamp in m_tCamp.Values)
			SetCampScale(cCamp);
	}

	private void SetCampScale(CCampInfo cCamp)
	{
		if (cCamp.ShowObj == null)
			return;
		// Tents shrink only when flags exist and the switch is explicitly Close; otherwise they
		// stay at full size.
		bool bSmall = Flags.Systems != null && Flags.Systems.GetSwitchFlagStatus((int)ESwitchFlag.Flag_CampActiveStatus) == (byte)ESystemFlagStatus.Close;
		cCamp.ShowObj.transform.localScale = Vector3.one * (bSmall ? C_SmallScale : 1f);
	}
	#endregion

	public override void ResetOnLogout()
	{
		// Display objects are destroyed before the table is cleared, so none is left in the scene.
		foreach (CCampInfo cCamp in m_tCamp.Values)
		{
			if (cCamp.ShowObj != null)
				g_Func.DestroyAndGC(cCamp.ShowObj, false);
		}
		m_tCamp.Clear();
	}
}
