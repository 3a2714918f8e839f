/*
 * Holds one item slot's fields and notifies a single registered callback whenever they change.
 * Clear, AddItem, AddOneItemInfo, DelItem and CopyInfo all write through SetInfo or reset the
 * fields, then fire the callback. AddItem stacks onto an empty slot or onto the same item, up to a
 * per-item limit. AddOneItemInfo overwrites the slot wholesale. DelItem empties the slot through
 * Clear once the count reaches zero.
 */
using System;
using UnityEngine;
using Game.Data;

namespace Game.Type.Thing
{
	/// <summary>
	/// 物品格子的基本資料 (背包、錢莊、裝備共用)
	/// </summary>
	public class CBaseThing : ScriptableObject
	{
		public ushort ID;				// 物品代號
		public byte Quant;				// 數量
		public byte Damage;				// 毀壞度
		public byte Element;			// 元素屬性
		public byte ElementValue;		// 元素攻擊值
		public ushort MagicSparId;		// 二彈物品代號
		public double AvailTime;		// 有效時間
		public int Durable;				// 耐久
		public ushort Firing;			// 精靈力量值
		public byte BeatLv;				// 戰鬥力(鍛造次數)
		public byte Differ;				// 差異化
		public ushort Modeling;			// 樣態
		public ushort GetItemID;		// 物品履歷

		// 內容改變時要更新的圖示
		private ProcOfVoid m_OnThingChange;

		/// <summary>
		/// 物品名稱 (依物品資料)
		/// </summary>
		public string Name
		{
			get
			{
				// Returns an empty string rather than null when the slot is empty, item data is
				// not loaded, or the lookup finds no name.
				if (ID == 0 || DataMgrs.ItemData == null)
					return string.Empty;
				string strName = DataMgrs.ItemData.GetName(ID);
				return (strName == null) ? string.Empty : strName;
			}
		}

		/// <summary>
		/// 初始設定 : 內容改變時呼叫的更新
		/// </summary>
		public void DoBaseThingInit(ProcOfVoid OnThingChange)
		{
			// Replaces any earlier callback; the callback is not invoked here.
			m_OnThingChange = OnThingChange;
		}

		/// <summary>
		/// 清空格子
		/// </summary>
		public virtual void Clear()
		{
			ID = 0;
			Quant = 0;
			Damage = 0;
			Element = 0;
			ElementValue = 0;
			MagicSparId = 0;
			AvailTime = 0;
			Durable = 0;
			Firing = 0;
			BeatLv = 0;
			Differ = 0;
			Modeling = 0;
			GetItemID = 0;
			// The callback fires even if the slot was already empty.
			DoThingChange();
		}

		/// <summary>
		/// 放入物品 : 空格或同種物品才可放入, 回傳實際放入的數量
		/// </summary>
		public int AddItem(int iId, int iQuant, byte byDamage, byte byElm,
			byte byElmValue, ushort uMagicSparId, double dAvailTime, int iDurable,
			ushort uFiring, byte byBeatLv, byte byDiffer, ushort uModeling, ushort uGetItemID)
		{
			if (iId <= 0 || iQuant <= 0)
				return 0;
			// An occupied slot holding a different item returns 0 and is left unchanged.
			if (Quant > 0 && ID != iId)
				return 0;

			// 一格最多堆疊 50 個, 不可堆疊的物品一格只放一個
			int iMax = 50;
			// Without item data loaded, every item is treated as stackable to 50. For example,
			// Quant 45 plus 10 adds 5 and returns 5, while a non-stackable item already at 1
			// returns 0.
			if (DataMgrs.ItemData != null && !DataMgrs.ItemData.GetCanOverlap(iId))
				iMax = 1;
			int iAdd = Math.Min(iQuant, iMax - Quant);
			if (iAdd <= 0)
				return 0;

			// Only an empty slot takes the incoming attributes, with a quantity of 0 before the
			// add below. Stacking keeps the existing attributes and ignores the new ones.
			if (Quant == 0)
				SetInfo(iId, 0, byDamage, byElm, byElmValue, uMagicSparId, dAvailTime, iDurable,
					uFiring, byBeatLv, byDiffer, uModeling, uGetItemID);
			Quant = (byte)(Quant + iAdd);
			DoThingChange();
			return iAdd;
		}

		/// <summary>
		/// 直接設定一格的全部資料 (伺服器送來的完整內容)
		/// </summary>
		public void AddOneItemInfo(int iId, int iQuant, byte byDamage, byte byElm,
			byte byElmValue, ushort uMagicSparId, double dAvailTime, int iDurable,
			ushort uFiring, byte byBeatLv, byte byDiffer, ushort uModeling, ushort uGetItemID)
		{
			// A non-positive ID or quantity empties the slot instead of being ignored.
			if (iId <= 0 || iQuant <= 0)
			{
				Clear();
				return;
			}
			SetInfo(iId, iQuant, byDamage, byElm, byElmValue, uMagicSparId, dAvailTime, iDurable,
				uFiring, byBeatLv, byDiffer, uModeling, uGetItemID);
			DoThingChange();
		}

		/// <summary>
		/// 取出物品, 回傳實際取出的數量 (取完就清空格子)
		/// </summary>
		public byte DelItem(int iQuant)
		{
			if (ID == 0 || Quant == 0 || iQuant <= 0)
				return 0;
			// Removal is capped at what is held: Quant 3 with DelItem(5) removes 3, returns 3 and
			// clears the slot. Either branch fires the callback exactly once.
			byte byDel = (byte)Math.Min(iQuant, (int)Quant);
			Quant = (byte)(Quant - byDel);
			if (Quant == 0)
				Clear();
			else
				DoThingChange();
			return byDel;
		}

		/// <summary>
		/// 複製另一格的資料
		/// </summary>
		protected void CopyInfo(CBaseThing cFrom)
		{
			// Only the data fields are copied; this slot keeps its own callback.
			SetInfo(cFrom.ID, cFrom.Quant, cFrom.Damage, cFrom.Element, cFrom.ElementValue, cFrom.MagicSparId,
				cFrom.AvailTime, cFrom.Durable, cFrom.Firing, cFrom.BeatLv, cFrom.Differ, cFrom.Modeling, cFrom.GetItemID);
			DoThingChange();
		}

		private void SetInfo(int iId, int iQuant, byte byDamage, byte byElm,
			byte byElmValue, ushort uMagicSparId, double dAvailTime, int iDurable,
			ushort uFiring, byte byBeatLv, byte byDiffer, ushort uModeling, ushort uGetItemID)
		{
			ID = (ushort)iId;
			// The quantity is capped at the byte range, so 300 is stored as 255. SetInfo does not
			// fire the callback, so its callers do.
			Quant = (byte)Math.Min(iQuant, 255);
			Damage = byDamage;
			Element = byElm;
			ElementValue = byElmValue;
			MagicSparId = uMagicSparId;
			AvailTime = dAvailTime;
			Durable = iDurable;
			Firing = uFiring;
			BeatLv = byBeatLv;
			Differ = byDiffer;
			Modeling = uModeling;
			GetItemID = uGetItemID;
		}

		private void DoThingChange()
		{
			// With no callback registered, changes happen silently.
			if (m_OnThingChange != null)
				m_OnThingChange();
		}
	}
}
