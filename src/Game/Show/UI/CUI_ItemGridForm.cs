/*
 * Base for forms with item slots. ItemImage holds one slot entry per index, starting at 1.
 * DoCreateGrids finds a template grid object and clones it into a row-by-column layout.
 * UpdateItemImage binds the slots to the thing array from FRefThingAry, then SetGridContents
 * redraws them. LinkFirstGridDelg wires click and drag events on the template before it is cloned.
 * Dragging a bag item ends in onDragEnd, which sends it to another bag slot, the bank, the sewing
 * kit or a hotkey, depending on the target slot's kind.
 */
using UnityEngine;
using Game.Type;
using Game.Type.Thing;
using Game.Logic;
using Game.Utility;

namespace Game.Show.UI
{
	/// <summary>
	/// 有物品格子的視窗基底 :
	/// 格子樣板為 (父物件)/(E_FormType 名稱 或 ItemGridParent)/ItemGrid, 依列與欄複製出其他格子, 格子名稱為索引
	/// </summary>
	public abstract class CUI_ItemGridForm : CBaseForm
	{
		// 格子樣板的名稱
		private const string C_ItemGridName = "ItemGrid";
		private const string C_ItemGridParentName = "ItemGridParent";
		// 格子間距
		private const float C_GridGap = 54f;
		// 預設格子數
		private const int C_DefaultGridNum = 50;

		/// <summary>
		/// Index 0 is never used; slot i is ItemImage[i], matching the 1-based thing arrays and the
		/// grid object names.
		/// </summary>
		public CTCY_EquipImage[] ItemImage = null;
		public CTRE_ItemGrid ItemGrid = null;

		// 第一個格子(複製用的樣板)
		protected GameObject go_ItemGrid = null;
		// 格子的父物件
		protected GameObject go_ItemGridParent = null;
		// 拖曳中的來源格子
		protected CustomDragDropItem OriItem = null;

		/// <summary>
		/// 第一個格子的位置
		/// </summary>
		public virtual float C_GridStartX { get { return 0f; } }
		public virtual float C_GridStartY { get { return 0f; } }

		/// <summary>
		/// 格子對應的物品陣列(1起算), null 則由格子依種類自行取得
		/// </summary>
		protected virtual CBaseThing[] FRefThingAry { get { return null; } }

		/// <summary>
		/// 產生格子時用的種類 (共用的格子可依目前用途改變)
		/// </summary>
		protected virtual E_Itemkind GridKind(E_Itemkind eKind) { return eKind; }

		// 格子建立在別的視窗中時沒有自己的視窗物件, 建立與顯示時更新格子
		public override string MyObjName { get { return string.Empty; } }

		public override void OnCreateDo()
		{
			UpdateItemImage();
		}

		public override void OnShowStateChange()
		{
			UpdateItemImage();
		}

		protected virtual void Awake()
		{
			// Defaults apply only when a subclass has not prepared slots before calling
			// base.Awake, as the bank grid does.
			if (ItemImage == null)
				OnBeforeAwake(E_Itemkind.Body, C_DefaultGridNum);
			if (ItemGrid == null)
				ItemGrid = CTRE_ItemGrid.Create(50, C_DefaultGridNum);
		}

		/// <summary>
		/// 先產生格子資料(還沒有格子物件時)
		/// </summary>
		public void OnBeforeAwake(E_Itemkind eKind, int iNum)
		{
			// Sized iNum + 1 so that indices 1 to iNum line up with slot numbers; a new array
			// replaces any earlier one.
			ItemImage = new CTCY_EquipImage[iNum + 1];
			for (int i = 1; i <= iNum; i++)
				CTCY_EquipImage.HandleCreate(ref ItemImage[i], i, eKind);
		}

