/*
 * Keeps the client copy of the bank grid in step with bank packets. Slots are numbered from 1 in
 * rows of five, and index 0 is never used. The usable range grows with the unlock count. An item
 * larger than one slot fills a rectangle whose cells all store the head slot's index in HeadIdx,
 * which is how placement keeps occupied cells apart. Each handler reads its fields from the packet
 * in order, updates the player's BankThing array, and refreshes the open bank form.
 */
using System;
using Game.Connect;
using Game.Data;
using Game.Type.Thing;

namespace Game.Logic
{
	/// <summary>
	/// 錢莊配件系統 (封包 30) : 錢莊物品的收發與格子管理
	/// </summary>
	public static class CBankThingManage
	{
		private const int C_BaseValidGrid = 5;		// 未解鎖時可用格數
		private const int C_GridPerRelease = 5;		// 每次解鎖增加格數
		private const int C_MaxReleaseCount = 9;	// 最多解鎖次數
		private const int C_ReleaseBaseCost = 10;	// 解鎖綠鑽基本花費
		private const int C_GridColumn = 5;			// 一列格數

		/// <summary>
		/// The packet handlers clamp this to C_MaxReleaseCount. It drives both the usable slot
		/// count and the unlock price.
		/// </summary>
		public static byte mbyCurrentReleaseLockCount = 0;		// 目前解鎖次數
		public static bool mbCheckReleaseLockBankGrid = false;	// 等待解鎖回應中

		private static CBankThing[] BankThing
		{
			// This is null when no player is in game, and the slot handlers then return without
			// reading the packet.
			get { return (WL.InGamePlayer != null) ? WL.InGamePlayer.BankThing : null; }
		}

		#region 格子計算
		/// <summary>
		/// 目前可使用的最大格子編號
		/// </summary>
		public static int GetMaxValidGridIdx()
		{
			// Example: with 2 unlocks the limit is 5 + 5 * 2 = 15. It is further capped by the
			// array's last index, or by 50 (all nine unlocks) when there is no player.
			int iMax = C_BaseValidGrid + C_GridPerRelease * mbyCurrentReleaseLockCount;
			int iAll = (BankThing != null) ? BankThing.Length - 1 : C_BaseValidGrid + C_GridPerRelease * C_MaxReleaseCount;
			return Math.Min(iMax, iAll);
		}

		/// <summary>
		/// 下一次解鎖要花的綠鑽
		/// </summary>
		public static int CalcReleaseLockCost()
		{
			// The cost rises linearly: 10 for the first unlock, and 40 when three unlocks are
			// already done.
			return C_ReleaseBaseCost * (mbyCurrentReleaseLockCount + 1);
		}

		/// <summary>
		/// 目標格是否已解鎖
		/// </summary>
		public static bool CheckCanPut(byte byDIdx)
		{
			return byDIdx > 0 && byDIdx <= GetMaxValidGridIdx();
		}

		/// <summary>
		/// 尋找放有該物品的格子 (bCheckSpace : 還能再堆疊)
		/// </summary>
		public static byte FindID(int iID, bool bCheckSpace = false)
		{
			CBankThing[] aryThing = BankThing;
			if (aryThing == null || iID <= 0)
				return 0;
			// Scans the usable slots in order and returns the first one holding the item; 0 means
			// not found or invalid input.
			for (int i = 1; i <= GetMaxValidGridIdx(); i++)
			{
				if (aryThing[i].Quant <= 0 || aryThing[i].ID != iID)
					continue;
				// With bCheckSpace set, stacks already at 50 are skipped, so only a slot that can
				// still take more is returned.
				if (bCheckSpace && aryThing[i].Quant >= 50)
					continue;
				return (byte)i;
			}
			return 0;
		}

