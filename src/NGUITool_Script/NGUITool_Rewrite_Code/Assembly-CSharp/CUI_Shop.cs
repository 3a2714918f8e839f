/*
 * Runs the shop window. It builds rows of purchasable items from the ShoppingManager menus and
 * hosts a try-on preview character, buy confirmation dialogs, lucky-bag and cart panels, and a
 * smithing tab that reuses the inherited item grid. OnCreateDo finds child widgets by name once,
 * wires callbacks and calls SyncData, which clears rows, starts the staged CreateShop1–CreateShop5
 * build and selects a starting tab. Tab toggles lead to SetShowMenu, which uses m_iCurrentShopType
 * (1–5 are shop tabs, 6 is smithing) to show the matching rows or the smithing panel. Smithing
 * state sits in m_iUseNo and m_SmithItem, and CancelSmithSlot empties it, including on Disappear.
 */
using Game;
using Game.Data;
using Game.Download;
using Game.Logic;
using Game.Type;
using Game.Type.Role;
using Game.Utility;
using Game.Show.UI;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Extends CUI_ItemGridForm; m_oShow, ItemImage, ItemGrid, go_ItemGrid, Visible and DoCreateGrids
/// come from that base and serve the smithing tab's item grid.
/// </summary>
public class CUI_Shop : CUI_ItemGridForm
{
	private const int C_ItemPerLine = 7;

	private const int C_CloseBagKind = 5;

	/// <summary>
	/// Tab requested before the form syncs. SyncData reads it once (0 gives the default tab 1, 1–6
	/// select that tab) and then resets it to 0, so a request applies only to the next sync.
	/// </summary>
	public int ExchangeToShop;

	/// <summary>
	/// Cart row objects CarItem1–CarItem5 are found in OnCreateDo. Indexes 1–5 are used and index 0
	/// is never filled, matching the 1–5 indexing of ShoppingManager.CarList in SyncCarList.
	/// </summary>
	private GameObject[] m_CarItemList = new GameObject[6];

	/// <summary>
	/// Cloned rows of the normal shop list, one list per tab 1–5 (SetOneShopInfo types 1–5).
	/// SetShowMenu and CreateShop5 activate only the list whose number equals m_iCurrentShopType.
	/// </summary>
	private List<GameObject> m_ShopMenu1 = new List<GameObject>();

	private List<GameObject> m_ShopMenu2 = new List<GameObject>();

	private List<GameObject> m_ShopMenu3 = new List<GameObject>();

	private List<GameObject> m_ShopMenu4 = new List<GameObject>();

	private List<GameObject> m_ShopMenu5 = new List<GameObject>();

	/// <summary>
	/// Rows of tabs 2–5 keyed by shop SIdx, so CheckFloatItem can find the row whose price a float
	/// entry replaces; the first row registered for an SIdx wins.
	/// </summary>
	private Dictionary<ushort, GameObject> m_SidxToGameObject = new Dictionary<ushort, GameObject>();

	/// <summary>
	/// Same SIdx lookup as m_SidxToGameObject, but for tab 1 rows only.
	/// </summary>
	private Dictionary<ushort, GameObject> m_HotSidxToGameObject = new Dictionary<ushort, GameObject>();

	/// <summary>
	/// Tab 1 rows keyed by item ID, filled only for entries whose Item_Kind is not 4 and whose SIdx
	/// has no float entry; the first row per ID wins.
	/// </summary>
	private Dictionary<ushort, GameObject> m_IDToHotItem = new Dictionary<ushort, GameObject>();

	/// <summary>
	/// Rows of every type above 1 keyed by item ID under the same filter as m_IDToHotItem; this
	/// covers normal tabs 2–5 and bonus types 6–10 alike.
	/// </summary>
	private Dictionary<ushort, GameObject> m_IDToNormalItem = new Dictionary<ushort, GameObject>();

	/// <summary>
	/// Bonus shop rows. SetOneShopInfo types 6–10 land in B1–B5, and bonus list k is shown together
	/// with normal tab k.
	/// </summary>
	private List<GameObject> m_ShopMenuB1 = new List<GameObject>();

	private List<GameObject> m_ShopMenuB2 = new List<GameObject>();

	private List<GameObject> m_ShopMenuB3 = new List<GameObject>();

	private List<GameObject> m_ShopMenuB4 = new List<GameObject>();

	private List<GameObject> m_ShopMenuB5 = new List<GameObject>();

	/// <summary>
	/// Atlas names ('Atlas_Item_' plus the item's sprite ID) loaded for shop row icons, kept
	/// without duplicates. ClearAllShopInfo empties it and IsInShopAtlas queries it.
	/// </summary>
	private List<string> m_ShopAtlasList = new List<string>();

	/// <summary>
	/// Cloned entries of the lucky-bag content panel; CloseBag destroys them as a group.
	/// </summary>
	private List<GameObject> m_BagList = new List<GameObject>();

	/// <summary>
	/// Per-attribute stat bonus from tried-on equipment, keyed by attribute code. Start registers
	/// the seven codes RefreshAddPoint can display, and ResetEquipValue zeroes them before each
	/// recount.
	/// </summary>
	private Dictionary<int, int> m_EquipValue = new Dictionary<int, int>();

	/// <summary>
	/// Shop entry currently held by the buy confirmation dialogs. Id 0, the default, makes
	/// DecBuyNum and AddBuyNum do nothing.
	/// </summary>
	private THL_rdImgShopItemInfo m_CurrentBuyInfo = default(THL_rdImgShopItemInfo);

	/// <summary>
	/// Selected tab: 1–5 are shop tabs and 6 is smithing. TriggerAppear sets it to 0 whenever the
	/// window opens.
	/// </summary>
	private int m_iCurrentShopType = 1;

	/// <summary>
	/// While true, OnClickBeat asks for confirmation before smithing a non-shop-weapon item. The
	/// first such prompt clears it and TriggerAppear re-arms it, so the prompt appears once per
	/// opening.
	/// </summary>
	private bool m_bNeedOpenBeatCheck = true;

	private GameObject m_Panel_smithing;

	private GameObject m_Panel_smithItems;

	/// <summary>
	/// Player Thing slot placed in the smithing slot; it indexes WL.InGamePlayer.Thing, this form's
	/// item images and the item form's images. 0 means the smithing slot is empty.
	/// </summary>
	private int m_iUseNo;

	/// <summary>
	/// Smithing cost shown in the cost label and the confirmation text. It is 3, or 1 (3 / 2 in
	/// byte arithmetic) while the player's IsBeatOnSale is set.
	/// </summary>
	private byte m_byBeatCost;

	/// <summary>
	/// Equipment image inside SmithSlot that shows the item chosen for smithing. When it was not
	/// created, SetUseItemInfo skips every smithing step.
	/// </summary>
	private CTCY_EquipImage m_SmithItem;

	private GameObject m_SmithSlot;

	/// <summary>
	/// Set when the chosen item is a shop weapon. It switches the labels and OnClickBeat to the
	/// ShopWeaponBeatLv/HasNextBeatLv path.
	/// </summary>
	private bool m_bIsShopWeapon;

	private UILabel m_Label_smithCost;

	private UILabel m_Label_smithLv;

	private UIButton m_Btn_smithing;

	private UILabel m_Label_Explain;

	private UIButton m_Btn_X;

	private UIButton m_Btn_ShoppingCar;

	private GameObject m_ChildUI;

	private GameObject m_Panel_ShoppingCar;

	private UIButton m_Btn_CloseCar_X;

	private UIButton m_Btn_PayOff;

	private UIButton m_Btn_BackShop;

	private UILabel m_Label_TotalPrice;

	private UIGrid m_Grid_CarItem;

	private GameObject m_Panel_BagInside;

	private UILabel m_Label_BagName;

	private UIGrid m_Grid_BagList;

	private GameObject m_OneBagItem;

	/// <summary>
	/// Close buttons Btn_close_s_1–5 of the bag panel, one per possible row count (index 0 unused).
	/// OpenBag shows only the one matching the number of rows.
	/// </summary>
	private UIButton[] m_Btn_CloseBag;

	/// <summary>
	/// Background sprites Article_1–Article_5, shown and hidden together with m_Btn_CloseBag at the
	/// same index.
	/// </summary>
	private UISprite[] m_BG_CloseBag;

	private GameObject m_Panel_CheckForm;

	private UIButton m_Btn_DecBuyNum;

	private UIButton m_Btn_AddBuyNum;

	private UIButton m_Btn_Dec10BuyNum;

	private UIButton m_Btn_Add10BuyNum;

	private UILabel m_Label_CheckTitle;

	private UIButton m_Btn_CofirmBuy;

	private UIButton m_Btn_CancelBuy;

	private UILabel m_Label_BuyNum;

	private UILabel m_Label_TotalBuyPoint;

	private UIButton m_Btn_CloseConfirm;

	private GameObject m_Panel_CheckForm_Single;

	private UILabel m_Label_CheckTitle_Single;

	private UIButton m_Btn_CofirmBuy_Single;

	private UIButton m_Btn_CancelBuy_Single;

	private UILabel m_Label_TotalBuyPoint_Single;

	private UIButton m_Btn_CloseConfirm_Single;

	private GameObject m_Panel_TryClothes;

	private GameObject m_Panel_PlayerInfo;

	private UILabel m_Label_Name;

	private UILabel m_Label_Lv;

	private UISprite m_Icon_Element;

	private GameObject m_Panel_AbilityLabels;

	private UILabel m_Label_Atk;

	private UILabel m_Label_Def;

	private UILabel m_Label_Mat;

	private UILabel m_Label_Mdf;

	private UILabel m_Label_Spd;

	private UILabel m_Label_Str;

	private UILabel m_Label_Con;

	private UILabel m_Label_Int;

	private UILabel m_Label_Wis;

	private UILabel m_Label_Agi;

	private GameObject m_Panel_ExpBar;

	private UISprite m_Bar_Exp;

	private UILabel m_Label_Exp;

	private GameObject m_Panel_SpBar;

	private UISprite m_Bar_Sp;

	private UILabel m_Label_Sp;

	private GameObject m_Panel_HpBar;

	private UISprite m_Bar_Hp;

	private UILabel m_Label_Hp;

	private UILabel m_Label_Gold;

	private UILabel m_Label_Point;

	private UILabel m_Label_ShopPoint;

	private UILabel m_Label_Bonus;

	private UIScrollView m_Panel_ShopList;

	private UIGrid m_Grid_ShopList;

	private GameObject m_OneShopInfo;

	private UIScrollView m_Panel_BonusShopList;

	private UIGrid m_Grid_BonusShopList;

	private GameObject m_OneBonusShopInfo;

	private UIToggle m_Toggle_Shop;

	private UIToggle m_Toggle_BonusShop;

	private UIToggle m_Toggle_ShopTab_1;

	private UIToggle m_Toggle_ShopTab_2;

	private UIToggle m_Toggle_ShopTab_3;

	private UIToggle m_Toggle_ShopTab_4;

	private UIToggle m_Toggle_ShopTab_5;

	private UIToggle m_Toggle_ShopTab_6;

	private GameObject m_ShowRole;

	private CRoleAction m_RoleAct;

	/// <summary>
	/// Equipment ID per slot 1–6 currently on the preview character, either the worn item or one
	/// being tried on. It is allocated with 7 entries so slot numbers can be used directly as
	/// indexes.
	/// </summary>
	private ushort[] m_ShopEquip;

	private UIButton m_Btn_OpenExchange;

	/// <summary>
	/// Quantity in the buy dialog. DecBuyNum and AddBuyNum keep it within 1–50, and
	/// RefreshConfirmTitle resets it to 1.
	/// </summary>
	private int m_iCurrentBuyCount;

	/// <summary>
	/// Total price computed by RefreshConfirmInfo; CofirmBuy compares it with the player's point or
	/// bonus balance.
	/// </summary>
	private int m_iTotalMoney;

	/// <summary>
	/// Set when rows change while the form is hidden or a price is replaced. Update runs ResetPos
	/// on the next visible frame and clears it.
	/// </summary>
	private bool m_bNeedReposition;

	/// <summary>
	/// True from CreateAllShopInfo until CreateShop5 finishes. While it is set, SetShowMenu leaves
	/// row visibility to CreateShop5.
	/// </summary>
	private bool m_bIsCreating;

	public override string MyObjName
	{
		get
		{
			return "Form_Shop";
		}
	}

	public int CurrentShopType
	{
		get
		{
			return this.m_iCurrentShopType;
		}
	}

	public int BeatIdx
	{
		get
		{
			return this.m_iUseNo;
		}
	}

	/// <summary>
	/// Item array the inherited grid reads from; null while no player is in game.
	/// </summary>
	protected override Game.Type.Thing.CBaseThing[] FRefThingAry
	{
		get
		{
			bool flag = WL.InGamePlayer != null;
			Game.Type.Thing.CBaseThing[] result;
			if (flag)
			{
				result = WL.InGamePlayer.Thing;
			}
			else
			{
				result = null;
			}
			return result;
		}
	}

	public override float C_GridStartX
	{
		get
		{
			return 116f;
		}
	}

	public override float C_GridStartY
	{
		get
		{
			return 119f;
		}
	}

	/// <summary>
	/// Unity Start sets the inherited m_bCloseDestroyed flag and seeds m_EquipValue with the seven
	/// attribute codes that RefreshAddPoint displays. RefreshAddPoint adds to existing keys, so
	/// these must be registered before it runs.
	/// </summary>
	private void Start()
	{
		this.m_bCloseDestroyed = true;
		this.m_EquipValue.Add(207, 0);
		this.m_EquipValue.Add(208, 0);
		this.m_EquipValue.Add(210, 0);
		this.m_EquipValue.Add(211, 0);
		this.m_EquipValue.Add(215, 0);
		this.m_EquipValue.Add(216, 0);
		this.m_EquipValue.Add(214, 0);
	}

	/// <summary>
	/// Deferred layout: rows created or repriced while hidden set m_bNeedReposition, and the grids
	/// are laid out on the first frame the form is visible.
	/// </summary>
	private void Update()
	{
		bool visible = this.Visible;
		if (visible)
		{
			bool bNeedReposition = this.m_bNeedReposition;
			if (bNeedReposition)
			{
				this.ResetPos();
				this.m_bNeedReposition = false;
			}
		}
	}

	/// <summary>
	/// Forwards to the base loader unchanged. Because it is declared without override, it hides
	/// rather than overrides the base member.
	/// </summary>
	public bool TryLoadShowObj(COneDownloadRec cDown)
	{
		return base.TryLoadShowObj(cDown);
	}