		#region 產生格子
		/// <summary>
		/// 在 goParent 下產生 iRow x iCol 個格子
		/// </summary>
		/// <param name="tFirstGridInit">第一個格子的初始(複製前呼叫, 事件會跟著複製)</param>
		/// <param name="fStartX">第一格位置, 都為0時用 C_GridStartX / C_GridStartY</param>
		/// <param name="toBeRendered">產生後立即更新格子內容</param>
		public void DoCreateGrids(GameObject goParent, ProcOfVoid tFirstGridInit, E_FormType eFormType, E_Itemkind eKind,
			float fStartX, float fStartY, int iRow, int iCol, bool bFixColPos, bool toBeRendered)
		{
			if (goParent == null)
				return;

			// Lookup order: a child named after the form type, then a child named ItemGridParent,
			// then goParent itself.
			GameObject goGridParent = g_Func.FindObjChild(goParent, eFormType.ToString());
			if (goGridParent == null)
				goGridParent = g_Func.FindObjChild(goParent, C_ItemGridParentName);
			if (goGridParent == null)
				goGridParent = goParent;

			Transform tFirst = goGridParent.transform.Find(C_ItemGridName);
			if (tFirst == null)
				tFirst = goGridParent.transform.Find("1");
			if (tFirst == null)
			{
				WL.DebugLog.AddErrLog(MyObjName + " 找不到格子樣板 " + eFormType.ToString());
				return;
			}

			go_ItemGridParent = goGridParent;
			go_ItemGrid = tFirst.gameObject;

			// 重新產生時先清掉樣板上次加的事件
			UIEventTrigger cTrigger = go_ItemGrid.GetComponent<UIEventTrigger>();
			// Clones copy the template's handlers, so the old ones are removed before
			// tFirstGridInit attaches new ones.
			if (cTrigger != null)
			{
				cTrigger.onClick.Clear();
				cTrigger.onDragStart.Clear();
				cTrigger.onDragEnd.Clear();
			}

			int iNum = iRow * iCol;
			// Resized only when the slot count changes; entries for indices that still fit are
			// carried over, and the rest are dropped.
			if (ItemImage == null || ItemImage.Length != iNum + 1)
			{
				CTCY_EquipImage[] aryOld = ItemImage;
				ItemImage = new CTCY_EquipImage[iNum + 1];
				for (int i = 1; aryOld != null && i < aryOld.Length && i <= iNum; i++)
					ItemImage[i] = aryOld[i];
			}

			Vector3 vStart = (fStartX == 0f && fStartY == 0f) ? new Vector3(C_GridStartX, C_GridStartY, 0f) : new Vector3(fStartX, fStartY, 0f);
			for (int i = 1; i <= iNum; i++)
			{
				GameObject goGrid;
				if (i == 1)
				{
					goGrid = go_ItemGrid;
				}
				else
				{
					Transform tOld = goGridParent.transform.Find(i.ToString());
					// Existing children named by index are reused, so a rebuild does not pile up
					// copies; missing ones are cloned from the template.
					goGrid = (tOld != null) ? tOld.gameObject : NGUITools.AddChild(goGridParent, go_ItemGrid);
				}
				goGrid.name = i.ToString();
				// Row-major layout: with iCol 5, slot 7 sits at (54, -54) from the start, which is
				// the second column of the second row.
				goGrid.transform.localPosition = vStart + new Vector3(((i - 1) % iCol) * C_GridGap, -((i - 1) / iCol) * C_GridGap, 0f);
				// For slot 1 this runs before tFirstGridInit, and both run before slot 2 is
				// cloned, so newly cloned slots carry the events it adds.
				CTCY_EquipImage.HandleCreate(ref ItemImage[i], eFormType, goGrid, i, GridKind(eKind), bFixColPos, true);

				// 第一格的事件在複製前設好
				if (i == 1 && tFirstGridInit != null)
					tFirstGridInit();
			}

			if (toBeRendered)
				UpdateItemImage();
		}
		#endregion