		/// <summary>
		/// 尋找放得下該物品(含大小)的空格
		/// </summary>
		public static byte FindEmpty(int iID)
		{
			CBankThing[] aryThing = BankThing;
			if (aryThing == null)
				return 0;
			int iW = 1, iH = 1;
			GetItemSize(iID, ref iW, ref iH);
			int iMax = GetMaxValidGridIdx();
			for (int i = 1; i <= iMax; i++)
			{
				// Every usable slot is tried as a head, and the first one whose whole rectangle is
				// free is returned.
				if (IsAreaEmpty(aryThing, i, iW, iH, iMax))
					return (byte)i;
			}
			return 0;
		}

		private static bool IsAreaEmpty(CBankThing[] aryThing, int iHead, int iW, int iH, int iMax)
		{
			// Rejects rectangles that would run past the end of a row. Head 4 with width 3 gives 3
			// % 5 + 3 = 6 > 5, so it fails, while head 6 with width 2 covers columns 1 and 2.
			if ((iHead - 1) % C_GridColumn + iW > C_GridColumn)
				return false;
			for (int r = 0; r < iH; r++)
			{
				for (int c = 0; c < iW; c++)
				{
					int iIdx = iHead + c + r * C_GridColumn;
					// A cell is free only if it is within the usable range, holds no item and has
					// no HeadIdx from another item. For a 2x2 item at head 6, cells 6, 7, 11 and
					// 12 are checked.
					if (iIdx > iMax || aryThing[iIdx].ID != 0 || aryThing[iIdx].HeadIdx != 0)
						return false;
				}
			}
			return true;
		}

		private static void GetItemSize(int iID, ref int iW, ref int iH)
		{
			if (DataMgrs.ItemData == null || iID <= 0)
				return;
			COneItemData cItem = DataMgrs.ItemData.GetOneItem(iID);
			// Sizes below 1 are raised to 1, so every item covers at least its head cell.
			iW = Math.Max(1, (int)cItem.ItemW);
			iH = Math.Max(1, (int)cItem.ItemH);
		}

		// 大物品佔的每一格都記錄頭一格的編號
		private static void SetAreaHead(int iHead, int iID, byte byValue)
		{
			CBankThing[] aryThing = BankThing;
			int iW = 1, iH = 1;
			GetItemSize(iID, ref iW, ref iH);
			for (int r = 0; r < iH; r++)
			{
				for (int c = 0; c < iW; c++)
				{
					int iIdx = iHead + c + r * C_GridColumn;
					// Cells are limited only by the array bounds. A byValue of 0 clears the marks,
					// and any other value points them at the head.
					if (iIdx > 0 && iIdx < aryThing.Length)
						aryThing[iIdx].HeadIdx = byValue;
				}
			}
		}
		#endregion

		#region 接收封包
		/// <summary>
		/// 30-1 錢莊全部物品 : 解鎖次數 + 每格資料
		/// </summary>
		public static void RevInitThing(string strPacket, ref int iPos)
		{
			if (BankThing == null)
				return;
			// The whole grid is wiped first, so this packet fully replaces the previous contents.
			ClearAllThing();
			mbyCurrentReleaseLockCount = (byte)Math.Min((int)CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos), C_MaxReleaseCount);
			// The rest of the packet is read as pairs of slot index and item until the end.
			while (iPos < strPacket.Length)
			{
				byte byIdx = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
				CBankThing cTmp = ReadOneThing(strPacket, ref iPos);
				// An out-of-range index still has its item read in full, which keeps the position
				// aligned for the next pair, but that item is dropped.
				if (byIdx > 0 && byIdx < BankThing.Length)
					PutThing(byIdx, cTmp);
				// ReadOneThing creates a temporary instance each time, and it is destroyed once
				// its fields have been copied.
				UnityEngine.Object.Destroy(cTmp);
			}
			RefreshBankForm();
		}

		/// <summary>
		/// 30-2 錢莊得到物品 (自動找位置)
		/// </summary>
		public static void RevGetItem(string strPacket, ref int iPos)
		{
			if (BankThing == null)
				return;
			CBankThing cTmp = ReadOneThing(strPacket, ref iPos);
			WL.InGamePlayer.AddBankItem(cTmp.ID, cTmp.Quant, cTmp.Damage, cTmp.Element, cTmp.ElementValue,
				cTmp.MagicSparId, cTmp.AvailTime, cTmp.BeatLv, cTmp.Differ, cTmp.Modeling, cTmp.GetItemID,
				cTmp.Durable, cTmp.Firing);
			UnityEngine.Object.Destroy(cTmp);
			RefreshBankForm();
		}