	/// <summary>
	/// Runs once after the prefab loads. It looks up each child by name, stores the widgets,
	/// attaches callbacks, hides child panels and row templates, fills the player info labels, lets
	/// SyncData build the lists and finally hides the window. A missing child is skipped silently,
	/// so later methods null-check the matching field.
	/// </summary>
	public override void OnCreateDo()
	{
		// Unity's bool conversion treats a null or destroyed m_oShow as false, so nothing is wired
		// without a loaded prefab.
		bool flag = !this.m_oShow;
		if (!flag)
		{
			Transform transform = this.m_oShow.transform.FindChild("Btn_close_s");
			bool flag2 = transform != null;
			if (flag2)
			{
				this.m_Btn_X = transform.gameObject.GetComponent<UIButton>();
				bool flag3 = this.m_Btn_X != null;
				if (flag3)
				{
					// EventDelegate binds by method name; the close button calls this form's
					// Disappear.
					this.m_Btn_X.onClick.Add(new EventDelegate(this, "Disappear"));
				}
			}
			transform = this.m_oShow.transform.FindChild("Label_Dailyexplain");
			bool flag4 = transform != null;
			if (flag4)
			{
				this.m_Label_Explain = transform.gameObject.GetComponent<UILabel>();
			}
			transform = this.m_oShow.transform.FindChild("title_botton1");
			bool flag5 = transform != null;
			if (flag5)
			{
				GameObject gameObject = transform.gameObject;
				transform = gameObject.transform.FindChild("Toggle_ShopPoint");
				bool flag6 = transform != null;
				if (flag6)
				{
					this.m_Toggle_Shop = transform.gameObject.GetComponent<UIToggle>();
					bool flag7 = this.m_Toggle_Shop != null;
					if (flag7)
					{
						this.m_Toggle_Shop.onChange.Add(new EventDelegate(this, "OnClickShop"));
					}
				}
				transform = gameObject.transform.FindChild("Toggle_Bouns");
				bool flag8 = transform != null;
				if (flag8)
				{
					this.m_Toggle_BonusShop = transform.gameObject.GetComponent<UIToggle>();
					bool flag9 = this.m_Toggle_BonusShop != null;
					if (flag9)
					{
						this.m_Toggle_BonusShop.onChange.Add(new EventDelegate(this, "OnClickBonusShop"));
					}
				}
			}
			transform = this.m_oShow.transform.FindChild("title_botton2");
			bool flag10 = transform != null;
			if (flag10)
			{
				GameObject gameObject = transform.gameObject;
				transform = gameObject.transform.FindChild("Toggle_shopTab_1");
				bool flag11 = transform != null;
				if (flag11)
				{
					this.m_Toggle_ShopTab_1 = transform.gameObject.GetComponent<UIToggle>();
					bool flag12 = this.m_Toggle_ShopTab_1 != null;
					if (flag12)
					{
						this.m_Toggle_ShopTab_1.onChange.Add(new EventDelegate(this, "OnClickShowMenu1"));
						// startsActive is cleared for tab 1; SyncData later chooses the starting
						// tab by setting a toggle's value.
						this.m_Toggle_ShopTab_1.startsActive = false;
					}
				}
				transform = gameObject.transform.FindChild("Toggle_shopTab_2");
				bool flag13 = transform != null;
				if (flag13)
				{
					this.m_Toggle_ShopTab_2 = transform.gameObject.GetComponent<UIToggle>();
					bool flag14 = this.m_Toggle_ShopTab_2 != null;
					if (flag14)
					{
						this.m_Toggle_ShopTab_2.onChange.Add(new EventDelegate(this, "OnClickShowMenu2"));
					}
				}
				transform = gameObject.transform.FindChild("Toggle_shopTab_3");
				bool flag15 = transform != null;
				if (flag15)
				{
					this.m_Toggle_ShopTab_3 = transform.gameObject.GetComponent<UIToggle>();
					bool flag16 = this.m_Toggle_ShopTab_3 != null;
					if (flag16)
					{
						this.m_Toggle_ShopTab_3.onChange.Add(new EventDelegate(this, "OnClickShowMenu3"));
					}
				}
				transform = gameObject.transform.FindChild("Toggle_shopTab_4");
				bool flag17 = transform != null;
				if (flag17)
				{
					this.m_Toggle_ShopTab_4 = transform.gameObject.GetComponent<UIToggle>();
					bool flag18 = this.m_Toggle_ShopTab_4 != null;
					if (flag18)
					{
						this.m_Toggle_ShopTab_4.onChange.Add(new EventDelegate(this, "OnClickShowMenu4"));
					}
				}
				transform = gameObject.transform.FindChild("Toggle_shopTab_5");
				bool flag19 = transform != null;
				if (flag19)
				{
					this.m_Toggle_ShopTab_5 = transform.gameObject.GetComponent<UIToggle>();
					bool flag20 = this.m_Toggle_ShopTab_5 != null;
					if (flag20)
					{
						this.m_Toggle_ShopTab_5.onChange.Add(new EventDelegate(this, "OnClickShowMenu5"));
					}
				}
				transform = gameObject.transform.FindChild("Toggle_shopTab_6");
				bool flag21 = transform != null;
				if (flag21)
				{
					this.m_Toggle_ShopTab_6 = transform.gameObject.GetComponent<UIToggle>();
					bool flag22 = this.m_Toggle_ShopTab_6 != null;
					if (flag22)
					{
						this.m_Toggle_ShopTab_6.onChange.Add(new EventDelegate(this, "OnClickShowMenu6"));
					}
				}
			}
			transform = this.m_oShow.transform.FindChild("Btn_ViewCar");
			bool flag23 = transform != null;
			if (flag23)
			{
				this.m_Btn_ShoppingCar = transform.gameObject.GetComponent<UIButton>();
				bool flag24 = this.m_Btn_ShoppingCar != null;
				if (flag24)
				{
					this.m_Btn_ShoppingCar.onClick.Add(new EventDelegate(this, "OnClickShowCar"));
					g_Func.SetGOActive(this.m_Btn_ShoppingCar, false);
				}
			}
			transform = this.m_oShow.transform.FindChild("ChildUI");
			bool flag25 = transform != null;
			if (flag25)
			{
				this.m_ChildUI = transform.gameObject;
				transform = this.m_ChildUI.transform.FindChild("ShoppingCar");
				bool flag26 = transform != null;
				if (flag26)
				{
					this.m_Panel_ShoppingCar = transform.gameObject;
					bool flag27 = this.m_Panel_ShoppingCar != null;
					if (flag27)
					{
						transform = this.m_Panel_ShoppingCar.transform.FindChild("Btn_close_s");
						bool flag28 = transform != null;
						if (flag28)
						{
							this.m_Btn_CloseCar_X = transform.gameObject.GetComponent<UIButton>();
							bool flag29 = this.m_Btn_CloseCar_X != null;
							if (flag29)
							{
								this.m_Btn_CloseCar_X.onClick.Add(new EventDelegate(this, "OnClickCloseCar"));
							}
						}
						transform = this.m_Panel_ShoppingCar.transform.FindChild("Btn_payOff");
						bool flag30 = transform != null;
						if (flag30)
						{
							this.m_Btn_PayOff = transform.gameObject.GetComponent<UIButton>();
							bool flag31 = this.m_Btn_PayOff != null;
							if (flag31)
							{
								// The pay-off and back-to-shop buttons are both wired to
								// OnClickCloseCar, so each of them only closes the cart panel.
								this.m_Btn_PayOff.onClick.Add(new EventDelegate(this, "OnClickCloseCar"));
							}
						}
						transform = this.m_Panel_ShoppingCar.transform.FindChild("Btn_BackShopping_1");
						bool flag32 = transform != null;
						if (flag32)
						{
							this.m_Btn_BackShop = transform.gameObject.GetComponent<UIButton>();
							bool flag33 = this.m_Btn_BackShop != null;
							if (flag33)
							{
								this.m_Btn_BackShop.onClick.Add(new EventDelegate(this, "OnClickCloseCar"));
							}
						}
						transform = this.m_Panel_ShoppingCar.transform.FindChild("Grid_CarItem");
						bool flag34 = transform != null;
						if (flag34)
						{
							this.m_Grid_CarItem = transform.gameObject.GetComponent<UIGrid>();
							bool flag35 = this.m_Grid_CarItem != null;
							if (flag35)
							{
								// Cart rows are named CarItem1..CarItem5 and stored at the same
								// index in m_CarItemList.
								for (int i = 1; i <= 5; i++)
								{
									transform = this.m_Grid_CarItem.transform.FindChild("CarItem" + i);
									bool flag36 = transform != null;
									if (flag36)
									{
										this.m_CarItemList[i] = transform.gameObject;
										g_Func.SetGOActive(this.m_CarItemList[i], false);
									}
								}
							}
						}
					}
					g_Func.SetGOActive(this.m_Panel_ShoppingCar, false);
				}
				transform = this.m_ChildUI.transform.FindChild("InSide");
				bool flag37 = transform != null;
				if (flag37)
				{
					this.m_Panel_BagInside = transform.gameObject;
					transform = this.m_Panel_BagInside.transform.FindChild("Panel_BagList");
					bool flag38 = transform != null;
					if (flag38)
					{
						transform = transform.FindChild("Grid_BagList");
						bool flag39 = transform != null;
						if (flag39)
						{
							this.m_Grid_BagList = transform.gameObject.GetComponent<UIGrid>();
							bool flag40 = this.m_Grid_BagList != null;
							if (flag40)
							{
								transform = this.m_Grid_BagList.transform.FindChild("OneBagItem");
								bool flag41 = transform != null;
								if (flag41)
								{
									this.m_OneBagItem = transform.gameObject;
									g_Func.SetGOActive(this.m_OneBagItem, false);
								}
							}
						}
					}
					// Arrays of six let the 1–5 name suffix double as the index.
					this.m_Btn_CloseBag = new UIButton[6];
					this.m_BG_CloseBag = new UISprite[6];
					for (int j = 1; j <= 5; j++)
					{
						transform = this.m_Panel_BagInside.transform.FindChild("Btn_close_s_" + j);
						bool flag42 = transform != null;
						if (flag42)
						{
							this.m_Btn_CloseBag[j] = transform.gameObject.GetComponent<UIButton>();
							bool flag43 = this.m_Btn_CloseBag[j] != null;
							if (flag43)
							{
								this.m_Btn_CloseBag[j].onClick.Add(new EventDelegate(this, "CloseBag"));
							}
						}
						transform = this.m_Panel_BagInside.transform.FindChild("Article_" + j);
						bool flag44 = transform != null;
						if (flag44)
						{
							this.m_BG_CloseBag[j] = transform.gameObject.GetComponent<UISprite>();
						}
					}
					// The bag panel is hidden before its title label is looked up. Transform
					// lookups also find inactive children, so m_Label_BagName is still found.
					g_Func.SetGOActive(this.m_Panel_BagInside, false);
					transform = this.m_Panel_BagInside.transform.FindChild("Label_Inside");
					bool flag45 = transform != null;
					if (flag45)
					{
						this.m_Label_BagName = transform.gameObject.GetComponent<UILabel>();
					}
				}
				transform = this.m_ChildUI.transform.FindChild("Check_Form");
				bool flag46 = transform != null;
				if (flag46)
				{
					this.m_Panel_CheckForm = transform.gameObject;
					transform = this.m_Panel_CheckForm.transform.FindChild("Background");
					bool flag47 = transform != null;
					if (flag47)
					{
						GameObject gameObject = transform.gameObject;
						transform = gameObject.transform.FindChild("Btn_less");
						bool flag48 = transform != null;
						if (flag48)
						{
							this.m_Btn_DecBuyNum = transform.gameObject.GetComponent<UIButton>();
							bool flag49 = this.m_Btn_DecBuyNum != null;
							if (flag49)
							{
								// EventDelegate.Set replaces existing handlers. The anonymous
								// delegates pass a step of 1 or 10 to DecBuyNum and AddBuyNum.
								EventDelegate.Set(this.m_Btn_DecBuyNum.onClick, delegate
								{
									this.DecBuyNum(1);
								});
							}
						}
						transform = gameObject.transform.FindChild("Btn_plus");
						bool flag50 = transform != null;
						if (flag50)
						{
							this.m_Btn_AddBuyNum = transform.gameObject.GetComponent<UIButton>();
							bool flag51 = this.m_Btn_AddBuyNum != null;
							if (flag51)
							{
								EventDelegate.Set(this.m_Btn_AddBuyNum.onClick, delegate
								{
									this.AddBuyNum(1);
								});
							}
						}
						transform = gameObject.transform.FindChild("Btn_less10");
						bool flag52 = transform != null;
						if (flag52)
						{
							this.m_Btn_Dec10BuyNum = transform.gameObject.GetComponent<UIButton>();
							bool flag53 = this.m_Btn_Dec10BuyNum != null;
							if (flag53)
							{
								EventDelegate.Set(this.m_Btn_Dec10BuyNum.onClick, delegate
								{
									this.DecBuyNum(10);
								});
							}
						}
						transform = gameObject.transform.FindChild("Btn_plus10");
						bool flag54 = transform != null;
						if (flag54)
						{
							this.m_Btn_Add10BuyNum = transform.gameObject.GetComponent<UIButton>();
							bool flag55 = this.m_Btn_Add10BuyNum != null;
							if (flag55)
							{
								EventDelegate.Set(this.m_Btn_Add10BuyNum.onClick, delegate
								{
									this.AddBuyNum(10);
								});
							}
						}
						transform = gameObject.transform.FindChild("Label_Title");
						bool flag56 = transform != null;
						if (flag56)
						{
							this.m_Label_CheckTitle = transform.gameObject.GetComponent<UILabel>();
						}
						transform = gameObject.transform.FindChild("Label_priceunit");
						bool flag57 = transform != null;
						if (flag57)
						{
							this.m_Label_TotalBuyPoint = transform.gameObject.GetComponent<UILabel>();
						}
						transform = gameObject.transform.FindChild("Label_Number");
						bool flag58 = transform != null;
						if (flag58)
						{
							this.m_Label_BuyNum = transform.gameObject.GetComponent<UILabel>();
						}
						transform = gameObject.transform.FindChild("Btn_Buy");
						bool flag59 = transform != null;
						if (flag59)
						{
							this.m_Btn_CofirmBuy = transform.gameObject.GetComponent<UIButton>();
							bool flag60 = this.m_Btn_CofirmBuy != null;
							if (flag60)
							{
								// The confirm buttons of both the quantity form and the single
								// form call CofirmBuy; their cancel and close buttons call
								// CancelBuy.
								EventDelegate.Set(this.m_Btn_CofirmBuy.onClick, delegate
								{
									this.CofirmBuy();
								});
							}
						}
						transform = gameObject.transform.FindChild("Btn_Cancel");
						bool flag61 = transform != null;
						if (flag61)
						{
							this.m_Btn_CancelBuy = transform.gameObject.GetComponent<UIButton>();
							bool flag62 = this.m_Btn_CancelBuy != null;
							if (flag62)
							{
								EventDelegate.Set(this.m_Btn_CancelBuy.onClick, delegate
								{
									this.CancelBuy();
								});
							}
						}
						transform = gameObject.transform.FindChild("Btn_Close");
						bool flag63 = transform != null;
						if (flag63)
						{
							this.m_Btn_CloseConfirm = transform.gameObject.GetComponent<UIButton>();
							bool flag64 = this.m_Btn_CloseConfirm != null;
							if (flag64)
							{
								EventDelegate.Set(this.m_Btn_CloseConfirm.onClick, delegate
								{
									this.CancelBuy();
								});
							}
						}
					}
					g_Func.SetGOActive(this.m_Panel_CheckForm, false);
					transform = this.m_ChildUI.transform.FindChild("Check_Form_single");
					bool flag65 = transform != null;
					if (flag65)
					{
						this.m_Panel_CheckForm_Single = transform.gameObject;
						transform = this.m_Panel_CheckForm_Single.transform.FindChild("Background");
						bool flag66 = transform != null;
						if (flag66)
						{
							GameObject gameObject = transform.gameObject;
							transform = gameObject.transform.FindChild("Label_Title");
							bool flag67 = transform != null;
							if (flag67)
							{
								this.m_Label_CheckTitle_Single = transform.gameObject.GetComponent<UILabel>();
							}
							transform = gameObject.transform.FindChild("Label_price");
							bool flag68 = transform != null;
							if (flag68)
							{
								this.m_Label_TotalBuyPoint_Single = transform.gameObject.GetComponent<UILabel>();
							}
							transform = gameObject.transform.FindChild("Btn_Buy");
							bool flag69 = transform != null;
							if (flag69)
							{
								this.m_Btn_CofirmBuy_Single = transform.gameObject.GetComponent<UIButton>();
								bool flag70 = this.m_Btn_CofirmBuy_Single != null;
								if (flag70)
								{
									EventDelegate.Set(this.m_Btn_CofirmBuy_Single.onClick, delegate
									{
										this.CofirmBuy();
									});
								}
							}
							transform = gameObject.transform.FindChild("Btn_Cancel");
							bool flag71 = transform != null;
							if (flag71)
							{
								this.m_Btn_CancelBuy_Single = transform.gameObject.GetComponent<UIButton>();
								bool flag72 = this.m_Btn_CancelBuy_Single != null;
								if (flag72)
								{
									EventDelegate.Set(this.m_Btn_CancelBuy_Single.onClick, delegate
									{
										this.CancelBuy();
									});
								}
							}
							transform = gameObject.transform.FindChild("Btn_Close");
							bool flag73 = transform != null;
							if (flag73)
							{
								this.m_Btn_CloseConfirm_Single = transform.gameObject.GetComponent<UIButton>();
								bool flag74 = this.m_Btn_CloseConfirm_Single != null;
								if (flag74)
								{
									EventDelegate.Set(this.m_Btn_CloseConfirm_Single.onClick, delegate
									{
										this.CancelBuy();
									});
								}
							}
						}
					}
					g_Func.SetGOActive(this.m_Panel_CheckForm_Single, false);
				}
			}
			// Player level, name, element and stats are copied into labels once here. Later,
			// OnShowStateChange refreshes only the bars and gold, and RefreshAddPoint rewrites the
			// stat labels.
			Cplayer inGamePlayer = WL.GameManager.HumManage.GetInGamePlayer();
			transform = this.m_oShow.transform.FindChild("TryClothe");
			bool flag75 = transform != null;
			if (flag75)
			{
				this.m_Panel_TryClothes = transform.gameObject;
				bool flag76 = this.m_Panel_TryClothes != null;
				if (flag76)
				{
					// CreateRole runs before the ability labels are looked up. The RefreshAddPoint
					// it triggers through ResetEquip therefore finds those labels still null and
					// writes nothing; OnShowStateChange repeats ResetEquip once the form is shown.
					this.CreateRole();
					transform = this.m_Panel_TryClothes.transform.FindChild("PlayerInfo");
					bool flag77 = transform != null;
					if (flag77)
					{
						this.m_Panel_PlayerInfo = transform.gameObject;
						bool flag78 = this.m_Panel_PlayerInfo != null;
						if (flag78)
						{
							transform = this.m_Panel_PlayerInfo.transform.FindChild("Label_Lv");
							bool flag79 = transform != null;
							if (flag79)
							{
								this.m_Label_Lv = transform.gameObject.GetComponent<UILabel>();
								bool flag80 = this.m_Label_Lv != null;
								if (flag80)
								{
									this.m_Label_Lv.text = inGamePlayer.Lv.ToString();
								}
							}
							transform = this.m_Panel_PlayerInfo.transform.FindChild("Label_PlayerName");
							bool flag81 = transform != null;
							if (flag81)
							{
								this.m_Label_Name = transform.gameObject.GetComponent<UILabel>();
								bool flag82 = this.m_Label_Name != null;
								if (flag82)
								{
									this.m_Label_Name.text = inGamePlayer.Name;
								}
							}
							transform = this.m_Panel_PlayerInfo.transform.FindChild("Sprite_Element");
							bool flag83 = transform != null;
							if (flag83)
							{
								this.m_Icon_Element = transform.gameObject.GetComponent<UISprite>();
								bool flag84 = this.m_Icon_Element != null;
								if (flag84)
								{
									// Element values other than the four listed cases leave the
									// template sprite unchanged.
									switch ((E_ElementType)inGamePlayer.Element)
									{
									case E_ElementType.Earth:
										this.m_Icon_Element.spriteName = "Icon_Element_1_1";
										break;
									case E_ElementType.Water:
										this.m_Icon_Element.spriteName = "Icon_Element_2_1";
										break;
									case E_ElementType.Fire:
										this.m_Icon_Element.spriteName = "Icon_Element_3_1";
										break;
									case E_ElementType.Wind:
										this.m_Icon_Element.spriteName = "Icon_Element_4_1";
										break;
									}
								}
							}
						}
					}
				}
				transform = this.m_Panel_TryClothes.transform.FindChild("Ability_Labels");
				bool flag85 = transform != null;
				if (flag85)
				{
					this.m_Panel_AbilityLabels = transform.gameObject;
					bool flag86 = this.m_Panel_AbilityLabels != null;
					if (flag86)
					{
						transform = this.m_Panel_AbilityLabels.transform.FindChild("Label_Atk");
						bool flag87 = transform != null;
						if (flag87)
						{
							this.m_Label_Atk = transform.gameObject.GetComponent<UILabel>();
							bool flag88 = this.m_Label_Atk != null;
							if (flag88)
							{
								this.m_Label_Atk.text = inGamePlayer.Atk.ToString();
							}
						}
						transform = this.m_Panel_AbilityLabels.transform.FindChild("Label_Def");
						bool flag89 = transform != null;
						if (flag89)
						{
							this.m_Label_Def = transform.gameObject.GetComponent<UILabel>();
							bool flag90 = this.m_Label_Def != null;
							if (flag90)
							{
								this.m_Label_Def.text = inGamePlayer.Def.ToString();
							}
						}
						transform = this.m_Panel_AbilityLabels.transform.FindChild("Label_Mat");
						bool flag91 = transform != null;
						if (flag91)
						{
							this.m_Label_Mat = transform.gameObject.GetComponent<UILabel>();
							bool flag92 = this.m_Label_Mat != null;
							if (flag92)
							{
								this.m_Label_Mat.text = inGamePlayer.MAtk.ToString();
							}
						}
						transform = this.m_Panel_AbilityLabels.transform.FindChild("Label_Mdf");
						bool flag93 = transform != null;
						if (flag93)
						{
							this.m_Label_Mdf = transform.gameObject.GetComponent<UILabel>();
							bool flag94 = this.m_Label_Mdf != null;
							if (flag94)
							{
								this.m_Label_Mdf.text = inGamePlayer.MDef.ToString();
							}
						}
						transform = this.m_Panel_AbilityLabels.transform.FindChild("Label_Spd");
						bool flag95 = transform != null;
						if (flag95)
						{
							this.m_Label_Spd = transform.gameObject.GetComponent<UILabel>();
							bool flag96 = this.m_Label_Spd != null;
							if (flag96)
							{
								this.m_Label_Spd.text = inGamePlayer.Spd.ToString();
							}
						}
						transform = this.m_Panel_AbilityLabels.transform.FindChild("Label_Str");
						bool flag97 = transform != null;
						if (flag97)
						{
							this.m_Label_Str = transform.gameObject.GetComponent<UILabel>();
							bool flag98 = this.m_Label_Str != null;
							if (flag98)
							{
								this.m_Label_Str.text = inGamePlayer.Str.ToString();
							}
						}
						transform = this.m_Panel_AbilityLabels.transform.FindChild("Label_Con");
						bool flag99 = transform != null;
						if (flag99)
						{
							this.m_Label_Con = transform.gameObject.GetComponent<UILabel>();
							bool flag100 = this.m_Label_Con != null;
							if (flag100)
							{
								this.m_Label_Con.text = inGamePlayer.Con.ToString();
							}
						}
						transform = this.m_Panel_AbilityLabels.transform.FindChild("Label_Int");
						bool flag101 = transform != null;
						if (flag101)
						{
							this.m_Label_Int = transform.gameObject.GetComponent<UILabel>();
							bool flag102 = this.m_Label_Int != null;
							if (flag102)
							{
								this.m_Label_Int.text = inGamePlayer.Int.ToString();
							}
						}
						transform = this.m_Panel_AbilityLabels.transform.FindChild("Label_Wis");
						bool flag103 = transform != null;
						if (flag103)
						{
							this.m_Label_Wis = transform.gameObject.GetComponent<UILabel>();
							bool flag104 = this.m_Label_Wis != null;
							if (flag104)
							{
								this.m_Label_Wis.text = inGamePlayer.Wis.ToString();
							}
						}
						transform = this.m_Panel_AbilityLabels.transform.FindChild("Label_Agi");
						bool flag105 = transform != null;
						if (flag105)
						{
							this.m_Label_Agi = transform.gameObject.GetComponent<UILabel>();
							bool flag106 = this.m_Label_Agi != null;
							if (flag106)
							{
								this.m_Label_Agi.text = inGamePlayer.Agi.ToString();
							}
						}
					}
				}
				transform = this.m_Panel_TryClothes.transform.FindChild("Exp_bar");
				bool flag107 = transform != null;
				if (flag107)
				{
					this.m_Panel_ExpBar = transform.gameObject;
					bool flag108 = this.m_Panel_ExpBar != null;
					if (flag108)
					{
						transform = this.m_Panel_ExpBar.transform.FindChild("Exp_front");
						bool flag109 = transform != null;
						if (flag109)
						{
							this.m_Bar_Exp = transform.gameObject.GetComponent<UISprite>();
						}
						transform = this.m_Panel_ExpBar.transform.FindChild("Exp_label");
						bool flag110 = transform != null;
						if (flag110)
						{
							this.m_Label_Exp = transform.gameObject.GetComponent<UILabel>();
						}
					}
				}
				transform = this.m_Panel_TryClothes.transform.FindChild("Sp_bar");
				bool flag111 = transform != null;
				if (flag111)
				{
					this.m_Panel_SpBar = transform.gameObject;
					bool flag112 = this.m_Panel_SpBar != null;
					if (flag112)
					{
						transform = this.m_Panel_SpBar.transform.FindChild("Sp_front");
						bool flag113 = transform != null;
						if (flag113)
						{
							this.m_Bar_Sp = transform.gameObject.GetComponent<UISprite>();
						}
						transform = this.m_Panel_SpBar.transform.FindChild("Sp_label");
						bool flag114 = transform != null;
						if (flag114)
						{
							this.m_Label_Sp = transform.gameObject.GetComponent<UILabel>();
						}
					}
				}
				transform = this.m_Panel_TryClothes.transform.FindChild("Hp_bar");
				bool flag115 = transform != null;
				if (flag115)
				{
					this.m_Panel_HpBar = transform.gameObject;
					bool flag116 = this.m_Panel_HpBar != null;
					if (flag116)
					{
						transform = this.m_Panel_HpBar.transform.FindChild("Hp_front");
						bool flag117 = transform != null;
						if (flag117)
						{
							this.m_Bar_Hp = transform.gameObject.GetComponent<UISprite>();
						}
						transform = this.m_Panel_HpBar.transform.FindChild("Hp_label");
						bool flag118 = transform != null;
						if (flag118)
						{
							this.m_Label_Hp = transform.gameObject.GetComponent<UILabel>();
						}
					}
				}
				transform = this.m_Panel_TryClothes.transform.FindChild("Label_Gold");
				bool flag119 = transform != null;
				if (flag119)
				{
					this.m_Label_Gold = transform.gameObject.GetComponent<UILabel>();
					// The gold, attribute point and bonus labels are assigned without a component
					// null check.
					this.m_Label_Gold.text = inGamePlayer.Gold.ToString();
				}
				transform = this.m_Panel_TryClothes.transform.FindChild("Label_Point");
				bool flag120 = transform != null;
				if (flag120)
				{
					this.m_Label_Point = transform.gameObject.GetComponent<UILabel>();
					this.m_Label_Point.text = inGamePlayer.AttrPot.ToString();
				}
				transform = this.m_Panel_TryClothes.transform.FindChild("Label_Bouns");
				bool flag121 = transform != null;
				if (flag121)
				{
					this.m_Label_Bonus = transform.gameObject.GetComponent<UILabel>();
					// The bonus balance comes from ShoppingManager.SaveShopBonus; RefreshBonus
					// updates it later.
					this.m_Label_Bonus.text = WL.GameManager.ShoppingManager.SaveShopBonus.ToString();
				}
			}
			transform = this.m_oShow.transform.FindChild("Label_Shoppoint");
			bool flag122 = transform != null;
			if (flag122)
			{
				this.m_Label_ShopPoint = transform.gameObject.GetComponent<UILabel>();
				// The point balance comes from SavePoint; RefreshPoint updates it later.
				this.m_Label_ShopPoint.text = WL.GameManager.ShoppingManager.SavePoint.ToString();
			}
			transform = this.m_oShow.transform.FindChild("shopping_2_shoppoint");
			bool flag123 = transform != null;
			if (flag123)
			{
				this.m_Panel_ShopList = transform.gameObject.GetComponent<UIScrollView>();
				bool flag124 = this.m_Panel_ShopList != null;
				if (flag124)
				{
					transform = this.m_Panel_ShopList.transform.FindChild("Grid_ShopList");
					this.m_Grid_ShopList = transform.gameObject.GetComponent<UIGrid>();
					bool flag125 = this.m_Grid_ShopList != null;
					if (flag125)
					{
						// hideInactive makes the grid skip inactive rows when repositioning, so
						// hidden rows of other tabs take no space.
						this.m_Grid_ShopList.hideInactive = true;
						transform = this.m_Grid_ShopList.transform.FindChild("OneShopInfo");
						bool flag126 = transform != null;
						if (flag126)
						{
							this.m_OneShopInfo = transform.gameObject;
							g_Func.SetGOActive(this.m_OneShopInfo, false);
						}
					}
					g_Func.SetGOActive(this.m_Panel_ShopList, false);
				}
			}
			transform = this.m_oShow.transform.FindChild("shopping_2_bonus");
			bool flag127 = transform != null;
			if (flag127)
			{
				this.m_Panel_BonusShopList = transform.gameObject.GetComponent<UIScrollView>();
				bool flag128 = this.m_Panel_BonusShopList != null;
				if (flag128)
				{
					transform = this.m_Panel_BonusShopList.transform.FindChild("Grid_ShopList");
					this.m_Grid_BonusShopList = transform.gameObject.GetComponent<UIGrid>();
					bool flag129 = this.m_Grid_BonusShopList != null;
					if (flag129)
					{
						transform = this.m_Grid_BonusShopList.transform.FindChild("OneShopInfo");
						bool flag130 = transform != null;
						if (flag130)
						{
							this.m_OneBonusShopInfo = transform.gameObject;
							g_Func.SetGOActive(this.m_OneBonusShopInfo, false);
						}
					}
				}
			}
			transform = this.m_oShow.transform.FindChild("Btn_TopUp");
			bool flag131 = transform != null;
			if (flag131)
			{
				this.m_Btn_OpenExchange = transform.gameObject.GetComponent<UIButton>();
				bool flag132 = this.m_Btn_OpenExchange != null && UIHandle.UI_ExchangeForm != null;
				if (flag132)
				{
					// The top-up button opens the exchange form only if UI_ExchangeForm already
					// exists when this runs.
					this.m_Btn_OpenExchange.onClick.Add(new EventDelegate(UIHandle.UI_ExchangeForm, "TriggerAppear"));
				}
			}
			transform = this.m_oShow.transform.FindChild("smithing");
			bool flag133 = transform != null;
			if (flag133)
			{
				this.m_Panel_smithing = transform.gameObject;
				bool flag134 = this.m_Panel_smithing != null;
				if (flag134)
				{
					transform = this.m_Panel_smithing.transform.FindChild("SmithSlot");
					bool flag135 = transform != null;
					if (flag135)
					{
						this.m_SmithSlot = transform.gameObject;
						// Creates the smithing slot image in SmithSlot; tapping the slot calls
						// CancelSmithSlot to empty it.
						CTCY_EquipImage.HandleCreate(ref this.m_SmithItem, E_FormType.BeatItem, this.m_SmithSlot, 1, E_Itemkind.BeatItem, false, false);
						UIEventTrigger component = this.m_SmithSlot.GetComponent<UIEventTrigger>();
						bool flag136 = component != null;
						if (flag136)
						{
							EventDelegate.Add(component.onClick, new EventDelegate.Callback(this.CancelSmithSlot));
						}
					}
					transform = this.m_Panel_smithing.transform.FindChild("Label_smithCost");
					bool flag137 = transform != null;
					if (flag137)
					{
						this.m_Label_smithCost = transform.gameObject.GetComponent<UILabel>();
					}
					transform = this.m_Panel_smithing.transform.FindChild("Label_smithLv");
					bool flag138 = transform != null;
					if (flag138)
					{
						this.m_Label_smithLv = transform.gameObject.GetComponent<UILabel>();
					}
					transform = this.m_Panel_smithing.transform.FindChild("Btn_smithing");
					bool flag139 = transform != null;
					if (flag139)
					{
						this.m_Btn_smithing = transform.gameObject.GetComponent<UIButton>();
						bool flag140 = this.m_Btn_smithing != null;
						if (flag140)
						{
							EventDelegate.Add(this.m_Btn_smithing.onClick, new EventDelegate.Callback(this.OnClickBeat));
						}
					}
					transform = this.m_Panel_smithing.transform.FindChild("Items");
					bool flag141 = transform != null;
					if (flag141)
					{
						this.m_Panel_smithItems = transform.gameObject;
					}
				}
			}
			// SyncData must follow the lookups above, because it clones m_OneShopInfo and
			// m_OneBonusShopInfo and sets the tab toggles.
			this.SyncData();
			g_Func.SetGOActive(this.m_oShow, false);
		}
	}

