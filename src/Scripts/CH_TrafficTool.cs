/*
 * Holds one vehicle in use in the traffic manager's list: who rides it, which item it is, and from
 * which backpack slot. It also builds the vehicle's on-map display object under the rider's role.
 * SetTraffic and StartRiding fill or restore the data, mark the main player's backpack item as in
 * use, and then create the display. DoInit unmarks the item and blanks the entry while keeping its
 * list position. KillShowObj destroys the display object by itself.
 */
using System;
using UnityEngine;
using Game.Const;
using Game.Data;
using Game.Type;
using Game.Type.Role;
using Game.Type.Thing;
using Game.Utility;

/// <summary>
/// 一個使用中的交通工具 : 使用者, 物品, 與顯示物件
/// </summary>
public class CH_TrafficTool : ScriptableObject
{
	private const string C_ShowObjName = "TrafficShow";
	/// <summary>
	/// The speed bonus grows linearly with item level. Level 5 gives 0.02 × 5 = 0.1.
	/// </summary>
	private const float C_SpeedAddPerLv = 0.02f;	// 每級增加的速度

	public int Index;								// 在管理列表中的位置
	public int UserID;								// 使用者
	public ushort ItemID;							// 交通工具物品
	public byte ThingIdx;							// 背包格子 1~50
	public E_TrafficUse UseStatus = E_TrafficUse.None;
	public E_TrafficWay WayKind = E_TrafficWay.None;

	private CTrafficAction m_cShow;

	/// <summary> 地圖上的顯示物件 </summary>
	public CTrafficAction FTrafficShow
	{
		get { return m_cShow; }
	}

	public bool IsGotShowObj
	{
		get { return m_cShow != null; }
	}

	/// <summary>
	/// 清空資料 (保留位置)
	/// </summary>
	public void DoInit(int iIndex)
	{
		// Runs before the fields are cleared. It needs the old UserID, ThingIdx and ItemID to find
		// and unmark the backpack item.
		SetThingUsed(E_TrafficUse.None);
		Index = iIndex;
		UserID = 0;
		ItemID = 0;
		ThingIdx = 0;
		UseStatus = E_TrafficUse.None;
		WayKind = E_TrafficWay.None;
	}

	/// <summary>
	/// 設定使用者與交通工具並顯示
	/// </summary>
	public bool SetTraffic(int iPlayerID, byte byItemGridIdx, ushort wItemID, E_TrafficUse eUseKind, TPoint tMapXY, CBasePlayer cPPL)
	{
		// Rejects a missing player, a zero item, no use kind, or no player object. On any
		// rejection the entry is left unchanged.
		if (iPlayerID <= 0 || wItemID <= 0 || eUseKind == E_TrafficUse.None || cPPL == null)
			return false;
		// Items the rule table does not list as a vehicle are refused before any field is written.
		if (gGameRuleFunc.GetTrafficKind(wItemID) == E_TrafficKind.None)
			return false;
		UserID = iPlayerID;
		ItemID = wItemID;
		ThingIdx = byItemGridIdx;
		UseStatus = eUseKind;
		WayKind = gGameRuleFunc.GetTrafficWayKind(wItemID);
		// For a Throw use, the rider is placed at the given map position before the display object
		// is attached to its role.
		if (cPPL.Role != null && eUseKind == E_TrafficUse.Throw)
			cPPL.SetMapXY(tMapXY, false);
		SetThingUsed(eUseKind);
		return CreateShowObj(cPPL);
	}

	/// <summary>
	/// 開始騎乘 (已有資料, 例如換場景回來)
	/// </summary>
	public void StartRiding()
	{
		// Used for an entry whose data survived something like a scene change. Without a user or
		// item there is nothing to restore.
		if (UserID <= 0 || ItemID <= 0)
			return;
		UseStatus = E_TrafficUse.Use;
		SetThingUsed(UseStatus);
		// The item is marked in use even when no display can be made, or when one already exists.
		if (m_cShow != null || WL.GameManager == null || WL.GameManager.HumManage == null)
			return;
		CBasePlayer cPPL = WL.GameManager.HumManage.FindPlayer(UserID);
		if (cPPL != null)
			CreateShowObj(cPPL);
	}

	/// <summary>
	/// 刪除顯示物件
	/// </summary>
	public void KillShowObj()
	{
		if (m_cShow != null)
			g_Func.DestroyAndGC(m_cShow.gameObject, false, false, false);
		m_cShow = null;
	}

	/// <summary>
	/// Returns false when the player has no role object to attach to. Otherwise it replaces any
	/// earlier display with a TrafficShow → Body pair, where Body carries the sprite and its
	/// animation.
	/// </summary>
	private bool CreateShowObj(CBasePlayer cPPL)
	{
		if (cPPL.Role == null)
			return false;
		KillShowObj();
		GameObject goShow = new GameObject(C_ShowObjName);
		goShow.transform.parent = cPPL.Role.transform;
		goShow.transform.localPosition = Vector3.zero;
		goShow.transform.localScale = Vector3.one;
		GameObject goBody = new GameObject("Body");
		goBody.transform.parent = goShow.transform;
		goBody.transform.localPosition = Vector3.zero;
		goBody.transform.localScale = Vector3.one;
		goBody.AddComponent<UISprite>();
		goBody.AddComponent<UISpriteAnimation>();
		m_cShow = goShow.AddComponent<CTrafficAction>();

		E_TrafficKind eKind = gGameRuleFunc.GetTrafficKind(ItemID);
		ushort wPic = DataMgrs.ItemData.GetEquipPic(cPPL.Sex, ItemID);
		// When the item has no equip picture for this sex, the item ID is used as the picture
		// number.
		if (wPic == CItemDataManager.C_NoEquipPic)
			wPic = ItemID;
		float fSpeedAdd = C_SpeedAddPerLv * DataMgrs.ItemData.GetLevel(ItemID);
		m_cShow.DoInitSet(wPic, ItemID, cPPL, fSpeedAdd, eKind, gGameRuleFunc.GetHasCoverPic(eKind));
		return true;
	}

	// 主角背包中的交通工具標示使用狀態
	private void SetThingUsed(E_TrafficUse eUse)
	{
		Cplayer cMain = WL.InGamePlayer;
		// Only the main player's own backpack is marked. Other riders' entries skip this step.
		if (cMain == null || cMain.ID != UserID || cMain.Thing == null)
			return;
		// The slot must be in range and still hold the same item ID, so a moved or replaced item
		// is left alone.
		if (ThingIdx <= 0 || ThingIdx >= cMain.Thing.Length || cMain.Thing[ThingIdx].ID != ItemID)
			return;
		cMain.Thing[ThingIdx].isUsed = eUse;
	}
}