		/// <summary>
		/// 30-3 錢莊刪除物品 (依物品代號)
		/// </summary>
		public static void RevDelItem(string strPacket, ref int iPos)
		{
			if (BankThing == null)
				return;
			ushort wID = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
			byte byQuant = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			WL.InGamePlayer.DelBankItem(wID, byQuant);
			RefreshBankForm();
		}

		/// <summary>
		/// 30-4 錢莊指定格子得到物品
		/// </summary>
		public static void RevGetItemIdx(string strPacket, ref int iPos)
		{
			if (BankThing == null)
				return;
			byte byIdx = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			CBankThing cTmp = ReadOneThing(strPacket, ref iPos);
			// The item is read even when the index is invalid, so the packet position stays
			// consistent; the item is then discarded.
			if (byIdx > 0 && byIdx < BankThing.Length)
				WL.InGamePlayer.AddBankItem2(cTmp, byIdx);
			UnityEngine.Object.Destroy(cTmp);
			RefreshBankForm();
		}

		/// <summary>
		/// 30-5 錢莊指定格子刪除物品
		/// </summary>
		public static void RevDelItemIdx(string strPacket, ref int iPos)
		{
			if (BankThing == null)
				return;
			byte byIdx = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			byte byQuant = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			// Both bytes are read before validation, so an invalid index still consumes them.
			if (byIdx <= 0 || byIdx >= BankThing.Length)
				return;
			// The ID is taken before DelItem so the footprint can still be sized after the slot
			// empties.
			ushort wID = BankThing[byIdx].ID;
			BankThing[byIdx].DelItem(byQuant);
			if (BankThing[byIdx].Quant == 0)
			{
				SetAreaHead(byIdx, wID, 0);
				if (UIHandle.UI_BankForm != null)
					UIHandle.UI_BankForm.BankGrid.ItemBgSprClose(byIdx);
			}
			RefreshBankForm();
		}

		/// <summary>
		/// 30-6 提領完成, 按鈕停止閃爍
		/// </summary>
		public static void RevBankFormStopDrawAnimated()
		{
			if (UIHandle.UI_BankForm != null)
				UIHandle.UI_BankForm.DrawBtnAnimated = false;
			RefreshBankForm();
		}

		/// <summary>
		/// 30-7 存入完成, 按鈕停止閃爍
		/// </summary>
		public static void RevBankFormStopSaveAnimated()
		{
			if (UIHandle.UI_BankForm != null)
				UIHandle.UI_BankForm.SaveBtnAnimated = false;
			RefreshBankForm();
		}

		/// <summary>
		/// 30-8 清空錢莊物品
		/// </summary>
		public static void ClearAllThing()
		{
			if (BankThing == null)
				return;
			for (int i = 0; i < BankThing.Length; i++)
			{
				if (BankThing[i] != null)
					BankThing[i].Clear();
			}
			RefreshBankForm();
		}

		/// <summary>
		/// 30-10 錢莊內移動物品 : 來源格, 數量, 目標格
		/// </summary>
		public static void RevMoveItem(string strPacket, ref int iPos)
		{
			if (BankThing == null)
				return;
			byte bySIdx = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			byte byQuant = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			byte byDIdx = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			if (bySIdx <= 0 || bySIdx >= BankThing.Length || byDIdx <= 0 || byDIdx >= BankThing.Length)
				return;
			CBankThing cSrc = BankThing[bySIdx];
			// The source must hold an item with at least the requested quantity, or nothing
			// changes.
			if (cSrc.ID == 0 || cSrc.Quant < byQuant)
				return;
			ushort wID = cSrc.ID;
			int iAdd = BankThing[byDIdx].AddItem(wID, byQuant, cSrc.Damage, cSrc.Element, cSrc.ElementValue,
				cSrc.MagicSparId, cSrc.AvailTime, cSrc.Durable, cSrc.Firing, cSrc.BeatLv, cSrc.Differ,
				cSrc.Modeling, cSrc.GetItemID);
			// AddItem reports how many the destination accepted, and the source loses only that
			// many, so a move can be partial.
			if (iAdd <= 0)
				return;
			cSrc.DelItem(iAdd);
			// The source footprint is cleared before the destination is marked, so when the two
			// rectangles overlap the destination's marks survive.
			if (cSrc.Quant == 0)
				SetAreaHead(bySIdx, wID, 0);
			SetAreaHead(byDIdx, wID, byDIdx);
			RefreshBankForm();
		}