	/// <summary>
	/// The base call toggles visibility first. On close this dismisses pop-up info; on open it
	/// hides the main form's shop hint, resets the tab to 0 and re-arms the smithing confirmation.
	/// </summary>
	public override void TriggerAppear()
	{
		base.TriggerAppear();
		bool flag = !this.Visible;
		if (flag)
		{
			UIHandle.MainForm.PopInfoClose();
		}
		else
		{
			g_Func.SetGOActive(UIHandle.MainForm.ShopHint, false);
			// 0 matches no tab number 1–6, so the next SetShowMenu starts from no selected tab.
			this.m_iCurrentShopType = 0;
			this.m_bNeedOpenBeatCheck = true;
		}
	}

	/// <summary>
	/// Empties the smithing slot before closing, which clears its selection and lock marks on the
	/// item form. It then closes pop-up info and lets the base hide the window.
	/// </summary>
	public override void Disappear()
	{
		this.CancelSmithSlot();
		bool flag = UIHandle.MainForm != null;
		if (flag)
		{
			UIHandle.MainForm.PopInfoClose();
		}
		base.Disappear();
	}

	/// <summary>
	/// Callback passed to DoCreateGrids on entering the smithing tab. It wires tap, drag-start and
	/// drag-end on go_ItemGrid, each receiving that grid object, so SetUseItemInfo can read the
	/// slot number from the object's name. Item image 1's toggle is moved into group 101 with its
	/// old change handlers removed, and OffCallClosePopInfo is attached instead.
	/// </summary>
	private void FirstGridInitDelg()
	{
		UIEventTrigger component = this.go_ItemGrid.GetComponent<UIEventTrigger>();
		bool flag = component != null;
		if (flag)
		{
			EventDelegate eventDelegate = new EventDelegate(this, "SetUseItemInfo");
			eventDelegate.parameters[0] = new EventDelegate.Parameter(this.go_ItemGrid, "gameObject");
			component.onClick.Add(eventDelegate);
			eventDelegate = new EventDelegate(this, "onDragEnd");
			eventDelegate.parameters[0] = new EventDelegate.Parameter(this.go_ItemGrid, "gameObject");
			component.onDragEnd.Add(eventDelegate);
			eventDelegate = new EventDelegate(this, "onDragStart");
			eventDelegate.parameters[0] = new EventDelegate.Parameter(this.go_ItemGrid, "gameObject");
			component.onDragStart.Add(eventDelegate);
			this.ItemImage[1].GroupedToggle.group = 101;
			this.ItemImage[1].GroupedToggle.onChange.Clear();
			this.ItemImage[1].AddToggleChangeFunc(this, "OffCallClosePopInfo", true);
		}
	}