		#region 格子內容
		/// <summary>
		/// 重新對應格子的物品並更新顯示
		/// </summary>
		public virtual void UpdateItemImage()
		{
			if (ItemImage == null)
				return;

			CBaseThing[] aryThing = FRefThingAry;
			if (aryThing != null)
			{
				// Bounded by the shorter of the two arrays; slots beyond the thing array keep
				// their previous reference.
				for (int i = 1; i < ItemImage.Length && i < aryThing.Length; i++)
				{
					if (ItemImage[i] != null)
						ItemImage[i].SetReferenceThing(aryThing[i]);
				}
			}
			SetGridContents();
		}

		/// <summary>
		/// 依格子的物品更新圖示、數量、底圖、選取與鎖定
		/// </summary>
		protected void SetGridContents()
		{
			if (ItemImage == null)
				return;

			for (int i = 1; i < ItemImage.Length; i++)
			{
				CTCY_EquipImage cImg = ItemImage[i];
				if (cImg == null || cImg.Go_Item == null)
					continue;

				TPoint rSize = CTRE_ItemGrid.GetItemSize((ushort)cImg.ID);
				cImg.DoCorrectShowItemPic();
				// A quantity shows only when it is above 1; a single item or an empty slot gets an
				// empty label.
				g_Func.SetLabelShow(cImg.Lab_Quant, (cImg.number > 1) ? cImg.number.ToString() : string.Empty);
				cImg.DoCorrectBlueBGPic(rSize);
				cImg.DoCorrectBoxCollider(rSize);
				cImg.DoCorrectSelectionPic();
				cImg.DoCorrectPinkLockShow();
			}
		}

		/// <summary>
		/// 關閉某一格的底圖與選取 (物品被移走時) : 連同選取狀態與錢莊要存入/提領的記錄
		/// </summary>
		public void ItemBgSprClose(int iIdx)
		{
			if (ItemImage == null || iIdx <= 0 || iIdx >= ItemImage.Length || ItemImage[iIdx] == null)
				return;
			ItemImage[iIdx].DoSwitchSelectionShow(false);
			g_Func.SetGOActive(ItemImage[iIdx].BlueBigBGPic, false);
			if (ItemImage[iIdx].SelectedKind == E_SelKind.SelectForm)
				ItemImage[iIdx].SelectedKind = E_SelKind.Empty;
			if (this is CUI_BankForm && iIdx < (this as CUI_BankForm).selectVal.Length)
				(this as CUI_BankForm).selectVal[iIdx] = false;
			else if (this is CUI_BankGridForm && iIdx < (this as CUI_BankGridForm).BankVal.Length)
				(this as CUI_BankGridForm).BankVal[iIdx] = false;
		}

		/// <summary>
		/// 數量勾選框被點 : 交給數量視窗切換並同步所有勾選框
		/// </summary>
		protected void DoCheck()
		{
			UIHandle.UI_ThrowOrDropNumForm.DoCheck();
		}
		#endregion

		#region 拖曳
		/// <summary>
		/// 第一格的事件 : 點選 (SelectItem)、拖曳, 格子的選取群組
		/// </summary>
		protected void LinkFirstGridDelg(int iGroup)
		{
			// Each delegate targets a method by name on this form and passes the template's
			// gameObject. The toggle group is set on slot 1 only, so clones made afterwards share
			// it.
			UIEventTrigger cTrigger = go_ItemGrid.GetComponent<UIEventTrigger>();
			if (cTrigger != null)
			{
				EventDelegate cDel = new EventDelegate(this, "SelectItem");
				cDel.parameters[0] = new EventDelegate.Parameter(go_ItemGrid, "gameObject");
				cTrigger.onClick.Add(cDel);
				cDel = new EventDelegate(this, "onDragStart");
				cDel.parameters[0] = new EventDelegate.Parameter(go_ItemGrid, "gameObject");
				cTrigger.onDragStart.Add(cDel);
				cDel = new EventDelegate(this, "onDragEnd");
				cDel.parameters[0] = new EventDelegate.Parameter(go_ItemGrid, "gameObject");
				cTrigger.onDragEnd.Add(cDel);
			}
			if (ItemImage[1].GroupedToggle != null)
				ItemImage[1].GroupedToggle.group = iGroup;
		}