		/// <summary>
		/// 30-11 解鎖格子結果 : 成功與否, 目前解鎖次數
		/// </summary>
		public static void RevReleaseBankGridResult(string strPacket, ref int iPos)
		{
			mbCheckReleaseLockBankGrid = false;
			byte byResult = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			byte byCount = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			// Only a result of 1 counts as success and takes the server's count; any other value
			// leaves the count unchanged.
			if (byResult == 1)
			{
				mbyCurrentReleaseLockCount = (byte)Math.Min((int)byCount, C_MaxReleaseCount);
				if (UIHandle.AC_shortMsgForm != null)
					UIHandle.AC_shortMsgForm.showMsg("寄存空間擴充完成", 2f);
			}
			else if (UIHandle.AC_shortMsgForm != null)
			{
				UIHandle.AC_shortMsgForm.showMsg("寄存空間擴充失敗", 2f);
			}
			if (UIHandle.UI_BankForm != null)
				UIHandle.UI_BankForm.FreshReleaseGrid();
		}
		#endregion

		// 讀取一格物品資料 (與身上物品同格式)
		private static CBankThing ReadOneThing(string strPacket, ref int iPos)
		{
			// The wire order is ID, quantity, damage, element, element value, durability, firing,
			// magic spar, available time, beat level, differ, modeling, get-item ID.
			// AddOneItemInfo takes these in a different order, so both lists must be changed
			// together.
			ushort wID = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
			byte byQuant = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			byte byDamage = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			byte byElm = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			byte byElmValue = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			int iDurable = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
			ushort wFiring = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
			ushort wMagicSparId = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
			double dAvailTime = CBaseConnect.PacketReadOne<double>(strPacket, ref iPos);
			byte byBeatLv = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			byte byDiffer = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			ushort wModeling = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);
			ushort wGetItemID = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos);

			// The returned ScriptableObject belongs to the caller, which must Destroy it after
			// copying its fields.
			CBankThing cTmp = UnityEngine.ScriptableObject.CreateInstance<CBankThing>();
			cTmp.AddOneItemInfo(wID, byQuant, byDamage, byElm, byElmValue, wMagicSparId, dAvailTime,
				iDurable, wFiring, byBeatLv, byDiffer, wModeling, wGetItemID);
			return cTmp;
		}

		// 整格放入 (登入時)
		private static void PutThing(byte byIdx, CBankThing cFrom)
		{
			BankThing[byIdx].AddOneItemInfo(cFrom.ID, cFrom.Quant, cFrom.Damage, cFrom.Element, cFrom.ElementValue,
				cFrom.MagicSparId, cFrom.AvailTime, cFrom.Durable, cFrom.Firing, cFrom.BeatLv, cFrom.Differ,
				cFrom.Modeling, cFrom.GetItemID);
			// An empty entry (ID 0) marks no footprint.
			if (cFrom.ID != 0)
				SetAreaHead(byIdx, cFrom.ID, byIdx);
		}

		private static void RefreshBankForm()
		{
			// The image refresh is skipped while the form is hidden.
			if (UIHandle.UI_BankForm != null && UIHandle.UI_BankForm.GetVisible())
				UIHandle.UI_BankForm.UpdateItemImage();
		}
	}
}