	/// <summary>
	/// Handles a tap on a grid cell. It shows the item's pop-up, then checks whether the item may
	/// be smithed; if so, it puts the item in the smithing slot and updates the cost and level
	/// labels. Each failed check shows a short message, or nothing, and returns, leaving the
	/// previous smithing slot as it was.
	/// </summary>
	private void SetUseItemInfo(GameObject go_itemGridIdx)
	{
		bool flag = !this.m_oShow;
		if (!flag)
		{
			// Taps are ignored while more than one touch is active.
			bool flag2 = UICamera.activeTouches.Count > 1;
			if (!flag2)
			{
				string name = go_itemGridIdx.name;
				int num;
				// Cells are named by slot number. A name that is not an integer is logged in debug
				// builds and otherwise ignored.
				bool flag3 = !int.TryParse(name, out num);
				if (flag3)
				{
					bool isDebug = WL.IsDebug;
					if (isDebug)
					{
						WL.DebugLog.AddLog("無效索引值");
					}
				}
				else
				{
					// The last argument is true for slots above 25.
					CMainForm.Instance.ShowPopItemInfo(true, this.ItemImage[num], E_PopInfoShowkind.BeatItem, num > 25);
					this.ItemImage[num].DoSwitchSelectionShow(true);
					byte b = 0;
					bool flag4 = this.m_SmithItem != null;
					if (flag4)
					{
						bool flag5 = WL.InGamePlayer.Thing[num].ID == 0;
						if (flag5)
						{
							return;
						}
						// Only a single, unstacked item can be smithed; any quantity other than 1
						// is refused.
						bool flag6 = WL.InGamePlayer.Thing[num].Quant != 1;
						if (flag6)
						{
							UIHandle.AC_shortMsgForm.showMsg("此物品不可鍛造", 1f);
							return;
						}
						COneItemData oneItem = DataMgrs.ItemData.GetOneItem(WL.InGamePlayer.Thing[num].ID);
						bool flag7 = oneItem.ID == 0;
						if (flag7)
						{
							return;
						}
						// Item 18071 is refused by ID, with its own name in the message.
						bool flag8 = oneItem.ID == 18071;
						if (flag8)
						{
							UIHandle.AC_shortMsgForm.showMsg(oneItem.Name + "不可鍛造", 3f);
							return;
						}
						this.m_bIsShopWeapon = false;
						// Shop weapons skip the equipment checks below; their displayed level
						// comes from ShopWeaponBeatLv instead of the Thing's BeatLv.
						bool flag9 = DataMgrs.ItemData.IsShopWeapon(oneItem.ID);
						if (flag9)
						{
							this.m_bIsShopWeapon = true;
							b = DataMgrs.ItemData.ShopWeaponBeatLv(oneItem.ID);
						}
						else
						{
							// Other items need FitType 1–5, AssignId 0 (the message calls such
							// items exclusive gear), no 512 bit in Restrict, and at least one
							// attribute that is neither 0 nor 250.
							bool flag10 = oneItem.FitType < 1 || oneItem.FitType > 5;
							if (flag10)
							{
								UIHandle.AC_shortMsgForm.showMsg("此物品不可鍛造", 1f);
								return;
							}
							bool flag11 = oneItem.AssignId != 0;
							if (flag11)
							{
								UIHandle.AC_shortMsgForm.showMsg("專屬裝備不可鍛造", 1f);
								return;
							}
							bool flag12 = (oneItem.Restrict & 512) == 512;
							if (flag12)
							{
								UIHandle.AC_shortMsgForm.showMsg("此物品不可鍛造", 1f);
								return;
							}
							bool flag13 = oneItem.Attribute[0] == 0 || oneItem.Attribute[0] == 250;
							if (flag13)
							{
								bool flag14 = oneItem.Attribute[1] == 0 || oneItem.Attribute[1] == 250;
								if (flag14)
								{
									UIHandle.AC_shortMsgForm.showMsg("此物品不可鍛造", 1f);
									return;
								}
							}
							// BeatLv 99 may still be smithed (99 + 1 = 100); BeatLv 100 is
							// refused.
							bool flag15 = WL.InGamePlayer.Thing[num].BeatLv + 1 > 100;
							if (flag15)
							{
								UIHandle.AC_shortMsgForm.showMsg("已達鍛造上限", 1f);
								return;
							}
						}
						bool flag16 = DataMgrs.ItemData.IsTimeItem(oneItem.ID) != 0;
						if (flag16)
						{
							UIHandle.AC_shortMsgForm.showMsg("時效性物品無法鍛造", 1f);
							return;
						}
						// A nonzero result from the client lock check aborts without a message
						// here.
						bool flag17 = WL.GameManager.ThingManage.IsClientLockCheck(num, true, 0) != 0;
						if (flag17)
						{
							return;
						}
						bool flag18 = !WL.GameManager.ThingManage.ThingIsIdle(num);
						if (flag18)
						{
							UIHandle.AC_shortMsgForm.showMsg("物品鎖定中,無法執行操作", 1f);
							return;
						}
						// Before taking the new slot, the old slot's marks are undone: lock kind 4
						// on the item form returns to 0, its selection kind is cleared, and this
						// grid's highlight is switched off.
						bool flag19 = this.m_iUseNo != 0;
						if (flag19)
						{
							bool flag20 = UIHandle.UI_ItemForm.ItemImage[this.m_iUseNo].isLockKind == 4;
							if (flag20)
							{
								UIHandle.UI_ItemForm.ItemImage[this.m_iUseNo].isLockKind = 0;
							}
							UIHandle.UI_ItemForm.ItemImage[this.m_iUseNo].SelectedKind = 0;
							this.ItemImage[this.m_iUseNo].DoSwitchSelectionShow(false);
						}
						// Selection kind 8 marks the slot on the item form as the smithing item.
						UIHandle.UI_ItemForm.ItemImage[num].SelectedKind = 8;
						this.m_SmithItem.SetReferenceThing(WL.InGamePlayer.Thing[num]);
						this.m_SmithItem.DoCorrectShowItemPic();
						this.m_iUseNo = num;
						this.m_byBeatCost = 3;
						bool isBeatOnSale = WL.InGamePlayer.IsBeatOnSale;
						if (isBeatOnSale)
						{
							// Byte division gives 3 / 2 = 1, so the sale cost is 1.
							this.m_byBeatCost /= 2;
						}
						bool flag21 = !this.m_bIsShopWeapon;
						if (flag21)
						{
							bool flag22 = this.m_Label_smithCost != null;
							if (flag22)
							{
								// The custom numeric format pads with six spaces, so a cost of 3
								// reads '      3'; {0:G} applied to that string leaves it
								// unchanged.
								this.m_Label_smithCost.text = string.Format("{0:G}", this.m_byBeatCost.ToString("      0"));
							}
							bool flag23 = this.m_Label_smithLv != null;
							if (flag23)
							{
								this.m_Label_smithLv.text = "鍛造等級：+" + WL.InGamePlayer.Thing[num].BeatLv;
							}
						}
						else
						{
							bool flag24 = this.m_Label_smithCost != null;
							if (flag24)
							{
								this.m_Label_smithCost.text = "0";
							}
							bool flag25 = this.m_Label_smithLv != null;
							if (flag25)
							{
								this.m_Label_smithLv.text = "鍛造等級：+" + b;
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Runs the base drag handling, then rebuilds the grid contents so the grid matches the item
	/// data after a move.
	/// </summary>
	protected override void onDragEnd(GameObject go, CustomDragDropItem TargetItem = null)
	{
		base.onDragEnd(go, TargetItem);
		this.SetItemFormContents();
	}

	/// <summary>
	/// Rebuilds the inherited grid contents only while a player exists and the window object is
	/// loaded.
	/// </summary>
	public void SetItemFormContents()
	{
		Cplayer inGamePlayer = WL.InGamePlayer;
		bool flag = !inGamePlayer;
		if (!flag)
		{
			bool flag2 = !this.m_oShow;
			if (!flag2)
			{
				this.SetGridContents();
			}
		}
	}

	public void RefreshPopInfo()
	{
		// Reopens the pop-up for the item at BeatIdx, the slot currently in the smithing slot.
		CMainForm.Instance.ShowPopItemInfo(true, this.ItemImage[this.BeatIdx], E_PopInfoShowkind.BeatItem, true);
	}

	/// <summary>
	/// Toggle change handler set up by FirstGridInitDelg. When the toggle turns off, it asks the
	/// main form to close a pop-up tied to that toggle.
	/// </summary>
	private void OffCallClosePopInfo(UIToggle cTog)
	{
		bool flag = !cTog.value && UIHandle.MainForm != null;
		if (flag)
		{
			UIHandle.MainForm.ClosePopInfoIfToggle(cTog);
		}
	}

	/// <summary>
	/// Fills the 50-cell grid from player Thing slots 1–50, creating the grid the first time and
	/// resetting it later. Null or empty slots are skipped. Each item is passed with its slot
	/// number by ref as the index for AddItemInto.
	/// </summary>
	public override void UpdateItemImage()
	{
		Cplayer inGamePlayer = WL.InGamePlayer;
		bool flag = !inGamePlayer;
		if (!flag)
		{
			bool flag2 = !this.ItemGrid;
			if (flag2)
			{
				this.ItemGrid = CTRE_ItemGrid.Create(50, (byte)50);
			}
			else
			{
				this.ItemGrid.DoReset(50);
			}
			for (int i = 1; i <= 50; i++)
			{
				bool flag3 = inGamePlayer.Thing[i] != null && inGamePlayer.Thing[i].ID != 0;
				if (flag3)
				{
					byte thingIdx = (byte)i;
					this.ItemGrid.AddItemInto(inGamePlayer.Thing[i].ID, inGamePlayer.Thing[i].Quant, ref thingIdx);
				}
			}
			base.UpdateItemImage();
		}
	}

	/// <summary>
	/// Empties the smithing slot. It unbinds the image, resets both labels, undoes the item-form
	/// marks set by SetUseItemInfo, sets m_iUseNo to 0 and rebuilds the grid. It does nothing while
	/// m_iUseNo is already 0.
	/// </summary>
	public void CancelSmithSlot()
	{
		bool flag = this.m_iUseNo == 0;
		if (!flag)
		{
			bool flag2 = this.m_SmithItem != null;
			if (flag2)
			{
				this.m_SmithItem.SetReferenceThing(null);
				this.m_SmithItem.DoCorrectShowItemPic();
			}
			bool flag3 = this.m_Label_smithCost != null;
			if (flag3)
			{
				this.m_Label_smithCost.text = "0";
			}
			bool flag4 = this.m_Label_smithLv != null;
			if (flag4)
			{
				this.m_Label_smithLv.text = "鍛造等級：";
			}
			bool flag5 = UIHandle.UI_ItemForm.ItemImage[this.m_iUseNo].isLockKind == 4;
			if (flag5)
			{
				UIHandle.UI_ItemForm.ItemImage[this.m_iUseNo].isLockKind = 0;
			}
			UIHandle.UI_ItemForm.ItemImage[this.m_iUseNo].SelectedKind = 0;
			this.ItemImage[this.m_iUseNo].DoSwitchSelectionShow(false);
			this.m_iUseNo = 0;
			this.SetItemFormContents();
		}
	}

	/// <summary>
	/// Rebinds the smithing slot to the current contents of slot m_iUseNo and recomputes the
	/// labels, or cancels the slot if that Thing is now empty. The cost is recomputed as in
	/// SetUseItemInfo, but into a local variable, so m_byBeatCost keeps its earlier value.
	/// </summary>
	public void RefreshSmith()
	{
		bool flag = WL.InGamePlayer.Thing[this.m_iUseNo].ID == 0;
		if (flag)
		{
			this.CancelSmithSlot();
		}
		else
		{
			this.m_SmithItem.SetReferenceThing(WL.InGamePlayer.Thing[this.m_iUseNo]);
			this.m_SmithItem.DoCorrectShowItemPic();
			byte b = 3;
			bool isBeatOnSale = WL.InGamePlayer.IsBeatOnSale;
			if (isBeatOnSale)
			{
				b /= 2;
			}
			bool flag2 = !this.m_bIsShopWeapon;
			if (flag2)
			{
				bool flag3 = this.m_Label_smithCost != null;
				if (flag3)
				{
					this.m_Label_smithCost.text = string.Format("{0:G}", b.ToString("      0"));
				}
				bool flag4 = this.m_Label_smithLv != null;
				if (flag4)
				{
					this.m_Label_smithLv.text = "鍛造等級：+" + WL.InGamePlayer.Thing[this.m_iUseNo].BeatLv;
				}
			}
			else
			{
				bool flag5 = this.m_Label_smithCost != null;
				if (flag5)
				{
					this.m_Label_smithCost.text = "0";
				}
				bool flag6 = this.m_Label_smithLv != null;
				if (flag6)
				{
					this.m_Label_smithLv.text = "鍛造等級：+" + DataMgrs.ItemData.ShopWeaponBeatLv(WL.InGamePlayer.Thing[this.m_iUseNo].ID);
				}
			}
		}
	}

	/// <summary>
	/// Smith button handler. It builds a confirmation text and either shows a yes/no dialog whose
	/// yes runs ShoppingManager.DoBeating, or calls DoBeating directly. Shop weapons need a next
	/// level and room for item 11101, and always prompt; other items prompt only while
	/// m_bNeedOpenBeatCheck is set.
	/// </summary>
	private void OnClickBeat()
	{
		string text = string.Empty;
		bool bIsShopWeapon = this.m_bIsShopWeapon;
		if (bIsShopWeapon)
		{
			bool flag = DataMgrs.ItemData.HasNextBeatLv(WL.InGamePlayer.Thing[this.m_iUseNo].ID);
			byte b = DataMgrs.ItemData.ShopWeaponBeatLv(WL.InGamePlayer.Thing[this.m_iUseNo].ID);
			bool flag2 = !flag;
			if (flag2)
			{
				UIHandle.AC_shortMsgForm.showMsg("已達強化上限", 1f);
				return;
			}
			// FindEmpty returns 0 when no slot can take item 11101, and the player is told the bag
			// is full.
			bool flag3 = WL.GameManager.ThingManage.FindEmpty(11101) == 0;
			if (flag3)
			{
				UIHandle.AC_shortMsgForm.showMsg("物品欄已滿", 1f);
				return;
			}
			// The text asks for the current ShopWeaponBeatLv + 1 scrolls; for example, level 2
			// needs 3.
			text = string.Format("[FFFF00][{0:G}][FFFFFF]強化\n需使用[FFFF00]強化卷{1:D}張[FFFFFF]\n是否確定？", WL.InGamePlayer.Thing[this.m_iUseNo].Name, b + 1);
		}
		else
		{
			text = string.Concat(new object[]
			{
				"剩餘綠鑽:",
				WL.GameManager.ShoppingManager.SavePoint,
				"\n鍛造[FFFF00]1次[FFFFFF]消耗[FFFF00]",
				this.m_byBeatCost,
				"綠鑽[FFFFFF]\n是否確定?"
			});
		}
		UIHandle.MainForm.PopInfoClose();
		bool flag4 = !string.IsNullOrEmpty(text);
		if (flag4)
		{
			// Both paths above always produce text, so this branch always runs.
			bool flag5 = this.m_bNeedOpenBeatCheck || this.m_bIsShopWeapon;
			if (flag5)
			{
				// The dialog's cancel action is g_Func.Nothing.
				UIHandle.WarningMsgForm.showMsg(new Action(WL.GameManager.ShoppingManager.DoBeating), new Action(g_Func.Nothing), text, false);
				bool flag6 = !this.m_bIsShopWeapon;
				if (flag6)
				{
					// Only non-shop-weapon smithing clears the flag, so later such clicks in the
					// same opening go straight to DoBeating.
					this.m_bNeedOpenBeatCheck = false;
				}
			}
			else
			{
				WL.GameManager.ShoppingManager.DoBeating();
			}
		}
	}

	/// <summary>
	/// Builds the try-on preview by instantiating the Role prefab under the TryClothes panel. Sex
	/// and palette come from the player, or from the stored old ones while BodyOffId is above 0.
	/// Hair and equipment are then applied and pose, facing and draw depth fixed. m_RoleAct must be
	/// set before ResetEquip, which dresses it.
	/// </summary>
	private void CreateRole()
	{
		Cplayer inGamePlayer = WL.GameManager.HumManage.GetInGamePlayer();
		bool flag = inGamePlayer == null;
		if (!flag)
		{
			this.m_ShowRole = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Role")) as GameObject;
			bool flag2 = this.m_ShowRole != null;
			if (flag2)
			{
				this.m_ShowRole.transform.parent = this.m_Panel_TryClothes.transform;
				this.m_ShowRole.transform.localScale = Vector3.one;
				this.m_ShowRole.transform.localPosition = Vector3.zero;
				this.m_RoleAct = this.m_ShowRole.GetComponent<CRoleAction>();
				// The prefab's SprTweenPos tween is destroyed before the preview is dressed and
				// placed.
				g_Func.DestroyAndGC(this.m_RoleAct.SprTweenPos, false, false, false);
				byte b = inGamePlayer.Sex;
				rPallet rPallet = inGamePlayer.PlayerPallet;
				bool flag3 = inGamePlayer.BodyOffId > 0;
				if (flag3)
				{
					b = inGamePlayer.OldSex;
					rPallet = inGamePlayer.OldPallet;
				}
				this.m_RoleAct.SetEmotionActive(false);
				this.m_RoleAct.SetSex(b);
				this.m_RoleAct.SetHair(b, inGamePlayer.HeadStyle);
				this.ResetEquip();
				this.m_RoleAct.SetPose(E_Pose.Prepare);
				this.m_RoleAct.Direction = 5;
				this.m_RoleAct.SetMaterialChangeColor(rPallet);
				this.m_RoleAct.bUpdateDepth = false;
				UIPanel component = this.m_ShowRole.GetComponent<UIPanel>();
				bool flag4 = component != null;
				if (flag4)
				{
					component.depth = 20004;
				}
				// After being zeroed during parenting, the preview ends 282 units left of the
				// panel centre.
				this.m_ShowRole.transform.localPosition = new Vector3(-282f, 0f, 0f);
			}
		}
	}

	/// <summary>
	/// Turns exp progress into a fraction used as the bar fill and shown as a truncated whole
	/// percent: 0.456 gives '45%'.
	/// </summary>
	private void RefreshExp()
	{
		float expBarPercent = gGameRuleFunc.GetExpBarPercent(WL.InGamePlayer.Exp, WL.InGamePlayer.Lv, WL.InGamePlayer.Degree);
		bool flag = this.m_Label_Exp != null;
		if (flag)
		{
			this.m_Label_Exp.text = (int)(expBarPercent * 100f) + "%";
		}
		bool flag2 = this.m_Bar_Exp != null;
		if (flag2)
		{
			this.m_Bar_Exp.fillAmount = expBarPercent;
		}
	}

	/// <summary>
	/// The SP label reads current/max and the bar fill is current ÷ max; for example, 30 of 120
	/// gives 0.25. RefreshAddPoint may later rewrite both with a tried-on bonus.
	/// </summary>
	private void RefershSp()
	{
		bool flag = this.m_Label_Sp != null;
		if (flag)
		{
			this.m_Label_Sp.text = WL.InGamePlayer.Sp.ToString() + "/" + WL.InGamePlayer.MaxSp;
		}
		bool flag2 = this.m_Bar_Sp != null;
		if (flag2)
		{
			float fillAmount = (float)WL.InGamePlayer.Sp / (float)WL.InGamePlayer.MaxSp;
			this.m_Bar_Sp.fillAmount = fillAmount;
		}
	}

	private void RefreshHp()
	{
		bool flag = this.m_Label_Hp != null;
		if (flag)
		{
			this.m_Label_Hp.text = WL.InGamePlayer.Hp.ToString() + "/" + WL.InGamePlayer.MaxHp;
		}
		bool flag2 = this.m_Bar_Hp != null;
		if (flag2)
		{
			float fillAmount = (float)WL.InGamePlayer.Hp / (float)WL.InGamePlayer.MaxHp;
			this.m_Bar_Hp.fillAmount = fillAmount;
		}
	}

	private void RefreshGold()
	{
		bool flag = this.m_Label_Gold != null;
		if (flag)
		{
			this.m_Label_Gold.text = WL.InGamePlayer.Gold.ToString();
		}
	}

	/// <summary>
	/// When shown, refreshes bars and gold, then ResetEquip dresses the preview in worn gear again,
	/// which drops any try-on and restores plain stat labels. When hidden, closes both buy dialogs
	/// and the bag panel.
	/// </summary>
	public override void OnShowStateChange()
	{
		bool visible = this.Visible;
		if (visible)
		{
			this.RefreshExp();
			this.RefershSp();
			this.RefreshHp();
			this.RefreshGold();
			this.ResetEquip();
		}
		else
		{
			this.CancelBuy();
			this.CloseBag();
		}
	}

	/// <summary>
	/// Point-shop toggle handler. The list follows the toggle's value (UIToggle.current is the
	/// toggle whose change is being reported), then layout is refreshed.
	/// </summary>
	public void OnClickShop()
	{
		bool flag = this.m_Panel_ShopList != null;
		if (flag)
		{
			g_Func.SetGOActive(this.m_Panel_ShopList, UIToggle.current.value);
		}
		this.ResetPos();
	}

	public void OnClickBonusShop()
	{
		bool flag = this.m_Panel_BonusShopList != null;
		if (flag)
		{
			g_Func.SetGOActive(this.m_Panel_BonusShopList, UIToggle.current.value);
		}
		this.ResetPos();
	}

	/// <summary>
	/// Each tab handler acts only when its toggle turns on, so the tab turning off in a group
	/// switch does not call SetShowMenu.
	/// </summary>
	public void OnClickShowMenu1()
	{
		bool value = UIToggle.current.value;
		if (value)
		{
			this.SetShowMenu(1);
		}
	}

	public void OnClickShowMenu2()
	{
		bool value = UIToggle.current.value;
		if (value)
		{
			this.SetShowMenu(2);
		}
	}

	public void OnClickShowMenu3()
	{
		bool value = UIToggle.current.value;
		if (value)
		{
			this.SetShowMenu(3);
		}
	}

	public void OnClickShowMenu4()
	{
		bool value = UIToggle.current.value;
		if (value)
		{
			this.SetShowMenu(4);
		}
	}

	public void OnClickShowMenu5()
	{
		bool value = UIToggle.current.value;
		if (value)
		{
			this.SetShowMenu(5);
		}
	}

	public void OnClickShowMenu6()
	{
		bool value = UIToggle.current.value;
		if (value)
		{
			this.SetShowMenu(6);
		}
	}

	/// <summary>
	/// Switches to tab iShopType. For tabs 1–5 it sets the preview pose, shows that tab's rows in
	/// both lists unless the staged build is still running, reapplies float prices, lays out and
	/// clears the smithing item children. For tab 6 it releases item atlases, builds the 50-cell
	/// grid in the smithing panel and destroys all shop rows.
	/// </summary>
	public void SetShowMenu(int iShopType)
	{
		bool flag = this.m_oShow == null;
		if (!flag)
		{
			// Leaving tab 6 releases item atlases and rebuilds both lists, which were destroyed
			// when tab 6 was entered.
			bool flag2 = this.m_iCurrentShopType == 6 && this.m_iCurrentShopType != iShopType;
			if (flag2)
			{
				WL.GameManager.AtlasManager.ReleaseAllItemAtlas(false);
				this.CreateAllShopInfo();
				this.CreateAllBonusShopInfo();
			}
			this.m_iCurrentShopType = iShopType;
			UIHandle.MainForm.PopInfoClose();
			bool flag3 = this.m_Label_Explain != null;
			if (flag3)
			{
				// The explain label shows only on tab 1, and the try-on panel on every tab except
				// 6.
				g_Func.SetGOActive(this.m_Label_Explain, iShopType == 1);
			}
			bool flag4 = this.m_Panel_TryClothes != null;
			if (flag4)
			{
				g_Func.SetGOActive(this.m_Panel_TryClothes, iShopType != 6);
			}
			bool flag5 = this.m_Panel_ShopList != null;
			if (flag5)
			{
				g_Func.SetGOActive(this.m_Panel_ShopList, false);
			}
			bool flag6 = this.m_Panel_BonusShopList != null;
			if (flag6)
			{
				g_Func.SetGOActive(this.m_Panel_BonusShopList, false);
			}
			bool flag7 = this.m_Panel_smithing != null;
			if (flag7)
			{
				g_Func.SetGOActive(this.m_Panel_smithing, this.CurrentShopType == 6);
			}
			bool flag8 = iShopType != 6;
			if (flag8)
			{
				bool flag9 = this.m_RoleAct != null;
				if (flag9)
				{
					switch (iShopType)
					{
					case 1:
					case 2:
						this.m_RoleAct.SetPose(E_Pose.Stand);
						break;
					case 3:
						this.m_RoleAct.SetPose(E_Pose.Prepare);
						break;
					case 4:
					case 5:
						this.m_RoleAct.SetPose(E_Pose.Sit);
						break;
					}
				}
				// While the staged build runs, CreateShop5 applies visibility at its end from
				// m_iCurrentShopType, so the tab chosen here still takes effect.
				bool flag10 = !this.m_bIsCreating;
				if (flag10)
				{
					for (int i = 0; i < this.m_ShopMenu1.Count; i++)
					{
						g_Func.SetGOActive(this.m_ShopMenu1[i], this.m_iCurrentShopType == 1);
					}
					for (int j = 0; j < this.m_ShopMenu2.Count; j++)
					{
						g_Func.SetGOActive(this.m_ShopMenu2[j], this.m_iCurrentShopType == 2);
					}
					for (int k = 0; k < this.m_ShopMenu3.Count; k++)
					{
						g_Func.SetGOActive(this.m_ShopMenu3[k], this.m_iCurrentShopType == 3);
					}
					for (int l = 0; l < this.m_ShopMenu4.Count; l++)
					{
						g_Func.SetGOActive(this.m_ShopMenu4[l], this.m_iCurrentShopType == 4);
					}
					for (int m = 0; m < this.m_ShopMenu5.Count; m++)
					{
						g_Func.SetGOActive(this.m_ShopMenu5[m], this.m_iCurrentShopType == 5);
					}
					for (int n = 0; n < this.m_ShopMenuB1.Count; n++)
					{
						g_Func.SetGOActive(this.m_ShopMenuB1[n], this.m_iCurrentShopType == 1);
					}
					for (int num2 = 0; num2 < this.m_ShopMenuB2.Count; num2++)
					{
						g_Func.SetGOActive(this.m_ShopMenuB2[num2], this.m_iCurrentShopType == 2);
					}
					for (int num3 = 0; num3 < this.m_ShopMenuB3.Count; num3++)
					{
						g_Func.SetGOActive(this.m_ShopMenuB3[num3], this.m_iCurrentShopType == 3);
					}
					for (int num4 = 0; num4 < this.m_ShopMenuB4.Count; num4++)
					{
						g_Func.SetGOActive(this.m_ShopMenuB4[num4], this.m_iCurrentShopType == 4);
					}
					for (int num5 = 0; num5 < this.m_ShopMenuB5.Count; num5++)
					{
						g_Func.SetGOActive(this.m_ShopMenuB5[num5], this.m_iCurrentShopType == 5);
					}
					bool flag11 = this.m_Panel_ShopList != null;
					if (flag11)
					{
						g_Func.SetGOActive(this.m_Panel_ShopList, this.CurrentShopType != 6 && this.m_Toggle_Shop != null && this.m_Toggle_Shop.value);
					}
					bool flag12 = this.m_Panel_BonusShopList != null;
					if (flag12)
					{
						g_Func.SetGOActive(this.m_Panel_BonusShopList, this.CurrentShopType != 6 && this.m_Toggle_BonusShop != null && this.m_Toggle_BonusShop.value);
					}
					bool flag13 = this.m_Panel_smithing != null;
					if (flag13)
					{
						g_Func.SetGOActive(this.m_Panel_smithing, this.CurrentShopType == 6);
					}
				}
				this.CheckFloatItem();
				// Layout is deferred to Update while the form is hidden.
				bool flag14 = !this.Visible;
				if (flag14)
				{
					this.m_bNeedReposition = true;
				}
				else
				{
					this.ResetPos();
				}
				// Children of the smithing Items object are destroyed whenever a shop tab is
				// shown.
				this.ClearAllItemGrid();
			}
			else
			{
				WL.GameManager.AtlasManager.ReleaseAllItemAtlas(false);
				// Creates the 10 by 5 grid (50 cells, matching UpdateItemImage) inside the
				// smithing panel; FirstGridInitDelg wires its cell events.
				this.DoCreateGrids(this.m_Panel_smithing, new ProcOfVoid(this.FirstGridInitDelg), E_FormType.Equip, E_Itemkind.Body, 0f, 0f, 10, 5, false, true);
				this.SetGridContents();
				bool flag15 = this.m_SmithItem != null;
				if (flag15)
				{
					this.m_SmithItem.DoCorrectShowItemPic();
				}
				// All shop rows are destroyed on entering tab 6 and rebuilt on leaving it.
				this.ClearAllShopInfo();
				this.ClearAllBonusShopInfo();
			}
		}
	}

	/// <summary>
	/// Lays out both grids before resetting their scroll views, so the scroll bounds use the new
	/// row positions.
	/// </summary>
	private void ResetPos()
	{
		bool flag = this.m_Grid_ShopList != null;
		if (flag)
		{
			this.m_Grid_ShopList.Reposition();
		}
		bool flag2 = this.m_Panel_ShopList != null;
		if (flag2)
		{
			this.m_Panel_ShopList.ResetPosition();
		}
		bool flag3 = this.m_Grid_BonusShopList != null;
		if (flag3)
		{
			this.m_Grid_BonusShopList.Reposition();
		}
		bool flag4 = this.m_Panel_BonusShopList != null;
		if (flag4)
		{
			this.m_Panel_BonusShopList.ResetPosition();
		}
	}

	/// <summary>
	/// Rebuilds shop rows from ShoppingManager and selects the starting tab from ExchangeToShop.
	/// Setting a tab toggle's value to true runs that tab's OnClickShowMenu handler when the value
	/// changes, which leads to SetShowMenu. For tab 6 no rows are built, since SetShowMenu destroys
	/// them on entering that tab.
	/// </summary>
	private void SyncData()
	{
		bool flag = WL.GameManager.ShoppingManager == null;
		if (!flag)
		{
			this.ClearAllShopInfo();
			this.ClearAllBonusShopInfo();
			bool flag2 = this.ExchangeToShop == 0;
			if (flag2)
			{
				this.CreateAllShopInfo();
				this.CreateAllBonusShopInfo();
				bool flag3 = this.m_Toggle_ShopTab_1 != null;
				if (flag3)
				{
					this.m_Toggle_ShopTab_1.value = true;
				}
			}
			else
			{
				bool flag4 = this.ExchangeToShop != 6;
				if (flag4)
				{
					this.CreateAllShopInfo();
					this.CreateAllBonusShopInfo();
				}
				switch (this.ExchangeToShop)
				{
				case 1:
				{
					bool flag5 = this.m_Toggle_ShopTab_1 != null;
					if (flag5)
					{
						this.m_Toggle_ShopTab_1.value = true;
					}
					break;
				}
				case 2:
				{
					bool flag6 = this.m_Toggle_ShopTab_2 != null;
					if (flag6)
					{
						this.m_Toggle_ShopTab_2.value = true;
					}
					break;
				}
				case 3:
				{
					bool flag7 = this.m_Toggle_ShopTab_3 != null;
					if (flag7)
					{
						this.m_Toggle_ShopTab_3.value = true;
					}
					break;
				}
				case 4:
				{
					bool flag8 = this.m_Toggle_ShopTab_4 != null;
					if (flag8)
					{
						this.m_Toggle_ShopTab_4.value = true;
					}
					break;
				}
				case 5:
				{
					bool flag9 = this.m_Toggle_ShopTab_5 != null;
					if (flag9)
					{
						this.m_Toggle_ShopTab_5.value = true;
					}
					break;
				}
				case 6:
				{
					bool flag10 = this.m_Toggle_ShopTab_6 != null;
					if (flag10)
					{
						this.m_Toggle_ShopTab_6.value = true;
					}
					break;
				}
				}
			}
			// Cleared after use, so a later sync without a request opens on tab 1.
			this.ExchangeToShop = 0;
		}
	}

	/// <summary>
	/// Clones templateObj beside itself and fills one row for shopInfo. Types 1–5 are normal tabs
	/// and 6–10 bonus tabs, whose buy buttons call OnClickBuyBonusOne. No row is created for an
	/// unknown item (ID 0). The row is activated, added to its type's list and registered in the
	/// SIdx and ID lookups.
	/// </summary>
	private void SetOneShopInfo(THL_rdImgShopItemInfo shopInfo, GameObject templateObj, int iShopType)
	{
		bool flag = this.m_OneShopInfo == null;
		if (!flag)
		{
			bool flag2 = templateObj == null;
			if (!flag2)
			{
				COneItemData oneItem = DataMgrs.ItemData.GetOneItem(shopInfo.Id);
				bool flag3 = oneItem.ID == 0;
				if (!flag3)
				{
					// The clone goes under the template's parent, the same grid, and starts hidden
					// like the template until it is activated below.
					GameObject gameObject = NGUITools.AddChild(templateObj.transform.parent.gameObject, templateObj);
					bool flag4 = gameObject == null;
					if (!flag4)
					{
						// All rows of one type share the name 'ShopInfo' plus the type number.
						gameObject.name = "ShopInfo" + iShopType;
						Transform transform = gameObject.transform.FindChild("Label_name");
						bool flag5 = transform != null;
						if (flag5)
						{
							UILabel component = transform.gameObject.GetComponent<UILabel>();
							bool flag6 = component != null;
							if (flag6)
							{
								// Item_Kind 4 names show the shop quantity with '個', for example
								// 'Name(5個)'; other kinds show the item's UseCount with '次' when
								// it is above 0.
								bool flag7 = shopInfo.Item_Kind == 4;
								if (flag7)
								{
									bool flag8 = shopInfo.Quant > 0;
									if (flag8)
									{
										component.text = oneItem.Name.ToString() + "(" + shopInfo.Quant + "個)";
									}
									else
									{
										component.text = oneItem.Name.ToString();
									}
								}
								else
								{
									bool flag9 = oneItem.UseCount > 0;
									if (flag9)
									{
										component.text = oneItem.Name.ToString() + "(" + oneItem.UseCount + "次)";
									}
									else
									{
										component.text = oneItem.Name.ToString();
									}
								}
							}
						}
						transform = gameObject.transform.FindChild("Label_Word");
						bool flag10 = transform != null;
						if (flag10)
						{
							UILabel component2 = transform.gameObject.GetComponent<UILabel>();
							bool flag11 = component2 != null;
							if (flag11)
							{
								// Items with a PresentID are described by the linked item instead
								// of themselves.
								bool flag12 = oneItem.PresentID == 0;
								if (flag12)
								{
									component2.text = this.GetItemDesc(oneItem);
								}
								else
								{
									COneItemData oneItem2 = DataMgrs.ItemData.GetOneItem(oneItem.PresentID);
									component2.text = this.GetItemDesc(oneItem2);
								}
							}
						}
						UISprite uISprite = null;
						UISprite uISprite2 = null;
						UILabel uILabel = null;
						UILabel uILabel2 = null;
						transform = gameObject.transform.FindChild("Icon_Onsale");
						bool flag13 = transform != null;
						if (flag13)
						{
							uISprite = transform.gameObject.GetComponent<UISprite>();
						}
						transform = gameObject.transform.FindChild("Icon_NotThis");
						bool flag14 = transform != null;
						if (flag14)
						{
							uISprite2 = transform.gameObject.GetComponent<UISprite>();
						}
						transform = gameObject.transform.FindChild("Label_price");
						bool flag15 = transform != null;
						if (flag15)
						{
							uILabel = transform.gameObject.GetComponent<UILabel>();
						}
						transform = gameObject.transform.FindChild("Label_price2");
						bool flag16 = transform != null;
						if (flag16)
						{
							uILabel2 = transform.gameObject.GetComponent<UILabel>();
						}
						// At Rebate 100 (no discount) the second price and both sale icons are
						// hidden.
						bool flag17 = shopInfo.Rebate == 100;
						if (flag17)
						{
							bool flag18 = uILabel2 != null;
							if (flag18)
							{
								g_Func.SetGOActive(uILabel2.gameObject, false);
							}
							bool flag19 = uISprite != null;
							if (flag19)
							{
								g_Func.SetGOActive(uISprite.gameObject, false);
							}
							bool flag20 = uISprite2 != null;
							if (flag20)
							{
								g_Func.SetGOActive(uISprite2.gameObject, false);
							}
						}
						// Label_price shows the undiscounted Money; Label_price2 shows the
						// discounted price.
						uILabel.text = shopInfo.Money.ToString();
						// The discount is computed in integers before rounding. Money 250 at
						// Rebate 80 gives 250*80/100 = 200, and Money 3 at Rebate 50 gives 150/100
						// = 1. A result of 0 becomes 1, so every price is at least 1.
						int num = (int)Mathf.Round((float)(shopInfo.Money * shopInfo.Rebate / 100));
						bool flag21 = num <= 0;
						if (flag21)
						{
							num = 1;
						}
						uILabel2.text = num.ToString();
						string text = string.Empty;
						transform = gameObject.transform.FindChild("Icon_Item");
						bool flag22 = transform != null;
						if (flag22)
						{
							UISprite component3 = transform.gameObject.GetComponent<UISprite>();
							bool flag23 = component3 != null;
							if (flag23)
							{
								// The atlas name is recorded so IsInShopAtlas can report atlases
								// that shop icons use.
								component3.atlas = WL.GameManager.AtlasManager.GetAtlas_Item(component3, oneItem.BoySGID, null);
								text = "Atlas_Item_" + oneItem.BoySGID;
								bool flag24 = !this.m_ShopAtlasList.Contains(text);
								if (flag24)
								{
									this.m_ShopAtlasList.Add(text);
								}
								component3.spriteName = oneItem.BoySGID.ToString();
								component3.MakePixelPerfect();
								// Item_Kind 5 icons larger than 40 px are scaled down uniformly by
								// their longer side; for example, 80×60 gets scale 40/80 = 0.5.
								bool flag25 = shopInfo.Item_Kind == 5;
								if (flag25)
								{
									bool flag26 = component3.width > 40 || component3.height > 40;
									if (flag26)
									{
										int num2 = (component3.width > component3.height) ? component3.width : component3.height;
										float num3 = 40f / (float)num2;
										component3.transform.localScale = new Vector3(num3, num3);
									}
								}
								// Kind 41 icons become tappable and start the lucky-bag check for
								// that item; Item_Kind 1 or 2 icons become tappable and try the
								// item on the preview.
								bool flag27 = oneItem.Kind == 41;
								if (flag27)
								{
									NGUITools.AddWidgetCollider(component3.gameObject);
									UIEventTrigger uIEventTrigger = component3.gameObject.AddComponent<UIEventTrigger>();
									EventDelegate.Set(uIEventTrigger.onClick, delegate
									{
										this.OnClickBagItem(oneItem.ID);
									});
								}
								bool flag28 = shopInfo.Item_Kind == 1 || shopInfo.Item_Kind == 2;
								if (flag28)
								{
									NGUITools.AddWidgetCollider(component3.gameObject);
									UIEventTrigger uIEventTrigger2 = component3.gameObject.AddComponent<UIEventTrigger>();
									EventDelegate.Set(uIEventTrigger2.onClick, delegate
									{
										this.OnClickEquip(oneItem.ID);
									});
								}
							}
						}
						transform = gameObject.transform.FindChild("Icon_Hot");
						bool flag29 = transform != null;
						if (flag29)
						{
							UISprite component4 = transform.gameObject.GetComponent<UISprite>();
							bool flag30 = component4 != null;
							if (flag30)
							{
								// The discount badge uses the tens digit of Rebate: 80 gives
								// 'Icon_Abate_8' and 75 gives 'Icon_Abate_7'. Without a discount,
								// LogKind chooses the badge; 0 hides it, and values outside 0–4
								// keep the template sprite.
								bool flag31 = shopInfo.Rebate < 100;
								if (flag31)
								{
									component4.spriteName = "Icon_Abate_" + shopInfo.Rebate / 10;
								}
								else
								{
									switch (shopInfo.LogKind)
									{
									case 0:
										g_Func.SetGOActive(component4.gameObject, false);
										break;
									case 1:
										component4.spriteName = "Icon_New";
										break;
									case 2:
										component4.spriteName = "Icon_Hot";
										break;
									case 3:
										component4.spriteName = "Icon_Time";
										break;
									case 4:
										component4.spriteName = "Icon_SpecItem";
										break;
									}
								}
								component4.MakePixelPerfect();
							}
						}
						transform = gameObject.transform.FindChild("Btn_InCar");
						bool flag32 = transform != null;
						if (flag32)
						{
							UIButton component5 = transform.gameObject.GetComponent<UIButton>();
							bool flag33 = component5 != null;
							if (flag33)
							{
								// Types up to 5 buy through OnClickBuyOne; bonus types 6–10 buy
								// through OnClickBuyBonusOne. The lambdas capture the shopInfo
								// parameter, so each row's buttons act on their own entry.
								bool flag34 = iShopType <= 5;
								if (flag34)
								{
									EventDelegate.Set(component5.onClick, delegate
									{
										this.OnClickBuyOne(shopInfo);
									});
								}
								else
								{
									EventDelegate.Set(component5.onClick, delegate
									{
										this.OnClickBuyBonusOne(shopInfo);
									});
								}
							}
						}
						transform = gameObject.transform.FindChild("Btn_Buy_1");
						bool flag35 = transform != null;
						if (flag35)
						{
							UIButton component6 = transform.gameObject.GetComponent<UIButton>();
							bool flag36 = component6 != null;
							if (flag36)
							{
								bool flag37 = iShopType <= 5;
								if (flag37)
								{
									EventDelegate.Set(component6.onClick, delegate
									{
										this.OnClickBuyOne(shopInfo);
									});
								}
								else
								{
									EventDelegate.Set(component6.onClick, delegate
									{
										this.OnClickBuyBonusOne(shopInfo);
									});
								}
							}
						}
						transform = gameObject.transform.FindChild("Btn_Buy");
						bool flag38 = transform != null;
						if (flag38)
						{
							UIButton component7 = transform.gameObject.GetComponent<UIButton>();
							bool flag39 = component7 != null;
							if (flag39)
							{
								bool flag40 = iShopType <= 5;
								if (flag40)
								{
									EventDelegate.Set(component7.onClick, delegate
									{
										this.OnClickBuyOne(shopInfo);
									});
								}
								else
								{
									EventDelegate.Set(component7.onClick, delegate
									{
										this.OnClickBuyBonusOne(shopInfo);
									});
								}
							}
							transform = component7.transform.FindChild("Label_price");
							bool flag41 = transform != null;
							if (flag41)
							{
								UILabel component8 = transform.gameObject.GetComponent<UILabel>();
								bool flag42 = component8 != null;
								if (flag42)
								{
									// The main buy button shows the discounted price; SetFloatItem
									// may later overwrite it with a float price.
									component8.text = string.Format("{0:D} ", num);
								}
							}
						}
						transform = gameObject.transform.FindChild("Btn_Special_offer");
						bool flag43 = transform != null;
						if (flag43)
						{
							UIButton component9 = transform.gameObject.GetComponent<UIButton>();
							bool flag44 = component9 != null;
							if (flag44)
							{
								bool flag45 = iShopType <= 5;
								if (flag45)
								{
									EventDelegate.Set(component9.onClick, delegate
									{
										this.OnClickBuyOne(shopInfo);
									});
								}
								else
								{
									EventDelegate.Set(component9.onClick, delegate
									{
										this.OnClickBuyBonusOne(shopInfo);
									});
								}
							}
						}
						// Rows are activated here; SetShowMenu or CreateShop5 later hides the rows
						// of other tabs.
						g_Func.SetGOActive(gameObject, true);
						switch (iShopType)
						{
						case 1:
							this.m_ShopMenu1.Add(gameObject);
							break;
						case 2:
							this.m_ShopMenu2.Add(gameObject);
							break;
						case 3:
							this.m_ShopMenu3.Add(gameObject);
							break;
						case 4:
							this.m_ShopMenu4.Add(gameObject);
							break;
						case 5:
							this.m_ShopMenu5.Add(gameObject);
							break;
						case 6:
							this.m_ShopMenuB1.Add(gameObject);
							break;
						case 7:
							this.m_ShopMenuB2.Add(gameObject);
							break;
						case 8:
							this.m_ShopMenuB3.Add(gameObject);
							break;
						case 9:
							this.m_ShopMenuB4.Add(gameObject);
							break;
						case 10:
							this.m_ShopMenuB5.Add(gameObject);
							break;
						}
						// SIdx lookups hold tabs 2–5 in m_SidxToGameObject and tab 1 in
						// m_HotSidxToGameObject. Bonus types are not registered, so float prices
						// never reach bonus rows.
						bool flag46 = iShopType > 1 && iShopType <= 5 && !this.m_SidxToGameObject.ContainsKey(shopInfo.SIdx);
						if (flag46)
						{
							this.m_SidxToGameObject.Add(shopInfo.SIdx, gameObject);
						}
						bool flag47 = iShopType == 1 && !this.m_HotSidxToGameObject.ContainsKey(shopInfo.SIdx);
						if (flag47)
						{
							this.m_HotSidxToGameObject.Add(shopInfo.SIdx, gameObject);
						}
						// ID lookups skip Item_Kind 4 and entries that already have a float price.
						// Type 1 goes to the hot map and every higher type, bonus types included,
						// to the normal map.
						bool flag48 = shopInfo.Item_Kind != 4 && !WL.GameManager.ShoppingManager.FloatItem.ContainsKey(shopInfo.SIdx);
						if (flag48)
						{
							bool flag49 = iShopType > 1;
							if (flag49)
							{
								bool flag50 = !this.m_IDToNormalItem.ContainsKey(shopInfo.Id);
								if (flag50)
								{
									this.m_IDToNormalItem.Add(shopInfo.Id, gameObject);
								}
							}
							else
							{
								bool flag51 = iShopType == 1 && !this.m_IDToHotItem.ContainsKey(shopInfo.Id);
								if (flag51)
								{
									this.m_IDToHotItem.Add(shopInfo.Id, gameObject);
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Forgets the recorded icon atlas names and hands the tab 1–5 row lists to
	/// g_Func.DoDestoryDictObj. The SIdx and ID lookups are cleared separately, in
	/// CreateAllShopInfo.
	/// </summary>
	private void ClearAllShopInfo()
	{
		this.m_ShopAtlasList.Clear();
		g_Func.DoDestoryDictObj(this.m_ShopMenu1);
		g_Func.DoDestoryDictObj(this.m_ShopMenu2);
		g_Func.DoDestoryDictObj(this.m_ShopMenu3);
		g_Func.DoDestoryDictObj(this.m_ShopMenu4);
		g_Func.DoDestoryDictObj(this.m_ShopMenu5);
	}

	private void ClearAllBonusShopInfo()
	{
		g_Func.DoDestoryDictObj(this.m_ShopMenuB1);
		g_Func.DoDestoryDictObj(this.m_ShopMenuB2);
		g_Func.DoDestoryDictObj(this.m_ShopMenuB3);
		g_Func.DoDestoryDictObj(this.m_ShopMenuB4);
		g_Func.DoDestoryDictObj(this.m_ShopMenuB5);
	}

	/// <summary>
	/// Starts the staged build of normal rows. It clears the four lookups, schedules CreateShop1
	/// after 0.3 s with Unity's Invoke and marks the build as running. CreateShop1 through
	/// CreateShop5 each build one menu and schedule the next stage 0.1 s later, so rows appear
	/// across several frames.
	/// </summary>
	private void CreateAllShopInfo()
	{
		bool flag = WL.GameManager.ShoppingManager == null;
		if (!flag)
		{
			bool flag2 = this.m_SidxToGameObject != null;
			if (flag2)
			{
				this.m_SidxToGameObject.Clear();
			}
			bool flag3 = this.m_HotSidxToGameObject != null;
			if (flag3)
			{
				this.m_HotSidxToGameObject.Clear();
			}
			bool flag4 = this.m_IDToNormalItem != null;
			if (flag4)
			{
				this.m_IDToNormalItem.Clear();
			}
			bool flag5 = this.m_IDToHotItem != null;
			if (flag5)
			{
				this.m_IDToHotItem.Clear();
			}
			// Invoke calls methods by name, so the stage names must match these strings exactly.
			base.Invoke("CreateShop1", 0.3f);
			this.m_bIsCreating = true;
		}
	}

	/// <summary>
	/// First stage: creates the menu 1 rows, applies float prices to the rows that exist so far and
	/// lays out the grid.
	/// </summary>
	private void CreateShop1()
	{
		for (int i = 0; i < WL.GameManager.ShoppingManager.ItemMenu1.Count; i++)
		{
			THL_rdImgShopItemInfo shopInfo = WL.GameManager.ShoppingManager.ItemMenu1[i];
			this.SetOneShopInfo(shopInfo, this.m_OneShopInfo, 1);
		}
		this.CheckFloatItem();
		bool flag = this.m_Grid_ShopList != null;
		if (flag)
		{
			this.m_Grid_ShopList.Reposition();
		}
		// Each stage schedules the next one 0.1 s later.
		base.Invoke("CreateShop2", 0.1f);
	}

	private void CreateShop2()
	{
		for (int i = 0; i < WL.GameManager.ShoppingManager.ItemMenu2.Count; i++)
		{
			THL_rdImgShopItemInfo shopInfo = WL.GameManager.ShoppingManager.ItemMenu2[i];
			this.SetOneShopInfo(shopInfo, this.m_OneShopInfo, 2);
		}
		bool flag = this.m_Grid_ShopList != null;
		if (flag)
		{
			this.m_Grid_ShopList.Reposition();
		}
		base.Invoke("CreateShop3", 0.1f);
	}

	private void CreateShop3()
	{
		for (int i = 0; i < WL.GameManager.ShoppingManager.ItemMenu3.Count; i++)
		{
			THL_rdImgShopItemInfo shopInfo = WL.GameManager.ShoppingManager.ItemMenu3[i];
			this.SetOneShopInfo(shopInfo, this.m_OneShopInfo, 3);
		}
		bool flag = this.m_Grid_ShopList != null;
		if (flag)
		{
			this.m_Grid_ShopList.Reposition();
		}
		base.Invoke("CreateShop4", 0.1f);
	}

	private void CreateShop4()
	{
		for (int i = 0; i < WL.GameManager.ShoppingManager.ItemMenu4.Count; i++)
		{
			THL_rdImgShopItemInfo shopInfo = WL.GameManager.ShoppingManager.ItemMenu4[i];
			this.SetOneShopInfo(shopInfo, this.m_OneShopInfo, 4);
		}
		bool flag = this.m_Grid_ShopList != null;
		if (flag)
		{
			this.m_Grid_ShopList.Reposition();
		}
		base.Invoke("CreateShop5", 0.1f);
	}

	/// <summary>
	/// Last stage: after the menu 5 rows, sets row and panel visibility for the current tab the
	/// same way SetShowMenu does. It then lays out, or defers layout while hidden, notifies the
	/// main form and clears m_bIsCreating.
	/// </summary>
	private void CreateShop5()
	{
		for (int i = 0; i < WL.GameManager.ShoppingManager.ItemMenu5.Count; i++)
		{
			THL_rdImgShopItemInfo shopInfo = WL.GameManager.ShoppingManager.ItemMenu5[i];
			this.SetOneShopInfo(shopInfo, this.m_OneShopInfo, 5);
		}
		bool flag = this.m_Grid_ShopList != null;
		if (flag)
		{
			this.m_Grid_ShopList.Reposition();
		}
		for (int j = 0; j < this.m_ShopMenu1.Count; j++)
		{
			g_Func.SetGOActive(this.m_ShopMenu1[j], this.m_iCurrentShopType == 1);
		}
		for (int k = 0; k < this.m_ShopMenu2.Count; k++)
		{
			g_Func.SetGOActive(this.m_ShopMenu2[k], this.m_iCurrentShopType == 2);
		}
		for (int l = 0; l < this.m_ShopMenu3.Count; l++)
		{
			g_Func.SetGOActive(this.m_ShopMenu3[l], this.m_iCurrentShopType == 3);
		}
		for (int m = 0; m < this.m_ShopMenu4.Count; m++)
		{
			g_Func.SetGOActive(this.m_ShopMenu4[m], this.m_iCurrentShopType == 4);
		}
		for (int n = 0; n < this.m_ShopMenu5.Count; n++)
		{
			g_Func.SetGOActive(this.m_ShopMenu5[n], this.m_iCurrentShopType == 5);
		}
		for (int num = 0; num < this.m_ShopMenuB1.Count; num++)
		{
			g_Func.SetGOActive(this.m_ShopMenuB1[num], this.m_iCurrentShopType == 1);
		}
		for (int num2 = 0; num2 < this.m_ShopMenuB2.Count; num2++)
		{
			g_Func.SetGOActive(this.m_ShopMenuB2[num2], this.m_iCurrentShopType == 2);
		}
		for (int num3 = 0; num3 < this.m_ShopMenuB3.Count; num3++)
		{
			g_Func.SetGOActive(this.m_ShopMenuB3[num3], this.m_iCurrentShopType == 3);
		}
		for (int num4 = 0; num4 < this.m_ShopMenuB4.Count; num4++)
		{
			g_Func.SetGOActive(this.m_ShopMenuB4[num4], this.m_iCurrentShopType == 4);
		}
		for (int num5 = 0; num5 < this.m_ShopMenuB5.Count; num5++)
		{
			g_Func.SetGOActive(this.m_ShopMenuB5[num5], this.m_iCurrentShopType == 5);
		}
		bool flag2 = this.m_Panel_ShopList != null;
		if (flag2)
		{
			g_Func.SetGOActive(this.m_Panel_ShopList, this.CurrentShopType != 6 && this.m_Toggle_Shop != null && this.m_Toggle_Shop.value);
		}
		bool flag3 = this.m_Panel_BonusShopList != null;
		if (flag3)
		{
			g_Func.SetGOActive(this.m_Panel_BonusShopList, this.CurrentShopType != 6 && this.m_Toggle_BonusShop != null && this.m_Toggle_BonusShop.value);
		}
		bool flag4 = this.m_Panel_smithing != null;
		if (flag4)
		{
			g_Func.SetGOActive(this.m_Panel_smithing, this.CurrentShopType == 6);
		}
		bool flag5 = !this.Visible;
		if (flag5)
		{
			this.m_bNeedReposition = true;
		}
		else
		{
			this.ResetPos();
		}
		// The main form is notified each time a staged build finishes.
		UIHandle.MainForm.AfterSyncShopForm();
		this.m_bIsCreating = false;
	}

	/// <summary>
	/// Builds every bonus row in one call from ItemMenuB1–B5 as types 6–10, then lays out the bonus
	/// grid. It adds rows without clearing old ones; callers in this class clear first, or rely on
	/// tab 6 having destroyed them.
	/// </summary>
	private void CreateAllBonusShopInfo()
	{
		bool flag = WL.GameManager.ShoppingManager == null;
		if (!flag)
		{
			for (int i = 0; i < WL.GameManager.ShoppingManager.ItemMenuB1.Count; i++)
			{
				THL_rdImgShopItemInfo shopInfo = WL.GameManager.ShoppingManager.ItemMenuB1[i];
				this.SetOneShopInfo(shopInfo, this.m_OneBonusShopInfo, 6);
			}
			for (int j = 0; j < WL.GameManager.ShoppingManager.ItemMenuB2.Count; j++)
			{
				THL_rdImgShopItemInfo shopInfo2 = WL.GameManager.ShoppingManager.ItemMenuB2[j];
				this.SetOneShopInfo(shopInfo2, this.m_OneBonusShopInfo, 7);
			}
			for (int k = 0; k < WL.GameManager.ShoppingManager.ItemMenuB3.Count; k++)
			{
				THL_rdImgShopItemInfo shopInfo3 = WL.GameManager.ShoppingManager.ItemMenuB3[k];
				this.SetOneShopInfo(shopInfo3, this.m_OneBonusShopInfo, 8);
			}
			for (int l = 0; l < WL.GameManager.ShoppingManager.ItemMenuB4.Count; l++)
			{
				THL_rdImgShopItemInfo shopInfo4 = WL.GameManager.ShoppingManager.ItemMenuB4[l];
				this.SetOneShopInfo(shopInfo4, this.m_OneBonusShopInfo, 9);
			}
			for (int m = 0; m < WL.GameManager.ShoppingManager.ItemMenuB5.Count; m++)
			{
				THL_rdImgShopItemInfo shopInfo5 = WL.GameManager.ShoppingManager.ItemMenuB5[m];
				this.SetOneShopInfo(shopInfo5, this.m_OneBonusShopInfo, 10);
			}
			bool flag2 = this.m_Grid_BonusShopList != null;
			if (flag2)
			{
				this.m_Grid_BonusShopList.Reposition();
			}
		}
	}

	/// <summary>
	/// Rebuilds normal rows; the new rows arrive through the staged CreateShop chain after this
	/// returns.
	/// </summary>
	public void RefreshShop()
	{
		bool flag = this.m_oShow == null;
		if (!flag)
		{
			this.ClearAllShopInfo();
			this.CreateAllShopInfo();
		}
	}

	public void RefresBonusShop()
	{
		bool flag = this.m_oShow == null;
		if (!flag)
		{
			this.ClearAllBonusShopInfo();
			this.CreateAllBonusShopInfo();
		}
	}

	/// <summary>
	/// Only sends a lucky-bag version check for the item; the content panel itself is filled by
	/// OpenBag.
	/// </summary>
	private void OnClickBagItem(ushort wItemID)
	{
		WL.GameManager.LuckyBagManager.SendCheckLuckyBagVer(wItemID);
	}

	/// <summary>
	/// Fills and opens the lucky-bag panel for wItemID. Each list entry is split into item ID
	/// (÷1000) and count (%1000): 12345 gives item 12 with count 345. Zero entries and unknown
	/// items are skipped. Rows hold 7 items, capped at 5 rows: 15 entries give (15-1)/7+1 = 3, 40
	/// give 6 capped to 5, and an empty list gives (-1)/7+1 = 1, since integer division truncates
	/// toward zero. Only that row count's close button and background are shown.
	/// </summary>
	public void OpenBag(ushort wItemID)
	{
		bool flag = this.m_oShow == null;
		if (!flag)
		{
			bool flag2 = this.m_Grid_BagList == null;
			if (!flag2)
			{
				bool flag3 = this.m_OneBagItem == null;
				if (!flag3)
				{
					List<int> bagItmeList = WL.GameManager.LuckyBagManager.GetBagItmeList(wItemID);
					bool flag4 = bagItmeList == null;
					if (!flag4)
					{
						int num = (bagItmeList.Count - 1) / 7 + 1;
						bool flag5 = num > 5;
						if (flag5)
						{
							num = 5;
						}
						for (int i = 1; i <= 5; i++)
						{
							bool flag6 = this.m_Btn_CloseBag[i] != null;
							if (flag6)
							{
								g_Func.SetGOActive(this.m_Btn_CloseBag[i], i == num);
							}
							bool flag7 = this.m_BG_CloseBag[i] != null;
							if (flag7)
							{
								g_Func.SetGOActive(this.m_BG_CloseBag[i], i == num);
							}
						}
						COneItemData oneItem = DataMgrs.ItemData.GetOneItem(wItemID);
						bool flag8 = this.m_Label_BagName != null;
						if (flag8)
						{
							this.m_Label_BagName.text = oneItem.Name.ToString() + "內容一覽";
						}
						for (int j = 0; j < bagItmeList.Count; j++)
						{
							int num2 = bagItmeList[j];
							bool flag9 = num2 == 0;
							if (!flag9)
							{
								int num3 = num2 / 1000;
								int num4 = num2 % 1000;
								COneItemData oneItem2 = DataMgrs.ItemData.GetOneItem(num3);
								bool flag10 = oneItem2.ID == 0;
								if (!flag10)
								{
									GameObject gameObject = NGUITools.AddChild(this.m_Grid_BagList.gameObject, this.m_OneBagItem);
									bool flag11 = gameObject == null;
									if (!flag11)
									{
										g_Func.SetGOActive(gameObject, true);
										this.m_BagList.Add(gameObject);
										Transform transform = gameObject.transform.FindChild("Icon_Item");
										bool flag12 = transform != null;
										if (flag12)
										{
											UISprite component = transform.gameObject.GetComponent<UISprite>();
											bool flag13 = component != null;
											if (flag13)
											{
												component.atlas = WL.GameManager.AtlasManager.GetAtlas_Item(component, oneItem2.BoySGID, null);
												component.spriteName = oneItem2.BoySGID.ToString();
												component.MakePixelPerfect();
											}
										}
										transform = gameObject.transform.FindChild("Label_name");
										bool flag14 = transform != null;
										if (flag14)
										{
											UILabel component2 = transform.gameObject.GetComponent<UILabel>();
											bool flag15 = component2 != null;
											if (flag15)
											{
												component2.text = oneItem2.Name.ToString() + "X" + num4;
											}
										}
									}
								}
							}
						}
						bool flag16 = this.m_Panel_BagInside != null;
						if (flag16)
						{
							g_Func.SetGOActive(this.m_Panel_BagInside, true);
						}
						this.m_Grid_BagList.Reposition();
					}
				}
			}
		}
	}

	/// <summary>
	/// Hides the bag panel, destroys its rows and releases item atlases with the argument true.
	/// </summary>
	private void CloseBag()
	{
		bool flag = this.m_Panel_BagInside != null;
		if (flag)
		{
			g_Func.SetGOActive(this.m_Panel_BagInside, false);
		}
		g_Func.DoDestoryDictObj(this.m_BagList);
		WL.GameManager.AtlasManager.ReleaseAllItemAtlas(true);
	}

	private void OnClickShowCar()
	{
		bool flag = this.m_Panel_ShoppingCar != null;
		if (flag)
		{
			g_Func.SetGOActive(this.m_Panel_ShoppingCar, true);
		}
	}

	private void OnClickCloseCar()
	{
		bool flag = this.m_Panel_ShoppingCar != null;
		if (flag)
		{
			g_Func.SetGOActive(this.m_Panel_ShoppingCar, false);
		}
	}

	public void RefreshPoint()
	{
		bool flag = this.m_Label_ShopPoint != null;
		if (flag)
		{
			this.m_Label_ShopPoint.text = WL.GameManager.ShoppingManager.SavePoint.ToString();
		}
	}

	public void RefreshBonus()
	{
		bool flag = this.m_Label_Bonus != null;
		if (flag)
		{
			this.m_Label_Bonus.text = WL.GameManager.ShoppingManager.SaveShopBonus.ToString();
		}
	}

	/// <summary>
	/// Returns the preview to worn gear. m_ShopEquip[1..6] takes each worn equipment ID and the
	/// preview wears each slot's display ID from GetEquipShowID. RefreshAddPoint then rewrites the
	/// stat labels, which with nothing tried on show plain values. m_ShopEquip is allocated before
	/// the preview check, so RefreshAddPoint can index it even without a preview.
	/// </summary>
	private void ResetEquip()
	{
		ushort num = 0;
		bool flag = this.m_ShopEquip == null;
		if (flag)
		{
			this.m_ShopEquip = new ushort[7];
		}
		// The old sex is used while BodyOffId is above 0, as in CreateRole.
		byte b = WL.InGamePlayer.Sex;
		bool flag2 = WL.InGamePlayer.BodyOffId > 0;
		if (flag2)
		{
			b = WL.InGamePlayer.OldSex;
		}
		bool flag3 = this.m_RoleAct != null;
		if (flag3)
		{
			for (int i = 1; i <= 6; i++)
			{
				this.m_ShopEquip[i] = WL.InGamePlayer.Equip[i].ID;
				num = gGameRuleFunc.GetEquipShowID(WL.InGamePlayer, i);
				this.m_RoleAct.SetEquip(b, num);
			}
		}
		this.RefreshAddPoint();
	}

	/// <summary>
	/// Tapping a shop equipment icon toggles trying the item on. The item, or its PresentID target,
	/// must exist, have FitType up to 6, not be worn already and have AssignId 0. Tapping the same
	/// item again takes it off that slot; either way the stat labels are recomputed.
	/// </summary>
	private void OnClickEquip(ushort wItemID)
	{
		COneItemData oneItem = DataMgrs.ItemData.GetOneItem(wItemID);
		ushort num = 0;
		bool flag = oneItem.PresentID == 0;
		if (flag)
		{
			num = wItemID;
		}
		else
		{
			num = oneItem.PresentID;
		}
		oneItem = DataMgrs.ItemData.GetOneItem(num);
		bool flag2 = oneItem.ID == 0;
		if (!flag2)
		{
			// FitType above 6 falls outside the preview's equipment slots and is ignored.
			bool flag3 = (int)oneItem.FitType > 6;
			if (!flag3)
			{
				bool flag4 = WL.InGamePlayer.Equip[(int)oneItem.FitType].ID == oneItem.ID;
				if (!flag4)
				{
					bool flag5 = oneItem.AssignId != 0;
					if (!flag5)
					{
						bool flag6 = this.m_ShopEquip[(int)oneItem.FitType] != oneItem.ID;
						if (flag6)
						{
							this.m_ShopEquip[(int)oneItem.FitType] = oneItem.ID;
							this.m_RoleAct.SetEquip(WL.InGamePlayer.Sex, this.m_ShopEquip[(int)oneItem.FitType]);
							UIHandle.AC_shortMsgForm.showMsg("試穿 [" + oneItem.Name + "]", 1.5f);
						}
						else
						{
							this.m_ShopEquip[(int)oneItem.FitType] = 0;
							this.m_RoleAct.ClearEquip(oneItem.FitType);
							UIHandle.AC_shortMsgForm.showMsg("已將試穿的 [" + oneItem.Name + "] 卸下了", 1.5f);
						}
						this.RefreshAddPoint();
					}
				}
			}
		}
	}

	/// <summary>
	/// Zeroes the seven displayed bonus keys before each recount.
	/// </summary>
	private void ResetEquipValue()
	{
		this.m_EquipValue[207] = 0;
		this.m_EquipValue[208] = 0;
		this.m_EquipValue[210] = 0;
		this.m_EquipValue[211] = 0;
		this.m_EquipValue[215] = 0;
		this.m_EquipValue[216] = 0;
		this.m_EquipValue[214] = 0;
	}

	/// <summary>
	/// Recomputes tried-on bonuses. For each slot 1–6 whose shown item differs from the worn one,
	/// both attribute pairs add Value − 100 to their attribute, while values 0 and 100 add nothing.
	/// For example, attribute 210 with value 130 adds 30, so the ATK label reads 57+30 in red for
	/// base 57. Only positive totals are highlighted; zero or negative totals show the plain value
	/// in black.
	/// </summary>
	private void RefreshAddPoint()
	{
		this.ResetEquipValue();
		for (int i = 1; i <= 6; i++)
		{
			// Slots showing the worn item add nothing; bonuses come only from tried-on items.
			bool flag = this.m_ShopEquip[i] == WL.InGamePlayer.Equip[i].ID;
			if (!flag)
			{
				COneItemData oneItem = DataMgrs.ItemData.GetOneItem(this.m_ShopEquip[i]);
				bool flag2 = oneItem.ID == 0;
				if (!flag2)
				{
					for (int j = 0; j <= 1; j++)
					{
						bool flag3 = oneItem.Value[j] == 0;
						if (!flag3)
						{
							bool flag4 = oneItem.Value[j] == 100;
							if (!flag4)
							{
								int num = (int)(oneItem.Value[j] - 100);
								bool flag5 = this.m_EquipValue.ContainsKey((int)oneItem.Attribute[j]);
								if (flag5)
								{
									this.m_EquipValue[(int)oneItem.Attribute[j]] += num;
								}
								else
								{
									// An attribute outside the seven registered keys is added with
									// 0 and logged in debug builds; the display switch below has
									// no case for it.
									this.m_EquipValue.Add((int)oneItem.Attribute[j], 0);
									bool isDebug = WL.IsDebug;
									if (isDebug)
									{
										WL.DebugLog.AddWarningLog("裝備加成Type未設定: " + oneItem.Attribute[j]);
									}
								}
							}
						}
					}
				}
			}
		}
		foreach (KeyValuePair<int, int> current in this.m_EquipValue)
		{
			switch (current.Key)
			{
			case 207:
			{
				bool flag6 = current.Value > 0;
				if (flag6)
				{
					bool flag7 = this.m_Label_Hp != null;
					if (flag7)
					{
						// The MaxHp bonus (207) shows as current/raised max, with the bar filled
						// against the raised max: Hp 80, MaxHp 100 and bonus 25 give '80/125' and
						// fill 0.64.
						this.m_Label_Hp.text = string.Concat(new object[]
						{
							WL.InGamePlayer.Hp,
							"/",
							WL.InGamePlayer.MaxHp + current.Value
						});
						this.m_Label_Hp.color = Color.red;
					}
					bool flag8 = this.m_Bar_Hp != null;
					if (flag8)
					{
						this.m_Bar_Hp.fillAmount = (float)WL.InGamePlayer.Hp / (float)(WL.InGamePlayer.MaxHp + current.Value);
					}
				}
				else
				{
					bool flag9 = this.m_Label_Hp != null;
					if (flag9)
					{
						this.m_Label_Hp.text = WL.InGamePlayer.Hp.ToString() + "/" + WL.InGamePlayer.MaxHp;
						this.m_Label_Hp.color = Color.black;
					}
					bool flag10 = this.m_Bar_Hp != null;
					if (flag10)
					{
						this.m_Bar_Hp.fillAmount = (float)WL.InGamePlayer.Hp / (float)WL.InGamePlayer.MaxHp;
					}
				}
				break;
			}
			case 208:
			{
				bool flag11 = current.Value > 0;
				if (flag11)
				{
					bool flag12 = this.m_Label_Sp != null;
					if (flag12)
					{
						this.m_Label_Sp.text = string.Concat(new object[]
						{
							WL.InGamePlayer.Sp,
							"/",
							WL.InGamePlayer.MaxSp + current.Value
						});
						this.m_Label_Sp.color = Color.red;
					}
					bool flag13 = this.m_Bar_Sp != null;
					if (flag13)
					{
						this.m_Bar_Sp.fillAmount = (float)WL.InGamePlayer.Sp / (float)(WL.InGamePlayer.MaxSp + current.Value);
					}
				}
				else
				{
					bool flag14 = this.m_Label_Sp != null;
					if (flag14)
					{
						this.m_Label_Sp.text = WL.InGamePlayer.Sp.ToString() + "/" + WL.InGamePlayer.MaxSp;
						this.m_Label_Sp.color = Color.black;
					}
					bool flag15 = this.m_Bar_Sp != null;
					if (flag15)
					{
						this.m_Bar_Sp.fillAmount = (float)WL.InGamePlayer.Sp / (float)WL.InGamePlayer.MaxSp;
					}
				}
				break;
			}
			case 210:
			{
				bool flag16 = current.Value > 0;
				if (flag16)
				{
					bool flag17 = this.m_Label_Atk != null;
					if (flag17)
					{
						this.m_Label_Atk.text = WL.InGamePlayer.Atk + "+" + current.Value;
						this.m_Label_Atk.color = Color.red;
					}
				}
				else
				{
					bool flag18 = this.m_Label_Atk != null;
					if (flag18)
					{
						this.m_Label_Atk.text = WL.InGamePlayer.Atk.ToString();
						this.m_Label_Atk.color = Color.black;
					}
				}
				break;
			}
			case 211:
			{
				bool flag19 = current.Value > 0;
				if (flag19)
				{
					bool flag20 = this.m_Label_Def != null;
					if (flag20)
					{
						this.m_Label_Def.text = WL.InGamePlayer.Def + "+" + current.Value;
						this.m_Label_Def.color = Color.red;
					}
				}
				else
				{
					bool flag21 = this.m_Label_Def != null;
					if (flag21)
					{
						this.m_Label_Def.text = WL.InGamePlayer.Def.ToString();
						this.m_Label_Def.color = Color.black;
					}
				}
				break;
			}
			case 215:
			{
				bool flag22 = current.Value > 0;
				if (flag22)
				{
					bool flag23 = this.m_Label_Mat != null;
					if (flag23)
					{
						this.m_Label_Mat.text = WL.InGamePlayer.MAtk + "+" + current.Value;
						this.m_Label_Mat.color = Color.red;
					}
				}
				else
				{
					bool flag24 = this.m_Label_Mat != null;
					if (flag24)
					{
						this.m_Label_Mat.text = WL.InGamePlayer.MAtk.ToString();
						this.m_Label_Mat.color = Color.black;
					}
				}
				break;
			}
			case 216:
			{
				bool flag25 = current.Value > 0;
				if (flag25)
				{
					bool flag26 = this.m_Label_Mdf != null;
					if (flag26)
					{
						this.m_Label_Mdf.text = WL.InGamePlayer.MDef + "+" + current.Value;
						this.m_Label_Mdf.color = Color.red;
					}
				}
				else
				{
					bool flag27 = this.m_Label_Mdf != null;
					if (flag27)
					{
						this.m_Label_Mdf.text = WL.InGamePlayer.MDef.ToString();
						this.m_Label_Mdf.color = Color.black;
					}
				}
				break;
			}
			case 214:
			{
				bool flag28 = current.Value > 0;
				if (flag28)
				{
					bool flag29 = this.m_Label_Spd != null;
					if (flag29)
					{
						this.m_Label_Spd.text = WL.InGamePlayer.Spd + "+" + current.Value;
						this.m_Label_Spd.color = Color.red;
					}
				}
				else
				{
					bool flag30 = this.m_Label_Spd != null;
					if (flag30)
					{
						this.m_Label_Spd.text = WL.InGamePlayer.Spd.ToString();
						this.m_Label_Spd.color = Color.black;
					}
				}
				break;
			}
			}
		}
	}

	/// <summary>
	/// Shows cart rows 1–5 for CarList entries whose Id is not 0 and hides the rest; rows missing
	/// from the prefab are skipped.
	/// </summary>
	public void SyncCarList()
	{
		for (int i = 1; i <= 5; i++)
		{
			bool flag = this.m_CarItemList[i] == null;
			if (!flag)
			{
				// CarList is indexed 1–5, like m_CarItemList.
				bool flag2 = WL.GameManager.ShoppingManager.CarList[i].Id == 0;
				if (flag2)
				{
					g_Func.SetGOActive(this.m_CarItemList[i], false);
				}
				else
				{
					this.SetOneCarItem(WL.GameManager.ShoppingManager.CarList[i], this.m_CarItemList[i]);
					g_Func.SetGOActive(this.m_CarItemList[i], true);
				}
			}
		}
	}

	/// <summary>
	/// Fills one cart row with icon, name, description and the discounted price, computed as in
	/// SetOneShopInfo with a minimum of 1.
	/// </summary>
	private void SetOneCarItem(THL_rdImgShopItemInfo carInfo, GameObject carItemObj)
	{
		COneItemData oneItem = DataMgrs.ItemData.GetOneItem(carInfo.Id);
		bool flag = oneItem.ID == 0;
		if (!flag)
		{
			Transform transform = carItemObj.transform.FindChild("Icon_Item");
			bool flag2 = transform != null;
			if (flag2)
			{
				UISprite component = transform.gameObject.GetComponent<UISprite>();
				bool flag3 = component != null;
				if (flag3)
				{
					component.atlas = WL.GameManager.AtlasManager.GetAtlas_Item(component, oneItem.BoySGID, null);
					component.spriteName = oneItem.BoySGID.ToString();
					component.MakePixelPerfect();
				}
			}
			transform = carItemObj.transform.FindChild("Label_name");
			bool flag4 = transform != null;
			if (flag4)
			{
				UILabel component2 = transform.gameObject.GetComponent<UILabel>();
				bool flag5 = component2 != null;
				if (flag5)
				{
					component2.text = oneItem.Name.ToString();
				}
			}
			transform = carItemObj.transform.FindChild("Label_Word");
			bool flag6 = transform != null;
			if (flag6)
			{
				UILabel component3 = transform.gameObject.GetComponent<UILabel>();
				bool flag7 = component3 != null;
				if (flag7)
				{
					bool flag8 = oneItem.PresentID == 0;
					if (flag8)
					{
						component3.text = this.GetItemDesc(oneItem);
					}
					else
					{
						COneItemData oneItem2 = DataMgrs.ItemData.GetOneItem(oneItem.PresentID);
						component3.text = this.GetItemDesc(oneItem2);
					}
				}
			}
			transform = carItemObj.transform.FindChild("Label_price");
			bool flag9 = transform != null;
			if (flag9)
			{
				UILabel component4 = transform.gameObject.GetComponent<UILabel>();
				bool flag10 = component4 != null;
				if (flag10)
				{
					// Example: Money 120 at Rebate 50 gives 60; a result of 0 is shown as 1.
					int num = (int)Mathf.Round((float)(carInfo.Money * carInfo.Rebate / 100));
					bool flag11 = num <= 0;
					if (flag11)
					{
						num = 1;
					}
					component4.text = num.ToString();
				}
			}
		}
	}

	/// <summary>
	/// Opens a buy dialog for a normal shop entry: the quantity form for stackable Item_Kind 3
	/// entries, the single form otherwise. RefreshConfirmTitle first resets the quantity to 1 and
	/// fills the price.
	/// </summary>
	private void OnClickBuyOne(THL_rdImgShopItemInfo shopInfo)
	{
		bool flag = shopInfo.Id == 0;
		if (!flag)
		{
			this.m_CurrentBuyInfo = shopInfo;
			this.RefreshConfirmTitle();
			// The quantity buttons repeat this Item_Kind 3 and GetCanOverlap test, so only
			// stackable entries can change quantity.
			bool flag2 = this.m_CurrentBuyInfo.Item_Kind == 3 && DataMgrs.ItemData.GetCanOverlap(this.m_CurrentBuyInfo.Id);
			if (flag2)
			{
				g_Func.SetGOActive(this.m_Panel_CheckForm, true);
			}
			else
			{
				g_Func.SetGOActive(this.m_Panel_CheckForm_Single, true);
			}
		}
	}

	/// <summary>
	/// Bonus entries get the quantity form only when, in addition, the point-shop toggle is on;
	/// otherwise they get the single form.
	/// </summary>
	private void OnClickBuyBonusOne(THL_rdImgShopItemInfo shopInfo)
	{
		bool flag = shopInfo.Id == 0;
		if (!flag)
		{
			this.m_CurrentBuyInfo = shopInfo;
			this.RefreshConfirmTitle();
			bool flag2 = this.m_CurrentBuyInfo.Item_Kind == 3 && DataMgrs.ItemData.GetCanOverlap(this.m_CurrentBuyInfo.Id) && this.m_Toggle_Shop.value;
			if (flag2)
			{
				g_Func.SetGOActive(this.m_Panel_CheckForm, true);
			}
			else
			{
				g_Func.SetGOActive(this.m_Panel_CheckForm_Single, true);
			}
		}
	}

	/// <summary>
	/// Lowers the quantity by iNum but not below 1 (3 − 10 gives 1); only stackable Item_Kind 3
	/// entries change.
	/// </summary>
	private void DecBuyNum(int iNum)
	{
		bool flag = this.m_CurrentBuyInfo.Id == 0;
		if (!flag)
		{
			bool flag2 = this.m_CurrentBuyInfo.Item_Kind != 3;
			if (!flag2)
			{
				bool flag3 = !DataMgrs.ItemData.GetCanOverlap(this.m_CurrentBuyInfo.Id);
				if (!flag3)
				{
					this.m_iCurrentBuyCount -= iNum;
					bool flag4 = this.m_iCurrentBuyCount < 1;
					if (flag4)
					{
						this.m_iCurrentBuyCount = 1;
					}
					this.RefreshConfirmInfo();
				}
			}
		}
	}

	/// <summary>
	/// Raises the quantity by iNum, capped at 50 (45 + 10 gives 50).
	/// </summary>
	private void AddBuyNum(int iNum)
	{
		bool flag = this.m_CurrentBuyInfo.Id == 0;
		if (!flag)
		{
			bool flag2 = this.m_CurrentBuyInfo.Item_Kind != 3;
			if (!flag2)
			{
				bool flag3 = !DataMgrs.ItemData.GetCanOverlap(this.m_CurrentBuyInfo.Id);
				if (!flag3)
				{
					this.m_iCurrentBuyCount += iNum;
					bool flag4 = this.m_iCurrentBuyCount > 50;
					if (flag4)
					{
						this.m_iCurrentBuyCount = 50;
					}
					this.RefreshConfirmInfo();
				}
			}
		}
	}

	/// <summary>
	/// Shows the quantity and total. An entry with a float price takes that Money as the total
	/// whatever the quantity; otherwise the total is the discounted unit price (at least 1) times
	/// the quantity, so 200 × 3 = 600. The bonus toggle chooses the label format.
	/// </summary>
	private void RefreshConfirmInfo()
	{
		bool flag = this.m_Label_BuyNum != null;
		if (flag)
		{
			this.m_Label_BuyNum.text = this.m_iCurrentBuyCount.ToString();
		}
		string text = string.Empty;
		bool flag2 = WL.GameManager.ShoppingManager.FloatItem.ContainsKey(this.m_CurrentBuyInfo.SIdx);
		if (flag2)
		{
			// A float entry's Money is used as it is, with no discount and no quantity factor.
			this.m_iTotalMoney = (int)WL.GameManager.ShoppingManager.FloatItem[this.m_CurrentBuyInfo.SIdx].Money;
		}
		else
		{
			this.m_iTotalMoney = (int)Mathf.Round((float)(this.m_CurrentBuyInfo.Money * this.m_CurrentBuyInfo.Rebate / 100));
			bool flag3 = this.m_iTotalMoney <= 0;
			if (flag3)
			{
				this.m_iTotalMoney = 1;
			}
			this.m_iTotalMoney *= this.m_iCurrentBuyCount;
		}
		bool flag4 = this.m_Label_TotalBuyPoint != null;
		if (flag4)
		{
			bool value = this.m_Toggle_BonusShop.value;
			if (value)
			{
				text = "[FFFF37]{0:D}[FFFFFF]紅利";
			}
			else
			{
				text = "[FFFF37]{0:D}[FFFFFF]";
			}
			this.m_Label_TotalBuyPoint.text = string.Format(text, this.m_iTotalMoney);
		}
		bool flag5 = this.m_Label_TotalBuyPoint_Single != null;
		if (flag5)
		{
			bool value2 = this.m_Toggle_BonusShop.value;
			if (value2)
			{
				text = "價格 [FFFF37]{0:D}[FFFFFF] 紅利";
			}
			else
			{
				text = "[FFFF37]{0:D}[FFFFFF]";
			}
			this.m_Label_TotalBuyPoint_Single.text = string.Format(text, this.m_iTotalMoney);
		}
	}

	/// <summary>
	/// Checks and sends the purchase. When IsCanPutInHome is nonzero, the bag grid must have room
	/// for Quant × quantity, cast to byte. With the bonus toggle on, the total must not exceed
	/// SaveShopBonus; otherwise it must not exceed SavePoint. The dialogs close after a request is
	/// sent or on a point shortfall; the other failures keep them open.
	/// </summary>
	private void CofirmBuy()
	{
		bool flag = DataMgrs.ItemData.IsCanPutInHome(this.m_CurrentBuyInfo.Id) != 0;
		if (flag)
		{
			bool flag2 = UIHandle.UI_ItemForm.ItemGrid.FindInsPos(this.m_CurrentBuyInfo.Id, (byte)(this.m_CurrentBuyInfo.Quant * (ushort)this.m_iCurrentBuyCount), 0) == 0;
			if (flag2)
			{
				UIHandle.AC_shortMsgForm.showMsg("身上欄位空間不足", 1.5f);
				return;
			}
		}
		bool value = this.m_Toggle_BonusShop.value;
		if (value)
		{
			bool flag3 = (long)this.m_iTotalMoney > (long)((ulong)WL.GameManager.ShoppingManager.SaveShopBonus);
			if (flag3)
			{
				UIHandle.AC_shortMsgForm.showMsg("擁有綠鑽不足，無法交易", 1.5f);
				return;
			}
			WL.GameManager.ShoppingManager.SendBuyBonusOneItem(this.m_CurrentBuyInfo, (byte)this.m_iCurrentBuyCount);
		}
		else
		{
			bool flag4 = (long)this.m_iTotalMoney > (long)((ulong)WL.GameManager.ShoppingManager.SavePoint);
			if (flag4)
			{
				this.CancelBuy();
				bool flag5 = UIHandle.MainForm != null;
				if (flag5)
				{
					UIHandle.MainForm.PopInfoClose();
				}
				// A point shortfall closes the dialog and pop-up and opens the exchange link
				// instead of showing a message.
				UIHandle.LinkToExchange.Appear();
				return;
			}
			WL.GameManager.ShoppingManager.SendBuyOneItem(this.m_CurrentBuyInfo, (byte)this.m_iCurrentBuyCount);
		}
		g_Func.SetGOActive(this.m_Panel_CheckForm, false);
		g_Func.SetGOActive(this.m_Panel_CheckForm_Single, false);
	}

	/// <summary>
	/// Hides both confirm forms; the chosen entry stays in m_CurrentBuyInfo.
	/// </summary>
	private void CancelBuy()
	{
		g_Func.SetGOActive(this.m_Panel_CheckForm, false);
		g_Func.SetGOActive(this.m_Panel_CheckForm_Single, false);
	}

	/// <summary>
	/// Resets the quantity to 1 before refreshing the price, so the shown total starts at one unit;
	/// both dialog titles get the item name.
	/// </summary>
	private void RefreshConfirmTitle()
	{
		this.m_iCurrentBuyCount = 1;
		string name = DataMgrs.ItemData.GetName(this.m_CurrentBuyInfo.Id);
		bool flag = this.m_Label_CheckTitle != null;
		if (flag)
		{
			this.m_Label_CheckTitle.text = string.Format("請選擇購買 [FFFF37]{0:G}[FFFFFF] 數量", name);
		}
		bool flag2 = this.m_Label_CheckTitle_Single != null;
		if (flag2)
		{
			this.m_Label_CheckTitle_Single.text = string.Format("購買 [FFFF37]{0:G}[FFFFFF]", name);
		}
		this.RefreshConfirmInfo();
	}

	/// <summary>
	/// Builds a row's description. Each of the two attribute/value pairs adds a stat name and Value
	/// − 100 (120 gives '+20', 90 gives '-10'). A pair adds nothing when its value is 0 or 100, its
	/// attribute is 250, the item is 33053 or the item is a magic bottle. Abilities 113 and 119
	/// append '%' on attributes 36 and 100. Ability 137 adds a crit chance, ability 145 a seal
	/// resistance, and some item IDs fixed texts. If the result is empty, the item's Desc is used.
	/// </summary>
	private string GetItemDesc(COneItemData itemData)
	{
		string text = string.Empty;
		for (int i = 0; i <= 1; i++)
		{
			string text2 = string.Empty;
			bool flag = itemData.Value[i] == 0;
			if (flag)
			{
				continue;
			}
			bool flag2 = itemData.Value[i] == 100;
			if (flag2)
			{
				continue;
			}
			bool flag3 = itemData.ID == 33053;
			if (flag3)
			{
				continue;
			}
			bool flag4 = DataMgrs.ItemData.IsMagicBottle(itemData.ID) != 0;
			if (flag4)
			{
				continue;
			}
			// Attributes not listed leave the stat name empty, so only the signed number appears.
			switch (itemData.Attribute[i])
			{
			case 25:
				text2 = "Hp";
				break;
			case 26:
				text2 = "Sp";
				break;
			case 207:
				text2 = "MaxHp";
				break;
			case 208:
				text2 = "MaxSp";
				break;
			case 210:
				text2 = "ATK";
				break;
			case 211:
				text2 = "DEF";
				break;
			case 215:
				text2 = "MATK";
				break;
			case 216:
				text2 = "MDEF";
				break;
			case 214:
				text2 = "SPD";
				break;
			case 64:
				text2 = "友好度";
				break;
			case 36:
				text2 = "經驗值";
				break;
			case 100:
				text2 = "抗射擊力";
				break;
			case 250:
				continue;
			}
			// The sign and size come from the distance to 100; a value of exactly 100 adds no
			// number.
			if (itemData.Value[i] - 100 > 0)
			{
				text2 = text2 + '+' + ((int)(itemData.Value[i] - 100)).ToString();
			}
			else if (itemData.Value[i] - 100 < 0)
			{
				text2 = text2 + '-' + (100 - (int)itemData.Value[i]).ToString();
			}
			if (itemData.SpecialAbility == 113 && itemData.Attribute[i] == 36)
			{
				text2 += '%';
			}
			if (itemData.SpecialAbility == 119 && itemData.Attribute[i] == 100)
			{
				text2 += '%';
			}
			// The first pair ends with '、' only when the second pair's value is neither 0 nor 100;
			// the second pair is appended directly.
			if (i == 0)
			{
				bool flag5 = itemData.Value[1] != 0 && itemData.Value[1] != 100;
				if (flag5)
				{
					text = text2 + "、";
				}
				else
				{
					text = text2;
				}
			}
			else
			{
				text += text2;
			}
		}
		bool flag6 = (int)itemData.SpecialAbility == 137;
		if (flag6)
		{
			int num = 0;
			bool flag7 = itemData.Level != 0;
			if (flag7)
			{
				// For example, Level 5 gives 5 × 2 + 10 = 20, which produces '具20%爆擊可能'.
				num = (int)(itemData.Level * 2 + 10);
				bool flag8 = !string.IsNullOrEmpty(text);
				if (flag8)
				{
					text += " ,";
				}
				text += " ";
				string text3 = text;
				text = text3 + "具" + num + "%爆擊可能";
			}
		}
		bool flag9 = (int)itemData.SpecialAbility == 145;
		if (flag9)
		{
			string text2 = string.Empty;
			for (int j = 0; j <= 1; j++)
			{
				bool flag10 = itemData.Attribute[j] == 250;
				if (flag10)
				{
					bool flag11 = (int)itemData.Value[j] <= 100;
					if (!flag11)
					{
						// Uses the first attribute-250 pair with a value above 100: value 130
						// gives 30 percent.
						text2 = "具" + (itemData.Value[j] - 100) + "%抗封印效果";
						break;
					}
				}
			}
			bool flag12 = !string.IsNullOrEmpty(text);
			if (flag12)
			{
				text += ", ";
			}
			text += " ";
			text += text2;
		}
		bool flag13 = itemData.ID == 33052;
		if (flag13)
		{
			string text2 = "不可對玩家使用";
			bool flag14 = !string.IsNullOrEmpty(text);
			if (flag14)
			{
				text += ", ";
			}
			text += " ";
			text += text2;
		}
		bool flag15 = itemData.ID == 33055;
		if (flag15)
		{
			string text2 = "攻擊敵方全體，不可對玩家使用";
			bool flag16 = !string.IsNullOrEmpty(text);
			if (flag16)
			{
				text += ", ";
			}
			text += text2;
		}
		bool flag17 = itemData.ID == 33053;
		if (flag17)
		{
			string text2 = "丟向敵人使其生命值減少一半，不可對玩家使用";
			bool flag18 = !string.IsNullOrEmpty(text);
			if (flag18)
			{
				text += ", ";
			}
			text += " ";
			text += text2;
		}
		// Items with an AssignId append their Desc after the stats.
		bool flag19 = itemData.AssignId > 0;
		if (flag19)
		{
			text += string.Format("，{0:G}", itemData.Desc.ToString());
		}
		bool flag20 = string.IsNullOrEmpty(text);
		if (flag20)
		{
			text = itemData.Desc.ToString();
		}
		return text;
	}

	/// <summary>
	/// Applies float prices to existing rows. For each SIdx key in FloatItem, it updates the
	/// matching tab 1 row and tab 2–5 row through SetFloatItem. It does nothing when the window is
	/// missing or FloatItem is null or empty.
	/// </summary>
	public void CheckFloatItem()
	{
		bool flag = this.m_oShow == null;
		if (!flag)
		{
			bool flag2 = WL.GameManager.ShoppingManager.FloatItem == null;
			if (!flag2)
			{
				bool flag3 = WL.GameManager.ShoppingManager.FloatItem.Count == 0;
				if (!flag3)
				{
					// The keys are copied into an array before the loop walks them.
					ushort[] array = new ushort[WL.GameManager.ShoppingManager.FloatItem.Count];
					WL.GameManager.ShoppingManager.FloatItem.Keys.CopyTo(array, 0);
					for (int i = 0; i < array.Length; i++)
					{
						bool flag4 = this.m_SidxToGameObject.ContainsKey(array[i]);
						if (flag4)
						{
							this.SetFloatItem(WL.GameManager.ShoppingManager.FloatItem[array[i]], this.m_SidxToGameObject[array[i]]);
						}
						bool flag5 = this.m_HotSidxToGameObject.ContainsKey(array[i]);
						if (flag5)
						{
							this.SetFloatItem(WL.GameManager.ShoppingManager.FloatItem[array[i]], this.m_HotSidxToGameObject[array[i]]);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Shows a float price on a row. Both price labels get shopInfo.Money. When Money is below
	/// OriMoney, the special-offer button and badge are shown and the normal buy button hidden;
	/// otherwise the reverse. OriMoney 0 leaves the row unchanged. m_bNeedReposition is set so
	/// Update lays out on the next visible frame.
	/// </summary>
	private void SetFloatItem(THL_rdImgShopItemInfo shopInfo, GameObject shopObj)
	{
		bool flag = shopObj == null;
		if (!flag)
		{
			bool flag2 = (int)shopInfo.OriMoney == 0;
			if (!flag2)
			{
				bool flag3 = (int)shopInfo.Money < (int)shopInfo.OriMoney;
				Transform transform = shopObj.transform.FindChild("Btn_Buy");
				bool flag4 = transform != null;
				if (flag4)
				{
					UIButton component = transform.gameObject.GetComponent<UIButton>();
					transform = component.transform.FindChild("Label_price");
					bool flag5 = transform != null;
					if (flag5)
					{
						UILabel component2 = transform.gameObject.GetComponent<UILabel>();
						bool flag6 = component2 != null;
						if (flag6)
						{
							component2.text = string.Format("{0:D} ", shopInfo.Money);
						}
					}
					// The normal buy button shows only when Money is not below OriMoney.
					g_Func.SetGOActive(component.gameObject, !flag3);
				}
				transform = shopObj.transform.FindChild("Btn_Special_offer");
				bool flag7 = transform != null;
				if (flag7)
				{
					UIButton component3 = transform.gameObject.GetComponent<UIButton>();
					transform = component3.transform.FindChild("Label_price");
					bool flag8 = transform != null;
					if (flag8)
					{
						UILabel component4 = transform.gameObject.GetComponent<UILabel>();
						bool flag9 = component4 != null;
						if (flag9)
						{
							component4.text = string.Format("{0:D} ", shopInfo.Money);
						}
					}
					g_Func.SetGOActive(component3.gameObject, flag3);
				}
				transform = shopObj.transform.FindChild("Special_offer");
				bool flag10 = transform != null;
				if (flag10)
				{
					g_Func.SetGOActive(transform.gameObject, flag3);
				}
				this.m_bNeedReposition = true;
			}
		}
	}

	/// <summary>
	/// Destroys all children of the smithing panel's Items object; SetShowMenu calls it when
	/// switching to tabs 1–5.
	/// </summary>
	private void ClearAllItemGrid()
	{
		bool flag = this.m_Panel_smithItems == null;
		if (!flag)
		{
			NGUITools.DestroyChildren(this.m_Panel_smithItems.transform);
		}
	}

	/// <summary>
	/// Reports whether a shop row icon loaded the named atlas; names take the form 'Atlas_Item_'
	/// plus the item's sprite ID.
	/// </summary>
	public bool IsInShopAtlas(string strAtlasName)
	{
		bool flag = this.m_ShopAtlasList == null;
		bool result;
		if (flag)
		{
			result = false;
		}
		else
		{
			result = this.m_ShopAtlasList.Contains(strAtlasName);
		}
		return result;
	}
}
