/*
 * Runs a two-slot item merge form that opens after the player uses one of two kit items from
 * inventory (item ID 34167 selects Hussif mode, 34170 selects Weapon mode). The player drags
 * inventory items into slot 1 (the modeling source) and slot 2 (the numerical source).
 * SetSewingKitItem checks each drop against mode, gender, level and pairing rules, then copies the
 * item's data into a slot. Once both slots are filled, slot 3 shows the merged result: the slot 2
 * item's stats with the slot 1 item's look. The intended order is SetFormTypeThenOpen, then drops,
 * then OnConfirmDo, then DoSewing sends a request, and RevResult handles the server reply;
 * m_bIsSend blocks edits between the send and the reply.
 */
using Game.Connect;
using Game.Data;
using Game.Logic;
using Game.Type;
using Game.Type.Thing;
using Game.Utility;
using Game.Show.UI;
using System;
using UnityEngine;

public class CUI_SewingKitForm : CUI_ItemGridForm
{
	/// <summary>
	/// Slot N sits at x 207.5 and y = 101 - 77.5 * (N - 1), so slot 3 is at y -54. The layout code
	/// writes these values as literals rather than reading these constants.
	/// </summary>
	private const float C_SewingGridStartX = 207.5f;
	private const float C_SewingGridStartY = 101f;
	private const float C_Grid_YGap = 77.5f;
	private GameObject Go_Active;
	private GameObject Go_ItemSample;
	private UIButton Btn_Confirm;
	private UIButton Btn_XClose;
	private UILabel Lab_NumericalItem;
	private UILabel Lab_ModelingItem;
	/// <summary>
	/// Index 0 is unused; indices 1 to 3 hold the modeling slot, the numerical slot and the merged
	/// preview.
	/// </summary>
	private UISprite[] ItemSprs = new UISprite[4];
	/// <summary>
	/// The two arrays below use the same indexing: 1 modeling, 2 numerical, 3 preview.
	/// ModelingItems_CreateDo allocates both with length 4.
	/// </summary>
	private CTCY_EquipImage[] SewingThingItemImage;
	private CThing[] SewingThing;
	private E_SewingKitFormType UseMode;
	/// <summary>
	/// Set just before the request is sent and cleared by RevResult on reply codes 1 and 2. While
	/// it is true, drops, slot clears and reopening are ignored, and Disappear keeps the current
	/// selection.
	/// </summary>
	private bool m_bIsSend;
	/// <summary>
	/// Inventory slot (1 to 50) of the kit item being used; 0 means none. That inventory cell is
	/// marked Repair while the form is in use.
	/// </summary>
	private int m_iUseIdx;
	/// <summary>
	/// Inventory slots of the items placed in the numerical and modeling slots; 0 means the slot is
	/// empty.
	/// </summary>
	private int m_iNumericalItemIdx;
	private int m_iModelingItemIdx;
	/// <summary>
	/// Holds the dropped item's index while the slot 1 confirmation dialog is open, so the Yes
	/// handler can apply it.
	/// </summary>
	private int m_iaTempIdx;
	private Cplayer Player
	{
		get
		{
			return WL.InGamePlayer;
		}
	}
	public override string MyObjName
	{
		get
		{
			return "Form_SewingKit";
		}
	}
	/// <summary>
	/// Feeds the player's inventory to the base item grid, or null when no in-game player exists.
	/// </summary>
	protected override CBaseThing[] FRefThingAry
	{
		get
		{
			if (WL.InGamePlayer != null)
			{
				return WL.InGamePlayer.Thing;
			}
			return null;
		}
	}
	public override float C_GridStartX
	{
		get
		{
			return -367f;
		}
	}
	public override float C_GridStartY
	{
		get
		{
			return 130f;
		}
	}
	/// <summary>
	/// LinkAllObjs must run first, because both create steps use Go_Active and Go_ItemSample, which
	/// it looks up.
	/// </summary>
	public override void OnCreateDo()
	{
		this.LinkAllObjs();
		this.ModelingItems_CreateDo();
		this.ItemFormItems_CreateDo();
	}
	/// <summary>
	/// Each slot image is destroyed before its CThing array is freed, and both fields are nulled
	/// before the base class tears down.
	/// </summary>
	public override void OnDestroy()
	{
		if (this.SewingThingItemImage != null)
		{
			for (int i = 0; i < this.SewingThingItemImage.Length; i++)
			{
				g_Func.DestroyAndGC(this.SewingThingItemImage[i], false, false, false);
			}
			this.SewingThingItemImage = null;
		}
		g_Func.gDeleteThings(this.SewingThing);
		this.SewingThing = null;
		base.OnDestroy();
	}
	/// <summary>
	/// Refreshes the two slot labels for the current mode; mode None leaves them unchanged. It then
	/// redraws the inventory images so their Repair markings show.
	/// </summary>
	public override void OnShowStateChange()
	{
		if (this.UseMode == E_SewingKitFormType.Hussif)
		{
			if (this.Lab_ModelingItem != null)
			{
				this.Lab_ModelingItem.text = "造型裝備";
			}
			if (this.Lab_NumericalItem != null)
			{
				this.Lab_NumericalItem.text = "數值裝備";
			}
		}
		else if (this.UseMode == E_SewingKitFormType.Weapon)
		{
			if (this.Lab_ModelingItem != null)
			{
				this.Lab_ModelingItem.text = "造型武器";
			}
			if (this.Lab_NumericalItem != null)
			{
				this.Lab_NumericalItem.text = "數值武器";
			}
		}
		UIHandle.UI_ItemForm.UpdateItemImage();
	}
	public override void Appear()
	{
		base.Appear();
	}
	/// <summary>
	/// Closing without a pending request calls Init, which empties the slots and returns
	/// highlighted inventory cells to Selected. During a pending request, the selection stays until
	/// RevResult clears the flag and closes again.
	/// </summary>
	public override void Disappear()
	{
		base.Disappear();
		if (UIHandle.MainForm != null)
		{
			UIHandle.MainForm.ShowPopItemInfo(false, null, E_PopInfoShowkind.None, true);
		}
		if (!this.m_bIsSend)
		{
			this.Init();
		}
	}
	private void ItemFormItems_CreateDo()
	{
		// A 10 by 5 grid gives 50 cells, which matches the 1 to 50 index checks used throughout
		// this form.
		base.DoCreateGrids(this.Go_Active, new ProcOfVoid(this.FirstItemGridInitDelg), E_FormType.SewingKit, E_Itemkind.Body, 0f, 0f, 10, 5, false, true);
	}
	/// <summary>
	/// Slot 1 reuses the ItemSample object itself and gets the click and drag-end hooks. Slots 2
	/// and 3 are copies of it added under Go_Active.
	/// </summary>
	private void ModelingItems_CreateDo()
	{
		this.SewingThingItemImage = new CTCY_EquipImage[4];
		this.SewingThing = new CThing[4];
		GameObject gameObject = null;
		for (int i = 1; i <= 3; i++)
		{
			CTCY_EquipImage.HandleCreate(ref this.SewingThingItemImage[i], i, E_Itemkind.SewingItem);
			if (this.SewingThing[i] == null)
			{
				this.SewingThing[i] = ScriptableObject.CreateInstance<CThing>();
			}
			if (i == 1)
			{
				gameObject = this.Go_ItemSample;
				this.FirstSewingGridInitDelg();
			}
			else
			{
				gameObject = NGUITools.AddChild(this.Go_Active, this.Go_ItemSample);
			}
			// The slot number is stored as the object name because ShowSewingItemInfo and
			// DragOut_CancleSewingSet parse it back to find the slot.
			gameObject.name = i.ToString();
			// For example, i = 2 gives local position (207.5, 23.5).
			gameObject.transform.localPosition = new Vector3(207.5f, 101f - 77.5f * (float)(i - 1), 0f);
			this.ItemSprs[i] = gameObject.GetComponent<UISprite>();
			BoxCollider component = gameObject.GetComponent<BoxCollider>();
			if (component != null)
			{
				component.center = new Vector3(15f, -15f, 0f);
				component.size = new Vector3(36f, 36f, 1f);
			}
			this.SewingThingItemImage[i].CtrlDragDrop = gameObject.GetComponent<CustomDragDropItem>();
			if (this.SewingThingItemImage[i].CtrlDragDrop == null)
			{
				this.SewingThingItemImage[i].CtrlDragDrop = gameObject.AddComponent<CustomDragDropItem>();
			}
			// cloneOnDrag is set on every slot, so dragging a slot drags a copy and the slot
			// object stays in place.
			this.SewingThingItemImage[i].CtrlDragDrop.cloneOnDrag = true;
			this.SewingThingItemImage[i].CtrlDragDrop.SetItemInfo(i, this.SewingThingItemImage[i], E_FormType.SewingKit);
			// Binds each slot image to its CThing; SetSewingKitItem and ClearSewingItem then fill
			// and reset that CThing.
			this.SewingThingItemImage[i].SetReferenceThing(this.SewingThing[i]);
		}
	}
	/// <summary>
	/// Looks up each child under Go_SetActive by name. A missing child leaves its field null, and
	/// the label code checks for that.
	/// </summary>
	private void LinkAllObjs()
	{
        if (FShowObj == null)
        {
            return;
        }
		Transform transform = this.FShowObj.transform.Find("Go_SetActive");
		if (transform != null)
		{
			this.Go_Active = transform.gameObject;
			transform = this.Go_Active.transform.Find("Btn_Close");
			if (transform != null)
			{
				this.Btn_XClose = transform.GetComponent<UIButton>();
				if (this.Btn_XClose != null)
				{
					this.Btn_XClose.onClick.Add(new EventDelegate(this, "Disappear"));
				}
			}
			transform = this.Go_Active.transform.Find("Label_ModelingItem");
			if (transform != null)
			{
				this.Lab_ModelingItem = transform.GetComponent<UILabel>();
			}
			transform = this.Go_Active.transform.Find("Label_NumericalItem");
			if (transform != null)
			{
				this.Lab_NumericalItem = transform.GetComponent<UILabel>();
			}
			transform = this.Go_Active.transform.Find("Btn_Confirm");
			if (transform != null)
			{
				this.Btn_Confirm = transform.GetComponent<UIButton>();
				if (this.Btn_Confirm != null)
				{
					this.Btn_Confirm.onClick.Add(new EventDelegate(this, "OnConfirmDo"));
				}
			}
			transform = this.Go_Active.transform.Find("ItemSample");
			if (transform != null)
			{
				this.Go_ItemSample = transform.gameObject;
			}
		}
	}
	/// <summary>
	/// A drop into slot 1 goes through the confirmation dialog, because the modeling item is
	/// consumed. Any other slot number is applied directly, and SetSewingKitItem only accepts slot
	/// 2.
	/// </summary>
	public void DropToSewingKitForm(int ItemIdx, int SewingIdx)
	{
		if (this.m_bIsSend)
		{
			return;
		}
		if (SewingIdx == 1)
		{
			this.SetSewingKitItem(ItemIdx, SewingIdx, true);
		}
		else
		{
			this.SetSewingKitItem(ItemIdx, SewingIdx, false);
		}
	}
	/// <summary>
	/// Applies an inventory item to slot 1 or 2 after a series of checks; each rejection shows a
	/// short message or returns silently. Passing bAskSetOrNot defers the copy until the player
	/// confirms, and DoSettingSewingAsk then calls back in with it set to false.
	/// </summary>
	private void SetSewingKitItem(int iItemIdx, int iSewingSetIdx, bool bAskSetOrNot = false)
	{
		if (this.m_bIsSend)
		{
			return;
		}
		COneItemData oneItem = DataMgrs.ItemData.GetOneItem((int)this.Player.Thing[iItemIdx].ID);
		int itemEX_NumValue = 0;
		string empty = string.Empty;
		if (iSewingSetIdx <= 0 || iSewingSetIdx > 2)
		{
			return;
		}
		if (iItemIdx <= 0 || iItemIdx > 50)
		{
			return;
		}
		// The target slot is cleared before any item checks, so a rejected item leaves that slot
		// empty rather than holding its old content.
		this.ClearSewingItem(iSewingSetIdx);
		if ((int)this.Player.Thing[iItemIdx].ID == 0)
		{
			return;
		}
		// Hussif mode accepts only FitType 1, 2, 4 or 5, and rejects items flagged by IsMarryThing
		// or IsEquipBag. Most rejection messages end with the kit item's name.
		if (this.UseMode == E_SewingKitFormType.Hussif)
		{
			itemEX_NumValue = 34167;
			empty = string.Format("{0}{1}", "此物品無法使用", DataMgrs.ItemData.GetName(itemEX_NumValue));
			if (oneItem.FitType != 1 && oneItem.FitType != 2 && oneItem.FitType != 4 && oneItem.FitType != 5)
			{
				UIHandle.AC_shortMsgForm.showMsg(empty, 3f);
				return;
			}
			if (DataMgrs.ItemData.IsMarryThing(oneItem.ID))
			{
				UIHandle.AC_shortMsgForm.showMsg("此物品無法使用", 3f);
				return;
			}
			if (DataMgrs.ItemData.IsEquipBag(oneItem.ID))
			{
				UIHandle.AC_shortMsgForm.showMsg(empty, 3f);
				return;
			}
		}
		else if (this.UseMode == E_SewingKitFormType.Weapon)
		{
			// Weapon mode requires FitType 3 and any Kind other than 11. Item ID 18071 may only go
			// in slot 1.
			itemEX_NumValue = 34170;
			empty = string.Format("{0}{1}", "此物品無法使用", DataMgrs.ItemData.GetName(itemEX_NumValue));
			if (oneItem.FitType != 3)
			{
				UIHandle.AC_shortMsgForm.showMsg(empty, 3f);
				return;
			}
			if (oneItem.Kind == 11)
			{
				UIHandle.AC_shortMsgForm.showMsg(empty, 3f);
				return;
			}
			if (iSewingSetIdx == 2 && oneItem.ID == 18071)
			{
				empty = string.Format("{0}{1}", oneItem.Name.ToString(), "不可放入數值欄位!");
				UIHandle.AC_shortMsgForm.showMsg(empty, 3f);
				return;
			}
			// Kinds must match across the two slots, except when slot 1 holds item ID 18071: that
			// item pairs with any Kind except 4 and 11. For example, with 18071 in slot 1, a Kind
			// 4 numerical item is rejected and a Kind 7 one passes.
			if (this.m_iModelingItemIdx != 0)
			{
				if ((int)this.Player.Thing[this.m_iModelingItemIdx].ID == 18071)
				{
					if (oneItem.Kind == 4 || oneItem.Kind == 11)
					{
						UIHandle.AC_shortMsgForm.showMsg("非同類型物品,無法搭配", 3f);
						return;
					}
				}
				else
				{
					COneItemData oneItem2 = DataMgrs.ItemData.GetOneItem((int)this.Player.Thing[this.m_iModelingItemIdx].ID);
					if (oneItem.Kind != oneItem2.Kind)
					{
						UIHandle.AC_shortMsgForm.showMsg("非同類型物品,無法搭配", 3f);
						return;
					}
				}
			}
			// Applies the same pairing rule in the other direction: dropping 18071 into slot 1 is
			// checked against the Kind of the item already in slot 2.
			if (this.m_iNumericalItemIdx != 0)
			{
				COneItemData oneItem3 = DataMgrs.ItemData.GetOneItem((int)this.Player.Thing[this.m_iNumericalItemIdx].ID);
				if (oneItem.ID == 18071)
				{
					if (oneItem3.Kind == 4 || oneItem3.Kind == 11)
					{
						UIHandle.AC_shortMsgForm.showMsg("非同類型物品,無法搭配", 3f);
						return;
					}
				}
				else if (oneItem.Kind != oneItem3.Kind)
				{
					UIHandle.AC_shortMsgForm.showMsg("非同類型物品,無法搭配", 3f);
					return;
				}
			}
			if (DataMgrs.ItemData.IsMarryThing(oneItem.ID))
			{
				UIHandle.AC_shortMsgForm.showMsg("此物品無法使用", 3f);
				return;
			}
			if (DataMgrs.ItemData.IsEquipBag((int)this.Player.Thing[this.m_iModelingItemIdx].ID) || DataMgrs.ItemData.IsEquipBag((int)this.Player.Thing[this.m_iNumericalItemIdx].ID))
			{
				UIHandle.AC_shortMsgForm.showMsg("此物品無法使用", 3f);
				return;
			}
		}
		else
		{
			// With no mode set, nothing can be placed.
			return;
		}
		// Gender codes 0, 3 and 8 to 13 fit any player. Code 1 needs Sex 1 or 3, code 2 needs Sex
		// 2 or 4, and codes 4 to 7 each need exactly Sex 1 to 4. Any other code rejects the item
		// without a message.
		switch (oneItem.Gender)
		{
		case 0:
		case 3:
		case 8:
		case 9:
		case 10:
		case 11:
		case 12:
		case 13:
			break;
		case 1:
			if (this.Player.Sex != 1 && this.Player.Sex != 3)
			{
				UIHandle.AC_shortMsgForm.showMsg("非玩家適用裝備,無法使用", 3f);
				return;
			}
			break;
		case 2:
			if (this.Player.Sex != 2 && this.Player.Sex != 4)
			{
				UIHandle.AC_shortMsgForm.showMsg("非玩家適用裝備,無法使用", 3f);
				return;
			}
			break;
		case 4:
			if (this.Player.Sex != 1)
			{
				UIHandle.AC_shortMsgForm.showMsg("非玩家適用裝備,無法使用", 3f);
				return;
			}
			break;
		case 5:
			if (this.Player.Sex != 2)
			{
				UIHandle.AC_shortMsgForm.showMsg("非玩家適用裝備,無法使用", 3f);
				return;
			}
			break;
		case 6:
			if (this.Player.Sex != 3)
			{
				UIHandle.AC_shortMsgForm.showMsg("非玩家適用裝備,無法使用", 3f);
				return;
			}
			break;
		case 7:
			if (this.Player.Sex != 4)
			{
				UIHandle.AC_shortMsgForm.showMsg("非玩家適用裝備,無法使用", 3f);
				return;
			}
			break;
		default:
			return;
		}
		empty = string.Format("{0}{1}", "此物品無法使用", DataMgrs.ItemData.GetName(itemEX_NumValue));
		// Items of Level 0 or 1, or with a nonzero AssignId, are rejected in both modes.
		if (oneItem.Level == 0 || oneItem.Level == 1)
		{
			UIHandle.AC_shortMsgForm.showMsg(empty, 3f);
			return;
		}
		if (oneItem.AssignId != 0)
		{
			UIHandle.AC_shortMsgForm.showMsg(empty, 3f);
			return;
		}
		// In both modes the dropped item's FitType must equal that of whatever item sits in the
		// other slot.
		if (this.m_iModelingItemIdx != 0 && oneItem.FitType != DataMgrs.ItemData.GetFitType((int)this.Player.Thing[this.m_iModelingItemIdx].ID))
		{
			UIHandle.AC_shortMsgForm.showMsg("非同類型物品,無法搭配", 3f);
			return;
		}
		if (this.m_iNumericalItemIdx != 0 && oneItem.FitType != DataMgrs.ItemData.GetFitType((int)this.Player.Thing[this.m_iNumericalItemIdx].ID))
		{
			UIHandle.AC_shortMsgForm.showMsg("非同類型物品,無法搭配", 3f);
			return;
		}
		// The client lock check is skipped for an item already placed in one of the slots. A
		// nonzero result aborts with no message from this form.
		if (iItemIdx != this.m_iNumericalItemIdx && iItemIdx != this.m_iModelingItemIdx && WL.GameManager.ThingManage.IsClientLockCheck(iItemIdx, true, 0) != 0)
		{
			return;
		}
		if (!WL.GameManager.ThingManage.ThingIsIdle(iItemIdx))
		{
			UIHandle.AC_shortMsgForm.showMsg("物品鎖定中,無法執行操作", 3f);
			return;
		}
		// One inventory item cannot fill both slots: placing it in one slot clears the other if it
		// already held the same item.
		switch (iSewingSetIdx)
		{
		case 1:
			this.m_iModelingItemIdx = iItemIdx;
			if (iItemIdx == this.m_iNumericalItemIdx)
			{
				this.ClearSewingItem(2);
			}
			break;
		case 2:
			this.m_iNumericalItemIdx = iItemIdx;
			if (iItemIdx == this.m_iModelingItemIdx)
			{
				this.ClearSewingItem(1);
			}
			break;
		default:
			return;
		}
		// The slot index has already been recorded at this point. Yes runs the whole check
		// sequence again without asking, and No clears slot 1.
		if (bAskSetOrNot)
		{
			this.m_iaTempIdx = iItemIdx;
			string msg = string.Format("{0}{1}", "[FFFF00FF]作為造型的裝備,及鍛造值與附加物,將在#R使用後消失/#R", "確定嗎?");
			Action yesDelg = delegate
			{
				this.DoSettingSewingAsk();
			};
			Action noDelg = delegate
			{
				this.DoCancleSettingSewing();
			};
			UIHandle.WarningMsgForm.showMsg(yesDelg, noDelg, msg);
			return;
		}
		// Copies the item's data from the inventory image into the slot's CThing. The inventory
		// cell is marked Repair to show it is committed.
		this.SewingThing[iSewingSetIdx].ID = (ushort)UIHandle.UI_ItemForm.ItemImage[iItemIdx].ID;
		this.SewingThing[iSewingSetIdx].Quant = (byte)UIHandle.UI_ItemForm.ItemImage[iItemIdx].number;
		this.SewingThing[iSewingSetIdx].Damage = UIHandle.UI_ItemForm.ItemImage[iItemIdx].Damage;
		this.SewingThing[iSewingSetIdx].Element = UIHandle.UI_ItemForm.ItemImage[iItemIdx].Element;
		this.SewingThing[iSewingSetIdx].ElementValue = UIHandle.UI_ItemForm.ItemImage[iItemIdx].ElementValue;
		this.SewingThing[iSewingSetIdx].MagicSparId = UIHandle.UI_ItemForm.ItemImage[iItemIdx].MagicSparId;
		this.SewingThing[iSewingSetIdx].AvailTime = UIHandle.UI_ItemForm.ItemImage[iItemIdx].AvailTime;
		this.SewingThing[iSewingSetIdx].BeatLv = UIHandle.UI_ItemForm.ItemImage[iItemIdx].BeatLv;
		this.SewingThing[iSewingSetIdx].Differ = UIHandle.UI_ItemForm.ItemImage[iItemIdx].Differ;
		this.SewingThing[iSewingSetIdx].Modeling = UIHandle.UI_ItemForm.ItemImage[iItemIdx].Modeling;
		UIHandle.UI_ItemForm.ItemImage[iItemIdx].SelectedKind = E_CloneImageKind.Repair;
		WL.PlaySEB("wav0154");
		// Builds the preview: the numerical item's stats, with Modeling taken from the modeling
		// item's Modeling, or from its ID when that is 0. For example, a modeling item with ID 500
		// and Modeling 0, combined with a numerical item with ID 600, gives preview ID 600 and
		// Modeling 500.
		if (this.m_iModelingItemIdx != 0 && this.m_iNumericalItemIdx != 0)
		{
			this.SewingThing[3].ID = (ushort)UIHandle.UI_ItemForm.ItemImage[this.m_iNumericalItemIdx].ID;
			this.SewingThing[3].Quant = (byte)UIHandle.UI_ItemForm.ItemImage[this.m_iNumericalItemIdx].number;
			this.SewingThing[3].Damage = UIHandle.UI_ItemForm.ItemImage[this.m_iNumericalItemIdx].Damage;
			this.SewingThing[3].Element = UIHandle.UI_ItemForm.ItemImage[this.m_iNumericalItemIdx].Element;
			this.SewingThing[3].ElementValue = UIHandle.UI_ItemForm.ItemImage[this.m_iNumericalItemIdx].ElementValue;
			this.SewingThing[3].MagicSparId = UIHandle.UI_ItemForm.ItemImage[this.m_iNumericalItemIdx].MagicSparId;
			this.SewingThing[3].AvailTime = UIHandle.UI_ItemForm.ItemImage[this.m_iNumericalItemIdx].AvailTime;
			this.SewingThing[3].BeatLv = UIHandle.UI_ItemForm.ItemImage[this.m_iNumericalItemIdx].BeatLv;
			this.SewingThing[3].Differ = UIHandle.UI_ItemForm.ItemImage[this.m_iNumericalItemIdx].Differ;
			if (UIHandle.UI_ItemForm.ItemImage[this.m_iModelingItemIdx].Modeling == 0)
			{
				this.SewingThing[3].Modeling = (ushort)UIHandle.UI_ItemForm.ItemImage[this.m_iModelingItemIdx].ID;
			}
			else
			{
				this.SewingThing[3].Modeling = UIHandle.UI_ItemForm.ItemImage[this.m_iModelingItemIdx].Modeling;
			}
		}
		this.UpdateSewingSprites();
	}
	/// <summary>
	/// Each of slots 1 to 3 shows its item's Modeling picture when set, otherwise its ID's picture.
	/// An empty slot asks for model 0.
	/// </summary>
	private void UpdateSewingSprites()
	{
		for (int i = 1; i <= 3; i++)
		{
			if (this.ItemSprs[i] != null)
			{
				ushort spriteName = 0;
				int model = 0;
				if (this.SewingThing[i] != null)
				{
					if (this.SewingThing[i].Modeling > 0)
					{
						model = (int)this.SewingThing[i].Modeling;
					}
					else
					{
						model = (int)this.SewingThing[i].ID;
					}
				}
				spriteName = DataMgrs.ItemData.GetItemSmallPic(model);
				this.ItemSprs[i].atlas = WL.GameManager.AtlasManager.GetAtlas_Item(this.ItemSprs[i], spriteName, null);
				this.ItemSprs[i].spriteName = spriteName.ToString();
				this.ItemSprs[i].MakePixelPerfect();
				// The scale and the same slot position are applied again after MakePixelPerfect.
				this.ItemSprs[i].transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
				this.ItemSprs[i].transform.localPosition = new Vector3(207.5f, 101f - 77.5f * (float)(i - 1), 0f);
			}
		}
	}
	private void DoSettingSewingAsk()
	{
		this.SetSewingKitItem(this.m_iaTempIdx, 1, false);
	}
	private void DoCancleSettingSewing()
	{
		this.ClearSewingItem(1);
	}
	/// <summary>
	/// NGUI EventDelegate binds handlers by method name string, so renaming ShowSewingItemInfo or
	/// DragOut_CancleSewingSet breaks these hooks without a compile error.
	/// </summary>
	private void FirstSewingGridInitDelg()
	{
		UIEventTrigger component = this.Go_ItemSample.GetComponent<UIEventTrigger>();
		if (component != null)
		{
			EventDelegate eventDelegate = new EventDelegate(this, "ShowSewingItemInfo");
			eventDelegate.parameters[0] = new EventDelegate.Parameter(this.Go_ItemSample, "gameObject");
			component.onClick.Add(eventDelegate);
			eventDelegate = new EventDelegate(this, "DragOut_CancleSewingSet");
			eventDelegate.parameters[0] = new EventDelegate.Parameter(this.Go_ItemSample, "gameObject");
			component.onDragEnd.Add(eventDelegate);
		}
	}
	/// <summary>
	/// Hooks the inventory grid sample cell in the same way, by method name, for click, drag start
	/// and drag end. It also puts image 1's toggle into group 101.
	/// </summary>
	private void FirstItemGridInitDelg()
	{
		UIEventTrigger component = this.go_ItemGrid.GetComponent<UIEventTrigger>();
		if (component != null)
		{
			EventDelegate eventDelegate = new EventDelegate(this, "ShowItemFormItemInfo");
			eventDelegate.parameters[0] = new EventDelegate.Parameter(this.go_ItemGrid, "gameObject");
			component.onClick.Add(eventDelegate);
			eventDelegate = new EventDelegate(this, "onDragEnd");
			eventDelegate.parameters[0] = new EventDelegate.Parameter(this.go_ItemGrid, "gameObject");
			component.onDragEnd.Add(eventDelegate);
			eventDelegate = new EventDelegate(this, "onDragStart");
			eventDelegate.parameters[0] = new EventDelegate.Parameter(this.go_ItemGrid, "gameObject");
			component.onDragStart.Add(eventDelegate);
		}
		this.ItemImage[1].GroupedToggle.group = 101;
	}
	/// <summary>
	/// Clearing slot 1 or 2 also empties the preview slot. The kit item's cell returns from Repair
	/// to Selected, then the mode and send flag are reset.
	/// </summary>
	private void Init()
	{
		for (int i = 1; i <= 2; i++)
		{
			this.ClearSewingItem(i);
		}
		if (this.m_iUseIdx != 0 && UIHandle.UI_ItemForm.ItemImage[this.m_iUseIdx].SelectedKind == E_CloneImageKind.Repair)
		{
			UIHandle.UI_ItemForm.ItemImage[this.m_iUseIdx].SelectedKind = E_CloneImageKind.Selected;
		}
		this.m_iUseIdx = 0;
		this.UseMode = E_SewingKitFormType.None;
		this.m_bIsSend = false;
	}
	/// <summary>
	/// Does nothing without a shown object or while a request is pending. Clearing slot 1 or 2 also
	/// resets the inventory cell's Repair mark and the recorded index. Any clear empties preview
	/// slot 3, because the preview depends on both slots.
	/// </summary>
	private void ClearSewingItem(int no)
	{
        if (FShowObj == null)
        {
            return;
        }
		if (this.m_bIsSend)
		{
			return;
		}
		this.SewingThing[no].ID = 0;
		this.SewingThing[no].Quant = 0;
		this.SewingThing[no].Damage = 0;
		this.SewingThing[no].Element = 0;
		this.SewingThing[no].ElementValue = 0;
		this.SewingThing[no].MagicSparId = 0;
		this.SewingThing[no].AvailTime = 0.0;
		this.SewingThing[no].BeatLv = 0;
		this.SewingThing[no].Differ = 0;
		this.SewingThing[no].Modeling = 0;
		switch (no)
		{
		case 1:
			if (this.m_iModelingItemIdx != 0 && UIHandle.UI_ItemForm.ItemImage[this.m_iModelingItemIdx].SelectedKind == E_CloneImageKind.Repair)
			{
				UIHandle.UI_ItemForm.ItemImage[this.m_iModelingItemIdx].SelectedKind = E_CloneImageKind.Selected;
			}
			this.m_iModelingItemIdx = 0;
			break;
		case 2:
			if (this.m_iNumericalItemIdx != 0 && UIHandle.UI_ItemForm.ItemImage[this.m_iNumericalItemIdx].SelectedKind == E_CloneImageKind.Repair)
			{
				UIHandle.UI_ItemForm.ItemImage[this.m_iNumericalItemIdx].SelectedKind = E_CloneImageKind.Selected;
			}
			this.m_iNumericalItemIdx = 0;
			break;
		}
		if (this.SewingThing[3].ID != 0)
		{
			this.SewingThing[3].ID = 0;
			this.SewingThing[3].Quant = 0;
			this.SewingThing[3].Damage = 0;
			this.SewingThing[3].Element = 0;
			this.SewingThing[3].ElementValue = 0;
			this.SewingThing[3].MagicSparId = 0;
			this.SewingThing[3].AvailTime = 0.0;
			this.SewingThing[3].BeatLv = 0;
			this.SewingThing[3].Differ = 0;
			this.SewingThing[3].Modeling = 0;
		}
		this.UpdateSewingSprites();
	}
	/// <summary>
	/// byIdx is the kit item's inventory slot, 1 to 50. Its ID picks the mode, and any other ID
	/// closes the form. Init runs before the mode is set, because Init resets the mode to None.
	/// </summary>
	public void SetFormTypeThenOpen(byte byIdx)
	{
		if (this.m_bIsSend)
		{
			return;
		}
		if (byIdx < 1 || byIdx > 50)
		{
			return;
		}
		if ((int)this.Player.Thing[(int)byIdx].ID == 34167)
		{
			this.Init();
			this.UseMode = E_SewingKitFormType.Hussif;
			if (this.Lab_ModelingItem != null)
			{
				this.Lab_ModelingItem.text = "造型裝備";
			}
			if (this.Lab_NumericalItem != null)
			{
				this.Lab_NumericalItem.text = "數值裝備";
			}
		}
		else
		{
			if ((int)this.Player.Thing[(int)byIdx].ID != 34170)
			{
				this.Disappear();
				return;
			}
			this.Init();
			this.UseMode = E_SewingKitFormType.Weapon;
			if (this.Lab_ModelingItem != null)
			{
				this.Lab_ModelingItem.text = "造型武器";
			}
			if (this.Lab_NumericalItem != null)
			{
				this.Lab_NumericalItem.text = "數值武器";
			}
		}
		// Moves the Repair mark from the previous kit cell to the new one before showing the form.
		if (this.m_iUseIdx >= 1 && this.m_iUseIdx <= 50 && UIHandle.UI_ItemForm.ItemImage[this.m_iUseIdx].SelectedKind == E_CloneImageKind.Repair)
		{
			UIHandle.UI_ItemForm.ItemImage[this.m_iUseIdx].SelectedKind = E_CloneImageKind.Selected;
		}
		this.m_iUseIdx = (int)byIdx;
		UIHandle.UI_ItemForm.ItemImage[this.m_iUseIdx].SelectedKind = E_CloneImageKind.Repair;
		this.Appear();
	}
	/// <summary>
	/// Shows a confirmation naming the current kit item; Yes calls DoSewing. With no mode set, it
	/// returns without asking.
	/// </summary>
	private void OnConfirmDo()
	{
		COneItemData oneItem;
		string msg = string.Empty;
		switch (this.UseMode)
		{
		case E_SewingKitFormType.Hussif:
			oneItem = DataMgrs.ItemData.GetOneItem(34167);
			break;
		case E_SewingKitFormType.Weapon:
			oneItem = DataMgrs.ItemData.GetOneItem(34170);
			break;
		default:
			return;
		}
		msg = "[FFFF00FF]付予造型後\n將不能進行任何形式的移轉" + '\n' + "[FFFF00FF]確定使用" + oneItem.Name.ToString() + "?";
		Action yesDelg = delegate
		{
			this.DoSewing();
		};
		Action noDelg = delegate
		{
			this.CancleSewing();
		};
		UIHandle.WarningMsgForm.showMsg(yesDelg, noDelg, msg);
		if (UIHandle.MainForm != null)
		{
			UIHandle.MainForm.ShowPopItemInfo(false, null, E_PopInfoShowkind.None, true);
		}
	}
	/// <summary>
	/// The packet is four bytes: 1, the kit slot, the numerical slot and the modeling slot. It is
	/// sent with codes 23 and 105. The flag is set first, so the following Disappear keeps the
	/// selection until the reply.
	/// </summary>
	private void DoSewing()
	{
		if (this.m_bIsSend)
		{
			return;
		}
		string strPacket = CBaseConnect.ByteToChar(1) + CBaseConnect.ByteToChar((byte)this.m_iUseIdx) + CBaseConnect.ByteToChar((byte)this.m_iNumericalItemIdx) + CBaseConnect.ByteToChar((byte)this.m_iModelingItemIdx);
		this.m_bIsSend = true;
		WL.GameManager.FConnect.SedMessage(23, 105, strPacket);
		this.Disappear();
	}
	private void CancleSewing()
	{
	}
	/// <summary>
	/// Reads the slot number from the dragged object's name, after CutStrAfterKey and trimming. The
	/// slot is cleared unless the drag ends over a CustomDragDropItem belonging to this form.
	/// Dropping on empty space or on another form removes the item.
	/// </summary>
	private void DragOut_CancleSewingSet(GameObject go_itemGridIdx)
	{
		GameObject hoveredObject = UICamera.hoveredObject;
		CustomDragDropItem customDragDropItem = null;
		string text = go_itemGridIdx.name;
		g_Func.CutStrAfterKey(ref text, "(");
		text = text.Trim();
		if (string.IsNullOrEmpty(text))
		{
			return;
		}
		int sewingSlot;
		bool flag = int.TryParse(text, out sewingSlot);
		if (!flag)
		{
			if (WL.IsDebug)
			{
				WL.DebugLog.AddLog("無效索引值");
			}
			return;
		}
		if (customDragDropItem == null)
		{
			customDragDropItem = (hoveredObject != null) ? hoveredObject.GetComponent<CustomDragDropItem>() : null;
			if (customDragDropItem != null)
			{
				if (customDragDropItem.WhichForm != E_FormType.SewingKit)
				{
					this.ClearSewingItem(sewingSlot);
				}
			}
			else
			{
				this.ClearSewingItem(sewingSlot);
			}
		}
	}
	/// <summary>
	/// The cell number comes from the object name. Cells 1 to 25 pass true as the popup's last
	/// argument, and cells 26 and above pass false.
	/// </summary>
	private void ShowItemFormItemInfo(GameObject go_itemGridIdx)
	{
        if (FShowObj == null)
		{
			return;
		}
		string text = go_itemGridIdx.name;
		int num;
		bool flag = int.TryParse(text, out num);
		if (!flag)
		{
			WL.DebugLog.AddLog("無效索引值");
			return;
		}
		if (UIHandle.UI_ItemForm.ItemImage[num].ID == 0)
		{
			return;
		}
		if (num <= 25)
		{
			CMainForm.Instance.ShowPopItemInfo(true, this.ItemImage[num], E_PopInfoShowkind.SewingItem, true);
		}
		else
		{
			CMainForm.Instance.ShowPopItemInfo(true, this.ItemImage[num], E_PopInfoShowkind.SewingItem, false);
		}
	}
	/// <summary>
	/// Shows the popup only for a filled slot; the index comes from the name set in
	/// ModelingItems_CreateDo.
	/// </summary>
	private void ShowSewingItemInfo(GameObject go_itemGridIdx)
	{
        if (FShowObj == null)
		{
			return;
		}
		string text = go_itemGridIdx.name;
		int num;
		bool flag = int.TryParse(text, out num);
		if (!flag)
		{
			if (WL.IsDebug)
			{
				WL.DebugLog.AddLog("無效索引值");
			}
			return;
		}
		if (this.SewingThingItemImage[num].ID > 0)
		{
			CMainForm.Instance.ShowPopItemInfo(true, this.SewingThingItemImage[num], E_PopInfoShowkind.SewingItem, true);
		}
	}
	/// <summary>
	/// The first byte is a result code. Code 1 is followed by an inventory slot byte and a ushort
	/// modeling value, which is written to that inventory thing; the flag is then cleared and the
	/// form closes, which now runs Init. Code 2 clears the flag and closes with a failure message.
	/// Any other code reads nothing more and leaves the flag as it is.
	/// </summary>
	public void RevResult(string strPacket, ref int iPos)
	{
		byte idx = 0;
		ushort modeling = 0;
		byte b = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos, 0);
		switch (b)
		{
		case 1:
			idx = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos, 0);
			modeling = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos, 0);
			this.Player.Thing[(int)idx].Modeling = modeling;
			this.m_bIsSend = false;
			this.Disappear();
			WL.PlaySEB("wav0152");
			UIHandle.AC_shortMsgForm.showMsg("設定造型成功", 2f);
			return;
		case 2:
			this.m_bIsSend = false;
			this.Disappear();
			UIHandle.AC_shortMsgForm.showMsg("設定造型失敗", 2f);
			return;
		case 3:
		case 4:
			return;
		default:
			return;
		}
	}
}
