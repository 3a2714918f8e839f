/*
 * Storage window grids of 5, 10 and 50 slots share one base class. Each subclass supplies a slot
 * count and an item kind, and Awake passes both to the grid setup before the base Awake runs.
 * Awake also uses the count to size the withdrawal-selection flags. Clicking a filled slot shows
 * its item popup and toggles that slot's flag and highlight. The 50-slot tent grid reads the
 * in-game player's Storage50Space and applies server messages that fill or empty a slot. The
 * 10-slot grid swaps its slot kind for whichever box the storage manager has open.
 */
using UnityEngine;
using Game.Type;
using Game.Type.Thing;

namespace Game.Show.UI
{
	/// <summary>
	/// 倉庫的存放格子 (5 / 10 / 50 格), 格子物件建立在倉庫視窗中
	/// </summary>
	public abstract class CUI_Storage5in1Form : CUI_ItemGridForm
	{
		// 選取要提領的格子
		public bool[] StorageVal;

		/// <summary>
		/// The slot count sizes StorageVal and also sets where SelectItem splits the popup
		/// placement.
		/// </summary>
		protected abstract int C_GridNum { get; }
		protected abstract E_Itemkind C_ItemKind { get; }

		protected override void Awake()
		{
			OnBeforeAwake(C_ItemKind, C_GridNum);
			// Slots are numbered 1 to C_GridNum and SelectItem rejects 0, so this has one extra
			// entry and index 0 is never used; for 50 slots the length is 51.
			StorageVal = new bool[C_GridNum + 1];
			base.Awake();
		}

		/// <summary>
		/// 第一格的事件 : 點選、拖曳
		/// </summary>
		public void FirstGridInitDelg()
		{
			LinkFirstGridDelg(106);
		}

		/// <summary>
		/// 點選存放的物品 : 切換是否要提領
		/// </summary>
		private void SelectItem(GameObject goGrid)
		{
			int iNo;
			// The grid object's name is its slot number. A name that is not a number, or is out of
			// range, is ignored.
			if (goGrid == null || !int.TryParse(goGrid.name, out iNo) || iNo <= 0 || iNo >= ItemImage.Length)
				return;
			// ID 0 marks an empty slot, so clicking it neither shows a popup nor toggles
			// selection.
			if (ItemImage[iNo].ID == 0)
				return;

			// The last argument is true for the first half of the slots. For 50 slots that is
			// slots 1–25; for 5 slots, 5/2 is 2, so only slots 1 and 2.
			CMainForm.Instance.ShowPopItemInfo(true, ItemImage[iNo], E_PopInfoShowkind.StorageBelow, iNo <= C_GridNum / 2);
			// Each click flips the flag, and the highlight below follows the new value, so a
			// second click on the same slot deselects it.
			StorageVal[iNo] = !StorageVal[iNo];
			ItemImage[iNo].SelectedKind = StorageVal[iNo] ? BaseSelectKind.SelectSwitch : BaseSelectKind.None;
			ItemImage[iNo].DoSwitchSelectionShow(StorageVal[iNo]);
		}

		/// <summary>
		/// 帳篷倉庫 50 格
		/// </summary>
		public class CUI_StorageGrid50Form : CUI_Storage5in1Form
		{
			// 使用中的倉庫家具
			public ushort m_UseFurIdx = 0;

			protected override int C_GridNum { get { return 50; } }
			protected override E_Itemkind C_ItemKind { get { return E_Itemkind.GarageSpace; } }

			protected override CBaseThing[] FRefThingAry
			{
				// Returns null when no player is in the game.
				get { return (WL.InGamePlayer != null) ? WL.InGamePlayer.Storage50Space : null; }
			}

			/// <summary>
			/// 伺服器送來一格倉庫物品
			/// </summary>
			public void AddGarageItem(ushort wId, byte byQuant, byte byDamage, byte byElm, byte byElmValue, int iAvailTime,
				ushort wMagicSparId, byte bySlotIdx, ushort wFiring, float fDurable, byte byBeatLv, byte byDiffer,
				ushort wModeling, ushort wGetItemID, byte byRefresh)
			{
				Cplayer cPlayer = WL.InGamePlayer;
				// Slot 0 and indexes past the end of Storage50Space are dropped silently, matching
				// the 1-based slot numbering.
				if (cPlayer == null || bySlotIdx <= 0 || bySlotIdx >= cPlayer.Storage50Space.Length)
					return;
				cPlayer.Storage50Space[bySlotIdx].AddOneItemInfo(wId, byQuant, byDamage, byElm, byElmValue, wMagicSparId,
					iAvailTime, (int)fDurable, wFiring, byBeatLv, byDiffer, wModeling, wGetItemID);
				// With byRefresh at 0 the slot data changes, but the icons keep their old look
				// until something calls UpdateItemImage.
				if (byRefresh != 0)
					UpdateItemImage();
			}

			/// <summary>
			/// 倉庫某格的物品被取走
			/// </summary>
			public void DelGarageItemIdx(byte bySlotIdx, byte byQuant)
			{
				Cplayer cPlayer = WL.InGamePlayer;
				if (cPlayer == null || bySlotIdx <= 0 || bySlotIdx >= cPlayer.Storage50Space.Length)
					return;
				// A quantity of 0 empties the whole slot. A positive quantity removes that many,
				// and the slot is cleared anyway if it runs out.
				if (byQuant > 0)
					cPlayer.Storage50Space[bySlotIdx].DelItem(byQuant);
				else
					cPlayer.Storage50Space[bySlotIdx].Clear();
				// The withdrawal flag is dropped so that a slot changed by the server does not
				// stay selected.
				StorageVal[bySlotIdx] = false;
				UpdateItemImage();
			}
		}

		/// <summary>
		/// 大櫥櫃 10 格 (儲物箱、藥品箱、醫療箱共用, 物品由倉庫管理指定)
		/// </summary>
		public class CUI_StorageGrid10Form : CUI_Storage5in1Form
		{
			protected override int C_GridNum { get { return 10; } }
			protected override E_Itemkind C_ItemKind { get { return E_Itemkind.BigCupboardSaveItem; } }

			// 開著儲物箱、藥品箱、醫療箱時, 格子用箱子的種類
			protected override E_Itemkind GridKind(E_Itemkind eKind)
			{
				// The shared 10-slot grid takes its slot kind from the box being opened. Any other
				// storage kind keeps the kind passed in.
				switch (WL.GameManager.StorageManager.m_eStorageKind)
				{
					case E_StorageKind.StoreBox:	return E_Itemkind.StoreBox;
					case E_StorageKind.PotionBox:	return E_Itemkind.PotionBox;
					case E_StorageKind.MedicalBox:	return E_Itemkind.MedicalBox;
				}
				return eKind;
			}
		}

		/// <summary>
		/// 小櫥櫃 5 格
		/// </summary>
		public class CUI_StorageGrid5Form : CUI_Storage5in1Form
		{
			protected override int C_GridNum { get { return 5; } }
			protected override E_Itemkind C_ItemKind { get { return E_Itemkind.SmallCupboardSaveItem; } }
		}
	}
}
