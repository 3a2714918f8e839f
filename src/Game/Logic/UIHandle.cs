/*
 * Creates each UI form lazily as a component on its own GameObject, under one root that survives
 * scene loads. Each form is cached in a static field, so later reads return the same instance.
 * Every form made through GetForm is also added to s_tFormList, which the bulk methods walk. They
 * use it to route finished downloads to the forms that claim them, raise a touched form above
 * other visible forms, count or close the visible forms flagged mbShowOnTopOnTouch, and refresh
 * item grids. OnGameFinalize empties the list and passes the root to DestroyAndGC.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Type;
using Game.Download;
using Game.Show.UI;
using Game.Utility;
using GameClient.Function.NpcStore;

namespace Game.Logic
{
	/// <summary>
	/// 視窗的取用 : 每種視窗只有一個, 第一次取用時產生(掛在常駐的 UIHandle 物件下)
	/// </summary>
	public static class UIHandle
	{
		// 視窗放上層時的深度間隔
		private const int C_FormDepthStep = 10;

		/// <summary>
		/// Parent of every form object; it is created on the first GetForm call and marked
		/// DontDestroyOnLoad.
		/// </summary>
		private static GameObject s_oRoot = null;
		/// <summary>
		/// Every form created by GetForm, in creation order; the bulk methods below iterate it.
		/// </summary>
		private static List<CBaseForm> s_tFormList = new List<CBaseForm>();

		#region 視窗
		/// <summary>
		/// Backing fields for the lazily created forms. Each stays null until its property is first
		/// read, and remains null while WL.GameClosed is true.
		/// </summary>
		private static CShortMsgForm m_AC_shortMsgForm;
		private static CUI_ItemForm m_UI_ItemForm;
		private static CMainForm m_MainForm;
		private static CUI_PkForm m_UI_PkForm;
		private static CUI_Shop m_UI_ShopForm;
		private static CUI_HotKeyForm m_UI_HotKeyForm;
		private static CUI_FriendForm m_UI_FriendForm;
		private static CUI_TaskViewForm m_UI_TaskViewForm;
		private static CUI_GroupForm m_UI_GroupForm;
		private static CWarningMsgForm m_WarningMsgForm;
		private static CUI_SkillForm m_UI_SkillForm;
		private static CUI_DismantleForm m_DismantleForm;
		private static CUI_RepairForm m_RepairForm;
		private static CUI_PotentialEnergyForm m_PotentialEnergyForm;
		private static CUI_TrashCanForm m_TrashCanForm;
		private static TSe_TalkMsgFormPlus m_Se_TalkMsgFormPlus;
		private static CUI_BankForm m_UI_BankForm;
		private static CUI_BankGridForm m_UI_BankGridForm;
		private static CUI_MiniMapForm m_UI_MiniMapForm;
		private static CUI_LotteryForm m_LotteryForm;
		private static CUI_TrafficDesignDrawingForm m_TrafficDesignDrawingForm;
		private static CUI_ConfuseStoneForm m_ConfuseStoneForm;
		private static CUI_GuildForm m_UI_GuildForm;
		private static CUI_ComPoundForm m_UI_ComPoundForm;
		private static CUI_AutoPlayForm m_UI_AutoPlayForm;
		private static COutLineExerciseForm m_OutLineExerciseForm;
		private static CUI_SystemForm m_UI_SystemForm;
		private static CBlackMaskForm m_BlackMask;
		private static CUI_MoneyBankForm m_MoneyBankForm;
		private static CUI_Exchange m_UI_ExchangeForm;
		private static CUI_INNForm m_INNForm;
		private static CUI_StorageForm m_UI_StorageForm;
		private static CUI_Storage5in1Form.CUI_StorageGrid5Form m_UI_StorageGrid5Form;
		private static CUI_Storage5in1Form.CUI_StorageGrid10Form m_UI_StorageGrid10Form;
		private static CUI_Storage5in1Form.CUI_StorageGrid50Form m_UI_StorageGrid50Form;
		private static CUI_FightBottom m_UI_FightBottom;
		private static CUI_SaleToNpcForm m_SaleToNpcForm;
		private static CUI_TransportationForm m_UI_TransportationForm;
		private static CUI_ThrowOrDropNumForm m_UI_ThrowOrDropNumForm;
		private static CUI_PlayerListForm m_UI_PlayerListForm;
		private static CUI_ChangeHouseForm m_UI_ChangeHouseForm;
		private static CUI_ClickPlayer m_UI_ClickPlayerForm;
		private static CUI_Form_TreasureMap m_TreasureMapForm;
		private static CUI_TransferForm m_TransferForm;
		private static CUI_SewingKitForm m_SewingKitForm;
		private static CNpcStoreForm m_NpcStoreForm;
		private static CUI_GPSForm m_GPSForm;
		private static CUI_TradeItemForm m_UI_TradeItemForm;
		private static CUI_TradePetForm m_UI_TradePetForm;
		private static CUI_TradeUtensilForm m_UI_TradeUtensilForm;
		private static CUI_CareerForm m_CareerForm;
		private static CUI_BattleSkill m_BattleSkillForm;
		private static CUI_RecommendGuildForm m_UI_RecommendGuildForm;
		private static CUI_CreateGuildForm m_UI_CreateGuildForm;
		private static CUI_EmotionActionForm m_UI_EmotionActionForm;
		private static CUI_ADToShopForm m_UI_ADToShopForm;
		private static CUI_GoldForm m_UI_GoldForm;
		private static CUI_ActivityForm m_UI_ActivityForm;

		/// <summary>
		/// Each property passes its own backing field by ref, so GetForm can store the new form
		/// there. A null result means the game was closed before this form was ever created.
		/// </summary>
		public static CShortMsgForm AC_shortMsgForm { get { return GetForm(ref m_AC_shortMsgForm); } }
		public static CUI_ItemForm UI_ItemForm { get { return GetForm(ref m_UI_ItemForm); } }
		public static CMainForm MainForm { get { return GetForm(ref m_MainForm); } }
		public static CUI_PkForm UI_PkForm { get { return GetForm(ref m_UI_PkForm); } }
		public static CUI_Shop UI_ShopForm { get { return GetForm(ref m_UI_ShopForm); } }
		public static CUI_HotKeyForm UI_HotKeyForm { get { return GetForm(ref m_UI_HotKeyForm); } }
		public static CUI_FriendForm UI_FriendForm { get { return GetForm(ref m_UI_FriendForm); } }
		public static CUI_TaskViewForm UI_TaskViewForm { get { return GetForm(ref m_UI_TaskViewForm); } }
		public static CUI_GroupForm UI_GroupForm { get { return GetForm(ref m_UI_GroupForm); } }
		public static CWarningMsgForm WarningMsgForm { get { return GetForm(ref m_WarningMsgForm); } }
		public static CUI_SkillForm UI_SkillForm { get { return GetForm(ref m_UI_SkillForm); } }
		public static CUI_DismantleForm DismantleForm { get { return GetForm(ref m_DismantleForm); } }
		public static CUI_RepairForm RepairForm { get { return GetForm(ref m_RepairForm); } }
		public static CUI_PotentialEnergyForm PotentialEnergyForm { get { return GetForm(ref m_PotentialEnergyForm); } }
		public static CUI_TrashCanForm TrashCanForm { get { return GetForm(ref m_TrashCanForm); } }
		public static TSe_TalkMsgFormPlus Se_TalkMsgFormPlus { get { return GetForm(ref m_Se_TalkMsgFormPlus); } }
		public static CUI_BankForm UI_BankForm { get { return GetForm(ref m_UI_BankForm); } }
		public static CUI_BankGridForm UI_BankGridForm { get { return GetForm(ref m_UI_BankGridForm); } }
		public static CUI_MiniMapForm UI_MiniMapForm { get { return GetForm(ref m_UI_MiniMapForm); } }
		public static CUI_LotteryForm LotteryForm { get { return GetForm(ref m_LotteryForm); } }
		public static CUI_TrafficDesignDrawingForm TrafficDesignDrawingForm { get { return GetForm(ref m_TrafficDesignDrawingForm); } }
		public static CUI_ConfuseStoneForm ConfuseStoneForm { get { return GetForm(ref m_ConfuseStoneForm); } }
		public static CUI_GuildForm UI_GuildForm { get { return GetForm(ref m_UI_GuildForm); } }
		public static CUI_ComPoundForm UI_ComPoundForm { get { return GetForm(ref m_UI_ComPoundForm); } }
		public static CUI_AutoPlayForm UI_AutoPlayForm { get { return GetForm(ref m_UI_AutoPlayForm); } }
		public static COutLineExerciseForm OutLineExerciseForm { get { return GetForm(ref m_OutLineExerciseForm); } }
		public static CUI_SystemForm UI_SystemForm { get { return GetForm(ref m_UI_SystemForm); } }
		public static CBlackMaskForm BlackMask { get { return GetForm(ref m_BlackMask); } }
		public static CUI_MoneyBankForm MoneyBankForm { get { return GetForm(ref m_MoneyBankForm); } }
		public static CUI_Exchange UI_ExchangeForm { get { return GetForm(ref m_UI_ExchangeForm); } }
		// 綠鑽不足時連到儲值視窗
		public static CUI_Exchange LinkToExchange { get { return UI_ExchangeForm; } }
		public static CUI_INNForm INNForm { get { return GetForm(ref m_INNForm); } }
		public static CUI_StorageForm UI_StorageForm { get { return GetForm(ref m_UI_StorageForm); } }
		public static CUI_Storage5in1Form.CUI_StorageGrid5Form UI_StorageGrid5Form { get { return GetForm(ref m_UI_StorageGrid5Form); } }
		public static CUI_Storage5in1Form.CUI_StorageGrid10Form UI_StorageGrid10Form { get { return GetForm(ref m_UI_StorageGrid10Form); } }
		public static CUI_Storage5in1Form.CUI_StorageGrid50Form UI_StorageGrid50Form { get { return GetForm(ref m_UI_StorageGrid50Form); } }
		public static CUI_FightBottom UI_FightBottom { get { return GetForm(ref m_UI_FightBottom); } }
		public static CUI_SaleToNpcForm SaleToNpcForm { get { return GetForm(ref m_SaleToNpcForm); } }
		public static CUI_TransportationForm UI_TransportationForm { get { return GetForm(ref m_UI_TransportationForm); } }
		public static CUI_ThrowOrDropNumForm UI_ThrowOrDropNumForm { get { return GetForm(ref m_UI_ThrowOrDropNumForm); } }
		public static CUI_PlayerListForm UI_PlayerListForm { get { return GetForm(ref m_UI_PlayerListForm); } }
		public static CUI_ChangeHouseForm UI_ChangeHouseForm { get { return GetForm(ref m_UI_ChangeHouseForm); } }
		public static CUI_ClickPlayer UI_ClickPlayerForm { get { return GetForm(ref m_UI_ClickPlayerForm); } }
		public static CUI_Form_TreasureMap TreasureMapForm { get { return GetForm(ref m_TreasureMapForm); } }
		public static CUI_TransferForm TransferForm { get { return GetForm(ref m_TransferForm); } }
		public static CUI_SewingKitForm SewingKitForm { get { return GetForm(ref m_SewingKitForm); } }
		public static CNpcStoreForm NpcStoreForm { get { return GetForm(ref m_NpcStoreForm); } }
		public static CUI_GPSForm GPSForm { get { return GetForm(ref m_GPSForm); } }
		public static CUI_TradeItemForm UI_TradeItemForm { get { return GetForm(ref m_UI_TradeItemForm); } }
		public static CUI_TradePetForm UI_TradePetForm { get { return GetForm(ref m_UI_TradePetForm); } }
		public static CUI_TradeUtensilForm UI_TradeUtensilForm { get { return GetForm(ref m_UI_TradeUtensilForm); } }
		public static CUI_CareerForm CareerForm { get { return GetForm(ref m_CareerForm); } }
		public static CUI_BattleSkill BattleSkillForm { get { return GetForm(ref m_BattleSkillForm); } }
		public static CUI_RecommendGuildForm UI_RecommendGuildForm { get { return GetForm(ref m_UI_RecommendGuildForm); } }
		public static CUI_CreateGuildForm UI_CreateGuildForm { get { return GetForm(ref m_UI_CreateGuildForm); } }
		public static CUI_EmotionActionForm UI_EmotionActionForm { get { return GetForm(ref m_UI_EmotionActionForm); } }
		public static CUI_ADToShopForm UI_ADToShopForm { get { return GetForm(ref m_UI_ADToShopForm); } }
		public static CUI_GoldForm UI_GoldForm { get { return GetForm(ref m_UI_GoldForm); } }
		public static CUI_ActivityForm UI_ActivityForm { get { return GetForm(ref m_UI_ActivityForm); } }

		/// <summary>
		/// 取得視窗, 還沒有時產生
		/// </summary>
		private static T GetForm<T>(ref T cForm) where T : CBaseForm
		{
			// Once the game is closed, no new forms are made; forms that already exist are still
			// returned.
			if (cForm == null && !WL.GameClosed)
			{
				if (s_oRoot == null)
				{
					// The root is created with the first form and kept across scene loads, so
					// every form under it persists when the scene changes.
					s_oRoot = new GameObject("UIHandle");
					Object.DontDestroyOnLoad(s_oRoot);
				}
				// The object is named after the form type, for example CUI_GoldForm. It is
				// parented under the root before the component is added, so the component's Awake
				// already runs under the root.
				GameObject oForm = new GameObject(typeof(T).Name);
				oForm.transform.parent = s_oRoot.transform;
				cForm = oForm.AddComponent<T>();
				// The backing field is set just above, so each form type enters the list only
				// once.
				s_tFormList.Add(cForm);
			}
			return cForm;
		}
		#endregion

		#region 全部視窗的處理
		/// <summary>
		/// 視窗物件下載完成, 交給同名的視窗
		/// </summary>
		public static void DoOnComplete(COneDownloadRec cDownload)
		{
			if (cDownload == null)
				return;
			// Every form whose IsMyDownload accepts the file name receives the record, so more
			// than one form can handle the same download. The walk runs from the newest form to
			// the oldest.
			for (int i = s_tFormList.Count - 1; i >= 0; i--)
			{
				CBaseForm cForm = s_tFormList[i];
				if (cForm != null && cForm.IsMyDownload(cDownload.DownloadFileName))
					cForm.OnDownloadComplete(cDownload);
			}
		}

		/// <summary>
		/// 點到的視窗移到其他一般視窗之上
		/// </summary>
		public static void SetFormOnTop(string strFormName)
		{
			CBaseForm cTop = null;
			int iMaxDepth = int.MinValue;
			for (int i = 0; i < s_tFormList.Count; i++)
			{
				CBaseForm cForm = s_tFormList[i];
				// Only visible forms flagged mbShowOnTopOnTouch take part. The touched form is
				// matched by MyObjName and left out of the depth maximum.
				if (cForm == null || !cForm.Visible || !cForm.mbShowOnTopOnTouch)
					continue;
				if (cForm.MyObjName == strFormName)
				{
					cTop = cForm;
					continue;
				}
				UIPanel cPanel = cForm.FShowObj.GetComponent<UIPanel>();
				if (cPanel != null && cPanel.depth > iMaxDepth)
					iMaxDepth = cPanel.depth;
			}
			// Nothing changes if the named form is not a visible participant, or if no other
			// participant has a panel to compare against.
			if (cTop == null || iMaxDepth == int.MinValue)
				return;

			UIPanel cTopPanel = cTop.FShowObj.GetComponent<UIPanel>();
			// A form already above all others keeps its depth, so repeated touches do not keep
			// raising it; a form at equal depth still moves.
			if (cTopPanel == null || cTopPanel.depth > iMaxDepth)
				return;

			// 整個視窗的 Panel 一起往上移
			int iAdd = iMaxDepth + C_FormDepthStep - cTopPanel.depth;
			// iAdd example: if the others' highest depth is 30 and the touched form sits at 12,
			// iAdd is 30 + 10 - 12 = 28. Its root panel becomes 40, and every child panel,
			// inactive ones included, shifts by 28, keeping their order within the form.
			UIPanel[] aryPanel = cTop.FShowObj.GetComponentsInChildren<UIPanel>(true);
			for (int i = 0; i < aryPanel.Length; i++)
				aryPanel[i].depth += iAdd;
		}

		/// <summary>
		/// 目前顯示中的一般視窗數
		/// </summary>
		public static int GetCurrentAppearForm()
		{
			int iCount = 0;
			for (int i = 0; i < s_tFormList.Count; i++)
			{
				// Counts the same set of forms that SetFormOnTop and DisappearAllCanCloseForm
				// treat as ordinary forms.
				if (s_tFormList[i] != null && s_tFormList[i].mbShowOnTopOnTouch && s_tFormList[i].Visible)
					iCount++;
			}
			return iCount;
		}

		/// <summary>
		/// 關閉所有一般視窗 (換場景、戰鬥開始時)
		/// </summary>
		public static void DisappearAllCanCloseForm()
		{
			// Walks the list backward; forms without mbShowOnTopOnTouch stay open.
			for (int i = s_tFormList.Count - 1; i >= 0; i--)
			{
				CBaseForm cForm = s_tFormList[i];
				if (cForm != null && cForm.mbShowOnTopOnTouch && cForm.Visible)
					cForm.Disappear();
			}
		}

		/// <summary>
		/// 背包物品改變時更新圖示
		/// </summary>
		public static void DoUpdateThingsItemImage()
		{
			// Skipped after the game closes, when UI_ItemForm could return null. While the game
			// runs, reading the property creates the form if it does not exist yet.
			if (!WL.GameClosed)
				UI_ItemForm.UpdateItemImage();
		}

		/// <summary>
		/// 錢莊物品改變時更新圖示
		/// </summary>
		public static void DoUpdateBankThingsItemImage()
		{
			// Same guard as above; reading UI_BankGridForm may create the bank grid form on first
			// use.
			if (!WL.GameClosed)
				UI_BankGridForm.UpdateItemImage();
		}

		/// <summary>
		/// 遊戲結束 : 刪除所有視窗
		/// </summary>
		public static void OnGameFinalize()
		{
			// The list is emptied before the root goes, so bulk methods called afterwards see no
			// forms.
			s_tFormList.Clear();
			if (s_oRoot != null)
				g_Func.DestroyAndGC(s_oRoot, false, true, false);
			s_oRoot = null;
		}
		#endregion
	}
}