		protected void onDragStart(GameObject go)
		{
			if (go == null)
				return;
			CustomDragDropItem cDrag = go.GetComponent<CustomDragDropItem>();
			if (cDrag == null)
				return;
			cDrag.StartDragging();
			// Remembered for onDragEnd, which prefers it and clears it, and falls back to the
			// component on go.
			OriItem = cDrag;
		}

		/// <summary>
		/// 拖曳結束 : 放在背包格子上為移動物品, 放在錢莊格子上為存入錢莊, 放在快捷格上為設定快捷鍵
		/// </summary>
		protected virtual void onDragEnd(GameObject go, CustomDragDropItem TargetItem = null)
		{
			CustomDragDropItem cSrc = OriItem;
			OriItem = null;
			if (cSrc == null && go != null)
				cSrc = go.GetComponent<CustomDragDropItem>();
			if (TargetItem == null && UICamera.hoveredObject != null)
				TargetItem = UICamera.hoveredObject.GetComponent<CustomDragDropItem>();
			if (cSrc == null || TargetItem == null || cSrc == TargetItem || cSrc.EquipImage == null || TargetItem.EquipImage == null)
				return;
			// Only bag items can be dropped; drags that start from bank, hotkey or other slots end
			// here.
			if (cSrc.EquipImage.Item_Kind != E_Itemkind.Body || WL.InGamePlayer == null)
				return;

			byte bySrc = (byte)cSrc.iTag;
			// A nonzero HeadIdx for the source slot replaces the index, and all later calls use
			// it. The source must then be a non-empty bag slot from 1 to 50.
			if (ItemGrid != null && bySrc < ItemGrid.ItemInfoAry.Length && ItemGrid.ItemInfoAry[bySrc].HeadIdx != 0)
				bySrc = ItemGrid.ItemInfoAry[bySrc].HeadIdx;
			if (bySrc < 1 || bySrc > 50 || WL.InGamePlayer.Thing[bySrc].ID == 0)
				return;

			switch (TargetItem.EquipImage.Item_Kind)
			{
				case E_Itemkind.Body:
					// Dropping on its own slot sends nothing; otherwise the whole stack quantity
					// is moved.
					if (bySrc != (byte)TargetItem.iTag)
						WL.GameManager.ThingManage.SedMoveItem(bySrc, WL.InGamePlayer.Thing[bySrc].Quant, (byte)TargetItem.iTag, true);
					break;
				case E_Itemkind.Bank:
					UIHandle.UI_BankForm.SendBagDropToBank(bySrc, (byte)TargetItem.iTag);
					break;
				case E_Itemkind.SewingItem:
					UIHandle.SewingKitForm.DropToSewingKitForm(bySrc, TargetItem.iTag);
					break;
				case E_Itemkind.HotKey:
					// 快捷格的編號在名字最後 (主畫面 "1"~"6", 背包 "ItemFormHotKey_1"~)
					string strHot = TargetItem.gameObject.name;
					// Takes the text after the last underscore: "ItemFormHotKey_3" gives 3. A
					// plain "4" has no underscore, so LastIndexOf returns -1 and the whole name is
					// parsed.
					UIHandle.UI_HotKeyForm.SetHotKey(E_HotKeyKind.HotKey_Item, WL.InGamePlayer.Thing[bySrc].ID, int.Parse(strHot.Substring(strHot.LastIndexOf('_') + 1)));
					break;
			}
		}
		#endregion

		public override void OnDestroy()
		{
			// The slot entries and grid info are released and the fields set to null, so
			// UpdateItemImage and SetGridContents do nothing afterwards.
			base.OnDestroy();
			if (ItemImage != null)
				g_Func.gDeleteThings(ItemImage);
			ItemImage = null;
			g_Func.DestroyAndGC(ItemGrid, false);
			ItemGrid = null;
		}
	}
}
