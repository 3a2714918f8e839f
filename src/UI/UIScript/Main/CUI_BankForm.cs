/*
 * Runs the bank window. The player's carried items are shown in this form's own grid, and the
 * deposit slots are shown in the separate BankGrid form; LinkAllObjs builds both grids when the
 * form is created. Clicking a carried item toggles its selection in selectVal and in the shared
 * item form's icons, while deposit-slot selections live in BankGrid.BankVal. The deposit and
 * withdraw buttons turn those flags into index strings and send them through the connection.
 * Locked slots are greyed from CBankThingManage's unlock data, and clicking one starts a paid
 * unlock prompt, confirm and request.
 */
using System;
using Game.Type;
using Game.Data;
using Game.Logic;
using Game.Connect;
using UnityEngine;
using Game.Utility;


namespace Game.Show.UI
{

    public class CUI_BankForm : CUI_ItemGridForm
    {
		#region 成員物件
		private const string Form_Bank_Str = "Form_Bank";

		/// <summary>
		/// Set from FShowObj in LinkAllObjs; SetFormScale dereferences it without a null check, so
		/// it must be linked before any scale change.
		/// </summary>
		private GameObject Form_Bank = null;            /// 寄存 FORM物件 
		private UIDragObject Compo_DragObj = null;      /// 拖拉
		private Transform Tf_BankBg = null;             /// 底圖
		private UIButton Btn_Close1 = null;             /// 關閉按鈕1
		private UIButton Btn_Close2 = null;             /// 關閉按鈕2
		private UIButton Btn_ToBank = null;             /// 存入按鈕
		private UIButton Btn_ToBody = null;             /// 取出鈕
		private UIButton Btn_ScalingUp = null;          /// 縮放

		// 打開暫寄處時的 解鎖按鍵
		private UIButton Btn_Btn_ReleaseLock = null;    /// 解鎖鈕

		/************* 狀態控制相關 *****************/
		public bool DrawBtnAnimated = false;            /// 若提領按鈕被按下，則此變數會被設為true  
		/// <summary>
		/// Only set to true within this class; DoDrawThing refuses to send while either of these
		/// flags is true.
		/// </summary>
		public bool SaveBtnAnimated = false;            /// 存入按鈕

		/// <summary>
		/// Every deposit-slot icon and its BankVal selection flag are reached through this form; it
		/// is read fresh on each access.
		/// </summary>
		public CUI_BankGridForm BankGrid {
			get { return UIHandle.UI_BankGridForm; }
		}
		/************* 狀態控制相關 *****************/

		public E_BigOrSmall BorS = E_BigOrSmall.small;
		/// <summary>
		/// Index 0 is never used; loops run from 1 to CS_MaxBankDepositNum inclusive, which is why
		/// the array has one extra element.
		/// </summary>
		public bool[] selectVal = new bool[CConstanc.CS_MaxBankDepositNum + 1]; /// 1~50

		/// <summary>
		/// Gives the base grid form the player's carried items, or null when there is no in-game
		/// player.
		/// </summary>
		protected override Type.Thing.CBaseThing[] FRefThingAry {
			get {
				if (WL.InGamePlayer != null)
					return WL.InGamePlayer.Thing;
				else
					return null;
			}
		}

		/// <summary>
		/// Starting offsets for laying out this form's own item grid cells.
		/// </summary>
		public override float C_GridStartX { get { return -353.7f; } }

		public override float C_GridStartY { get { return 273.5f; } }

		public override string MyObjName { get { return Form_Bank_Str; } }

		#endregion 成員物件

		#region 初始化

		/// <summary>
		/// LinkAllObjs also builds both grids and the lock-click handlers, so it must run here,
		/// before any show, drag or click.
		/// </summary>
		public override void OnCreateDo()
		{
			// 連結物件
			LinkAllObjs();
		}

		#endregion

		#region 狀態更新
		public override void OnShowStateChange()
		{
			// Refreshes the carried-item icons before the portable-warehouse marker below is read
			// from them.
			UIHandle.UI_ItemForm.UpdateItemImage();
			g_Func.SetGOActive(Form_Bank, Visible);

            // 【暫存處】開啟時，返回原始處的 按鈕光暈暗示
            byte byOriIdx = UIHandle.UI_ItemForm.mbyPortableWarehouseIdx;
            // Index 0 means no portable-warehouse origin; only an unselected origin icon is
            // marked, so it never overwrites a SelectForm selection.
            if (byOriIdx > 0 && UIHandle.UI_ItemForm.ItemImage[byOriIdx].SelectedKind == E_SelKind.Empty)
            {
                UIHandle.UI_ItemForm.ItemImage[byOriIdx].SelectedKind = E_SelKind.PortableBankForm;
            }

            // 處理鎖定格子刷新
            FreshReleaseGrid();
		}

		/// <summary>
		/// The base updates this form's carried-item icons; the deposit grid is refreshed only when
		/// the form has a shown object.
		/// </summary>
		public override void UpdateItemImage()
		{
			// 物品欄的 物品更新
			base.UpdateItemImage();
			if (m_oShow == null)
				return;

			// 主視窗的 物品更新
			BankGrid.UpdateItemImage();
		}

		void Start()
		{
			// 因為 Bank 只有一個 不會被刪除
			m_bCloseDestroyed = true;
		}

		#endregion 狀態更新

		#region 外部呼叫
		/// <summary>
		/// Every opening starts with nothing selected on either side; BorS is not reset, so the
		/// last small or big layout is reapplied by SetFormScale.
		/// </summary>
		public override void Appear()
		{
			base.Appear();
			if (FShowObj == null)
				return;


			for (int i = 1; i <= CConstanc.CS_MaxBankDepositNum; i++)
			{
				// 先將ItemForm中的物品選取刪除掉
				if (UIHandle.UI_ItemForm.ItemImage[i].SelectedKind == E_SelKind.SelectForm)
				{
					UIHandle.UI_ItemForm.ItemImage[i].SelectedKind = E_SelKind.Empty;
				}

				// 全部清為false
				selectVal[i] = false;
			}

			for (int i = 1; i <= CConstanc.CS_MaxBankDepositNum; i++)
			{
				// 先將寄存區中的物品選取刪除掉
				if (BankGrid.ItemImage[i].SelectedKind == E_SelKind.SelectForm)
				{
					BankGrid.ItemImage[i].SelectedKind = E_SelKind.Empty;
				}

				// 全部清為false
				BankGrid.BankVal[i] = false;
			}

			SetFormScale();
		}
		#endregion

		#region 內部成員
		private void ChangeScale()
		{
			// Toggles between the two layouts; SetFormScale does the actual resizing.
			if (BorS == E_BigOrSmall.small)
				BorS = E_BigOrSmall.big;
			else
				BorS = E_BigOrSmall.small;

			SetFormScale();
		}

		private void SetFormScale()
		{
			// Small mode scales to 0.7, moves to x 130 and turns dragging off; big mode uses full
			// scale at y -90 and allows vertical-only drag with a spring.
			if (BorS == E_BigOrSmall.small)
			{
				Form_Bank.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
				Form_Bank.transform.localPosition = new Vector3(130f, 0f, Form_Bank.transform.localPosition.z);

				if (Compo_DragObj != null)
				{
					Compo_DragObj.dragEffect = UIDragObject.DragEffect.None;
					Compo_DragObj.dragMovement = new Vector3(0f, 0f, 0f);
				}
				if (Btn_ScalingUp != null)
					Btn_ScalingUp.normalSprite = "Btn_ScalingUp";
			}
			else
			{
				Form_Bank.transform.localScale = Vector3.one;
				Form_Bank.transform.localPosition = new Vector3(0f, -90f, Form_Bank.transform.localPosition.z);
				if (Compo_DragObj != null)
				{
					Compo_DragObj.dragEffect = UIDragObject.DragEffect.MomentumAndSpring;
					Compo_DragObj.dragMovement = new Vector3(0f, 1f, 0f);
				}
				if (Btn_ScalingUp != null)
					Btn_ScalingUp.normalSprite = "Btn_ScalingDown";
			}
		}

		/// <summary>
		/// 隱藏本視窗
		/// </summary>
		override public void Disappear()
		{
			// Without a shown object there is nothing to hide or deselect.
			if (m_oShow == null)
				return;

			// Visible is read before base.Disappear runs, so the server-event flag is reset only
			// when the window was open.
			if (Visible == true)
			{
				WL.GameManager.EventManage.IsCanAskServerEvent = true;
			}

			// 這段是 解除移到寄存區的小圖 被點擊的高亮度顯示
			if (null != BankGrid)
			{
				// Turns off the highlight on every deposit icon before the base hides the form.
				for (int i = 1; i <= CConstanc.CS_MaxBankDepositNum; i++)
				{
					if (null != BankGrid.ItemImage[i])
					{
						BankGrid.ItemImage[i].DoSwitchSelectionShow(false);
					}
				}
			}

			base.Disappear();

			// 解除物品欄的選中
			for (int i = 1; i <= CConstanc.CS_MaxBankDepositNum; i++)
			{

				// 先將ItemForm中的物品選取刪除掉
				if (UIHandle.UI_ItemForm.ItemImage[i].SelectedKind == E_SelKind.SelectForm)
				{
					UIHandle.UI_ItemForm.ItemImage[i].SelectedKind = E_SelKind.Empty;
				}

				// 全部清為false
				selectVal[i] = false;
			}

			// 解除寄存處的選中
			if (null != BankGrid)
			{
				for (int i = 1; i <= CConstanc.CS_MaxBankDepositNum; i++)
				{
					//先將寄存區中的物品選取刪除掉
					if (BankGrid.ItemImage[i].SelectedKind == E_SelKind.SelectForm)
					{
						BankGrid.ItemImage[i].SelectedKind = E_SelKind.Empty;
					}

					//全部清為false
					BankGrid.BankVal[i] = false;
				}
			}

			//Qurey是否要隱藏 PopInfo
			CMainForm.Instance.ShowPopItemInfo(false, null, E_PopInfoShowkind.None, true);

			// 【暫存處】關閉時，返回原始處的 按鈕光暈暗示
			byte byOriIdx = UIHandle.UI_ItemForm.mbyPortableWarehouseIdx;
			// Undoes the marker set in OnShowStateChange; resetting the index to 0 lets a new
			// portable-warehouse session be started.
			if (byOriIdx > 0 && UIHandle.UI_ItemForm.ItemImage[byOriIdx].SelectedKind == E_SelKind.PortableBankForm)
			{
				UIHandle.UI_ItemForm.ItemImage[byOriIdx].SelectedKind = E_SelKind.Empty;

				// 恢復暫寄處的產生條件
				UIHandle.UI_ItemForm.mbyPortableWarehouseIdx = 0;
			}
		}

		/// <summary>
		/// Passed to DoCreateGrids as the setup callback for this form's grid. Handlers are bound
		/// by method name string, so renaming SelectItem, onDragEnd or OnDragBegin silently breaks
		/// these bindings.
		/// </summary>
		void FirstGridInitDelg()
		{
			UIEventTrigger tCompo_UIEventTrigger = go_ItemGrid.GetComponent<UIEventTrigger>();
			if (tCompo_UIEventTrigger != null)
			{
                // 左鍵點擊一下
                EventDelegate tCallback = new EventDelegate(this, "SelectItem");
                tCallback.parameters[0] = new EventDelegate.Parameter(go_ItemGrid,
                    "gameObject");
                tCompo_UIEventTrigger.onClick.Add(tCallback);

				// drag結束
				tCallback = new EventDelegate(this, "onDragEnd");
				tCallback.parameters[0] = new EventDelegate.Parameter(go_ItemGrid,
					"gameObject");
				tCompo_UIEventTrigger.onDragEnd.Add(tCallback);

				// drag開始
				tCallback = new EventDelegate(this, "OnDragBegin");
				tCallback.parameters[0] = new EventDelegate.Parameter(go_ItemGrid,
					"gameObject");
				tCompo_UIEventTrigger.onDragStart.Add(tCallback);
			}

			// 加入群組
			ItemImage[1].GroupedToggle.group = 103;
		}

		/// <summary>
		/// 連結所有物件
		/// </summary>		
		void LinkAllObjs()
		{
			// Without the shown object, no fields, buttons or grids are set up.
			if (FShowObj == null)
				return;

			Form_Bank = FShowObj;
			Form_Bank.transform.localPosition = Vector3.zero;
			Compo_DragObj = Form_Bank.GetComponent<UIDragObject>();

			// All buttons are looked up by child name under Bg_Bank; a missing child just leaves
			// that button unwired.
			Transform tTf_Find = Form_Bank.transform.Find("Bg_Bank");
			if (tTf_Find != null)
			{
				Tf_BankBg = tTf_Find;

				#region Close
				// 關閉視窗按鈕1
				
				tTf_Find = Tf_BankBg.Find("Btn_Close1");
				if (tTf_Find != null)
				{
					Btn_Close1 = tTf_Find.GetComponent<UIButton>();
					if (Btn_Close1 != null)
					{
						// Both close buttons call Disappear, the same path that clears every
						// selection.
						Btn_Close1.onClick.Add(new EventDelegate(this,
							"Disappear"));
					}
				}

				// 關閉視窗按鈕2
				tTf_Find = Tf_BankBg.Find("Btn_Close2");
				if (tTf_Find != null)
				{
					Btn_Close2 = tTf_Find.GetComponent<UIButton>();
					if (Btn_Close2 != null)
					{
						Btn_Close2.onClick.Add(new EventDelegate(this,
							"Disappear"));
					}
				}
				#endregion Close

				#region To
				// 存入鈕
				tTf_Find = Tf_BankBg.Find("Btn_ToBank");
				if (tTf_Find != null)
				{
					Btn_ToBank = tTf_Find.GetComponent<UIButton>();
					if (Btn_ToBank != null)
					{
						Btn_ToBank.onClick.Add(new EventDelegate(this,
							"DoSaveThing"));
					}
				}

				// 取出鈕
				tTf_Find = Tf_BankBg.Find("Btn_ToBody");
				if (tTf_Find != null)
				{
					Btn_ToBody = tTf_Find.GetComponent<UIButton>();
					if (Btn_ToBody != null)
					{
						Btn_ToBody.onClick.Add(new EventDelegate(this,
							"DoDrawThing"));
					}
				}
				#endregion To

				// 解鎖鈕
				Btn_Btn_ReleaseLock = g_Func.GetChildComponent<UIButton>(Tf_BankBg.gameObject, "Btn_ReleaseLock");
				if (Btn_Btn_ReleaseLock != null)
				{
					Btn_Btn_ReleaseLock.onClick.Add(new EventDelegate(this, "CheckReleaseLock"));
				}


				// 縮放鈕
				tTf_Find = Tf_BankBg.Find("Btn_Scaling");
				if (tTf_Find != null)
				{
					Btn_ScalingUp = tTf_Find.GetComponent<UIButton>();
					if (Btn_ScalingUp != null)
					{
						Btn_ScalingUp.onClick.Add(new EventDelegate(this, "ChangeScale"));
					}
				}
			}

			//創造裝備欄的grid
			DoCreateGrids(Form_Bank, new ProcOfVoid(FirstGridInitDelg), E_FormType.BankAbove,
				E_Itemkind.Body, 0f, 0f, 10, 5, false, true);

			//創造寄存區的grid
			BankGrid.DoCreateGrids(Form_Bank, new ProcOfVoid(BankGrid.FirstGridInitDelg), E_FormType.BankDown,
				E_Itemkind.Bank, 0f, 0f, 10, 5, false, true);


			// 創造詢問解鎖暫寄處的格子事件
			CreateAskReleaseLockGrid();

			//form外觀設置
			SetFormScale();
		}

        private void CreateAskReleaseLockGrid()
        {
            // 訊息類
            UIEventTrigger tCompo_UIEventTrigger;
            EventDelegate tCallback;

            // 為所有未開啓的 按鈕 加上事件
            for (int i = 1; i < BankGrid.ItemImage.Length; i++)
            {
                if (null == BankGrid.ItemImage[i])
                {
                    continue;
                }


                if (null == BankGrid.ItemImage[i].mGrayLockPic)
                {
                    continue;
                }

                // 點擊不開啓格子的圖示，詢問是否要使用解鎖券，並開啓該格
                tCompo_UIEventTrigger = BankGrid.ItemImage[i].mGrayLockPic.GetComponent<UIEventTrigger>();
                // 如果找不到監聽組件
                if (null == tCompo_UIEventTrigger)
                {
                    // 則創建一個組件 並加入
                    tCompo_UIEventTrigger = BankGrid.ItemImage[i].mGrayLockPic.gameObject.AddComponent<UIEventTrigger>();
                }

                // 如果組件存在
                if (null != tCompo_UIEventTrigger)
                {
                    // 加入委託
                    tCallback = new EventDelegate(this, "AskReleaseLockGrid");
                    // Each delegate carries its own slot number, which AskReleaseLockGrid receives
                    // as iNo.
                    tCallback.parameters[0].value = i;
                    tCompo_UIEventTrigger.onClick.Add(tCallback);
                }


            }
        }

        /// <summary>
        /// Runs when a gray lock picture is clicked. Example: with 25 valid slots, clicking slot 30
        /// opens the unlock prompt, while clicking slot 20 does nothing because that slot is
        /// already open.
        /// </summary>
        private void AskReleaseLockGrid(int iNo)
        {
            // 防範惡意呼叫
            if (iNo <= 0 || iNo >= BankGrid.ItemImage.Length)
            {
                return;
            }

            // 取得目前最大解鎖格子
            int iMaxGrid = CBankThingManage.GetMaxValidGridIdx();
            if (iNo <= iMaxGrid)
            {
                return;
            }

            CheckReleaseLock();
        }


		/// <summary>
		/// 點選倉庫
		/// </summary>
		void SelectItem(GameObject go_itemGridIdx)
		{
			// The grid object's name is its slot number; a name that is not an integer is logged
			// and ignored.
			if (FShowObj == null)
				return;
			Cplayer tCPlayer = WL.InGamePlayer;
			string tNo = go_itemGridIdx.name;
			int iNo;
			bool tbol_TryParse = int.TryParse(tNo, out iNo);
			if (!tbol_TryParse)
			{
				WL.DebugLog.AddLog("無效索引值");
				return;
			}

			// Clicks on an empty carried slot do nothing, not even show item info.
			if (UIHandle.UI_ItemForm.ItemImage[iNo].ID == 0)
				return;

			//Open 詳細訊息
			if (BorS == E_BigOrSmall.small)
			{
				CMainForm.Instance.ShowPopItemInfo(true,
												   ItemImage[iNo],
												   E_PopInfoShowkind.BankSmall,
												   false);
			}
			else
			{
				//索引 <= 25 舖棋盤式不同 
				if (iNo <= (CConstanc.CS_MaxBankDepositNum / 2))
					CMainForm.Instance.ShowPopItemInfo(true,
													   ItemImage[iNo],
													   E_PopInfoShowkind.BankBig,
													   true);
				else
					CMainForm.Instance.ShowPopItemInfo(true,
													   ItemImage[iNo],
													   E_PopInfoShowkind.BankBig,
													   false);
			}

			//添加禁止存放銀行的道具判斷
			if ((DataMgrs.ItemData.GetOneItem(UIHandle.UI_ItemForm.ItemImage[iNo].ID).Restrict & 32) == 32)
			{
				UIHandle.AC_shortMsgForm.showMsg("此物品不得存放", 2f);
				return;
			}

			//如果上裝備鎖住中
			if (tCPlayer.Thing[iNo].isUsed != 0)
			{
				UIHandle.AC_shortMsgForm.showMsg("請先將東西收起來，才可以存入！", 2f);
				return;
			}
			if (tCPlayer.Thing[iNo].ID == 39111)
			{
				UIHandle.AC_shortMsgForm.showMsg("此物品不得存放", 2f);
				return;
			}

			//在物品欄停止使用的時候
			//失敗的話 會自動顯示錯誤原因
			if (WL.GameManager.ThingManage.IsClientLockCheck(iNo, true, 5) != 0)
				return;

			if (!WL.GameManager.ThingManage.ThingIsIdle(iNo))
			{UIHandle.AC_shortMsgForm.showMsg("物品鎖定中,無法執行操作", 2f);return;}

			// 如果要儲存的話，要先選中該物品
			if (UIHandle.UI_ItemForm.ItemImage[iNo].SelectedKind == E_SelKind.Empty)
			{
				UIHandle.UI_ItemForm.ItemImage[iNo].SelectedKind = E_SelKind.SelectForm;
				selectVal[iNo] = true;
			}
			else if (UIHandle.UI_ItemForm.ItemImage[iNo].SelectedKind == E_SelKind.SelectForm)
			{
				UIHandle.UI_ItemForm.ItemImage[iNo].SelectedKind = E_SelKind.Empty;
				selectVal[iNo] = false;
			}
		}


		/// <summary>
		/// 拖曳開始
		/// </summary>
		/// <param name="go"></param>
		void OnDragBegin(GameObject go)
		{
			// Makes the dragged icon match the current layout scale, 0.7 in small mode and 1 in
			// big mode, before the base drag starts.
			CustomDragDropItem tCustomDragDropItem = go.GetComponent<CustomDragDropItem>();
			if (tCustomDragDropItem != null)
				if (BorS == E_BigOrSmall.small)
					tCustomDragDropItem.m_fScale = 0.7f;
				else
					tCustomDragDropItem.m_fScale = 1f;
			onDragStart(go);
		}

		/// <summary>
		/// 滑鼠拖曳驅動此
		/// </summary>
		/// <param name="go_itemGridIdx"></param>
		/// <param name="TargetItem"></param>
		protected override void onDragEnd(GameObject go_itemGridIdx,
			CustomDragDropItem TargetItem = null)
		{
			// Any target item passed in is dropped; the base always receives null.
			base.onDragEnd(go_itemGridIdx, null);

			//公佈事件
			OnShowStateChange();
		}


		/// <summary>
		/// Checks a drop of carried slot bySIdx onto deposit slot byDIdx and sends the request only
		/// if every check passes. The source is resolved through its head index, because a
		/// multi-cell item is stored at its head cell.
		/// </summary>
		public void SendBagDropToBank(byte bySIdx, byte byDIdx)
		{
			Cplayer InGameRole = WL.InGamePlayer as Cplayer;

			byte tbyIdx = 0;

			CTRE_ItemGrid tItemGrid = UIHandle.UI_ItemForm.ItemGrid;

			// 防範
			if (bySIdx < 1 ||  bySIdx > CConstanc.CS_MaxBankDepositNum)
				{return;}

			// 檢查目標格
			if (!CBankThingManage.CheckCanPut(byDIdx))
				{return;}


			//來源為空
			if (tItemGrid.ItemInfoAry[bySIdx].HeadIdx == 0)
				{return;}

			// 如果來源格子內沒物品
			if (tItemGrid.ItemInfoAry[tItemGrid.ItemInfoAry[bySIdx].HeadIdx].Id == 0)
				{return;}


			// When the target slot's head has no icon, none of the checks below run and the
			// request is sent.
			if (UIHandle.UI_BankGridForm.ItemImage[InGameRole.BankThing[byDIdx].HeadIdx] != null)
			{
				//圖示中索引的東西跟自己的物品資訊種類不同
				if (UIHandle.UI_BankGridForm.ItemImage[InGameRole.BankThing[byDIdx].HeadIdx].ID > 0 &&
					UIHandle.UI_BankGridForm.ItemImage[InGameRole.BankThing[byDIdx].HeadIdx].ID !=
					tItemGrid.ItemInfoAry[tItemGrid.ItemInfoAry[bySIdx].HeadIdx].Id)
				{
					return;
				}
				//圖示中index的東西跟自己的物品資訊相同，但不能重疊
				if (UIHandle.UI_BankGridForm.ItemImage[InGameRole.BankThing[byDIdx].HeadIdx].ID ==
					tItemGrid.ItemInfoAry[tItemGrid.ItemInfoAry[bySIdx].HeadIdx].Id &&
					!DataMgrs.ItemData.GetCanOverlap(
						tItemGrid.ItemInfoAry[tItemGrid.ItemInfoAry[bySIdx].HeadIdx].Id))
				{
					return;
				}
				//圖示中index的東西跟自己的物品資訊相同，且可以重疊
				if (UIHandle.UI_BankGridForm.ItemImage[InGameRole.BankThing[byDIdx].HeadIdx].ID ==
							tItemGrid.ItemInfoAry[tItemGrid.ItemInfoAry[bySIdx].HeadIdx].Id &&
							DataMgrs.ItemData.GetCanOverlap(
										tItemGrid.ItemInfoAry[tItemGrid.ItemInfoAry[bySIdx].HeadIdx].Id))
				{
					// Room left in a stack, taking 50 as its size. Example: a stack of 30 leaves
					// 20 and the request is sent; a stack of 50 gives 0 and the drop is refused.
					tbyIdx = (byte)(50 -
								  UIHandle.UI_BankGridForm.ItemImage[
										InGameRole.BankThing[byDIdx].HeadIdx].number);
					if (tbyIdx == 0)
					{
						return;
					}
				}

				//目標格為空時，確認空間是否足夠
				else if 
				(
					!CheckSpace3(byDIdx, bySIdx)
				)
				{return;}
			}
			WL.GameManager.FConnect.SedMessage(30, 4, CBaseConnect.ByteToChar(byDIdx) + CBaseConnect.ByteToChar(bySIdx));
		}

		/// <summary>
		/// 確認空間是否足夠足夠(以被選物品的單一格位子為準)
		/// </summary>
		public bool CheckSpace3(byte byDIdx, byte bySIdx)
		{
			Rect rectPos;
			
			TPoint tSize;
			byte byNo = 0;
			Cplayer InGameRole = WL.InGamePlayer as Cplayer;

			CTRE_ItemGrid tItemGrid = UIHandle.UI_ItemForm.ItemGrid;

			// Reads the item ID through the source's head index, as SendBagDropToBank does.
			ushort itemid = tItemGrid.ItemInfoAry[tItemGrid.ItemInfoAry[bySIdx].HeadIdx].Id;

			//確認是非為空的道具
			if (itemid == 0)
			{return false;}

			//若指標過低
			if (byDIdx <= 0)
			{
				return false;
			}

			//若指標過高
			if (byDIdx > CConstanc.CS_MaxBankDepositNum)
			{
				return false;
			}

			tSize = CTRE_ItemGrid.GetItemSize(itemid);
			// The returned rect holds inclusive bounds: x to width are columns and y to height are
			// rows, not a size.
			rectPos = BankGrid.ItemGrid.GetItemGridArea(byDIdx, tSize);

			// Columns must stay within 1..5 and rows within 0..9, or the item would leave the
			// grid.
			if (rectPos.x < 1f)
			{
				return false;
			}
			else if (rectPos.width > 5f)
			{
				return false;
			}

			if (rectPos.y < 0f)
			{
				return false;
			}
			else if (rectPos.height > 9f)
			{
				return false;
			}

			for (int i = (int)rectPos.x; i <= (int)rectPos.width; i++)
			{
				for (int j = (int)rectPos.y; j <= (int)rectPos.height; j++)
				{
					// Five cells per row. Example: column 2, row 1 gives slot 7; any occupied
					// covered cell rejects the drop.
					byNo = (byte)(i + 5 * j);
					if (InGameRole.BankThing[byNo].HeadIdx != 0)
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// 儲物
		/// </summary>
		private void DoSaveThing()
		{
			string sendStr = String.Empty;
			int totalCount = 0;
			int availCount = 0;
			int maxAvailCount = 0;

			Cplayer InGameRole = WL.InGamePlayer as Cplayer;

			// 轉換為字元
			for (int i = 1; i <= CConstanc.CS_MaxBankDepositNum; i++)
			{
				if (selectVal[i])
				{
					sendStr += CBaseConnect.ByteToChar((byte)i);
					totalCount++;
				}
			}

			// The free-space count runs only while fewer than 9 unlocks are done, the same limit
			// CheckReleaseLock treats as fully unlocked.
			if (CBankThingManage.mbyCurrentReleaseLockCount < 9)
			{
				maxAvailCount = CBankThingManage.GetMaxValidGridIdx();

				// 計算可用格子數
				for (int i = 1; i <= maxAvailCount; i++)
				{
					// A deposit slot counts as free when its ID is 0 and its index is no higher
					// than the last valid slot. Example: 3 items selected with 2 free slots shows
					// the full warning.
					if (null != InGameRole &&
						null != InGameRole.BankThing[i] &&
						InGameRole.BankThing[i].ID == 0)
					{
						availCount++;
					}
				}

				if (totalCount > availCount)
				{
					// 【寄存空間已滿】
					UIHandle.AC_shortMsgForm.showMsg(
						"寄存空間已滿，請擴充空間",
						2f);
				}

			}

			// The full warning does not stop the send; any non-empty selection is still sent.
			if( String.IsNullOrEmpty(sendStr)==false )
			{
				SaveBtnAnimated = true;
				WL.GameManager.FConnect.SedMessage(30, 2, sendStr);
			}
			else
			{UIHandle.AC_shortMsgForm.showMsg("請在上方選擇想要儲存的物品", 2f);}

			//檢查看看是否要關掉PopInfo
			CMainForm.Instance.ShowPopItemInfo(false, null, E_PopInfoShowkind.None, true);
		}

		/// <summary>
		/// 提領
		/// </summary>
		private void DoDrawThing()
		{
			string sendStr = string.Empty;

			//只有按下就閃幾下 請勿連續點擊
			if (DrawBtnAnimated || SaveBtnAnimated)
				return;

			for (int i = 1; i <= CConstanc.CS_MaxBankDepositNum; i++)
			{
				// Selections come from the deposit grid's BankVal flags, which its own clicks set.
				if (BankGrid.BankVal[i])
				{
					sendStr += CBaseConnect.ByteToChar((byte)i);
				}
			}
			if (String.IsNullOrEmpty(sendStr) == false)
			{
				DrawBtnAnimated = true;
				WL.GameManager.FConnect.SedMessage(30, 1, sendStr);
			}
			else
			{UIHandle.AC_shortMsgForm.showMsg("請在下方選擇想要提領的物品", 2f);}


			//檢查看看是否要關掉PopInfo
			CMainForm.Instance.ShowPopItemInfo(false, null, E_PopInfoShowkind.None, true);
		}

        private void CheckReleaseLock()
        {
            // A pending unlock request blocks new prompts; DoReleaseLock sets this flag.
            if (CBankThingManage.mbCheckReleaseLockBankGrid)
            {
                UIHandle.AC_shortMsgForm.showMsg("請勿連續發送", 1f);
                return;
            }

            if (CBankThingManage.mbyCurrentReleaseLockCount >= 9)
            {
                UIHandle.AC_shortMsgForm.showMsg("已經全部解鎖完畢", 1f);
                return;
            }

            int iCost = CBankThingManage.CalcReleaseLockCost();


            // Confirming runs DoReleaseLock; cancelling runs DoNothing, so the prompt simply
            // closes.
            UIHandle.WarningMsgForm.showMsg(DoReleaseLock, DoNothing, string.Format("消耗 {0:D} 綠鑽\n擴充 5 道具寄存空間\n是否確定?",
                                                                                    iCost));
        }

        private void DoReleaseLock()
        {
            // Rechecked because the flag may have been set while the prompt was open.
            if (CBankThingManage.mbCheckReleaseLockBankGrid)
            {
                return;
            }


            int iCost = CBankThingManage.CalcReleaseLockCost();
            // 檢查最新儲值資料
            if (iCost > WL.GameManager.ShoppingManager.SavePoint)
            {
                UIHandle.LinkToExchange.Appear();
                return;
            }


            // The flag is set before sending, so repeated confirms are blocked while the request
            // is pending.
            CBankThingManage.mbCheckReleaseLockBankGrid = true;

            WL.GameManager.FConnect.SedMessage(30, 11, string.Empty);
        }

        private void DoNothing()
        {
            // 無動作
        }

        public void FreshReleaseGrid()
        {
            if (BankGrid == null)
            {return;}
            
            if (BankGrid.ItemImage == null)
            {return;}

            // 取得目前解鎖的最大格子
            // 未解鎖的格子要顯示為灰
            int iMaxGrid = CBankThingManage.GetMaxValidGridIdx();
            bool bGray = false;

            // Slots above the last valid index show the gray lock. Example: with 30 valid slots,
            // slots 31 and up are greyed.
            for (int i = 1; i <= CConstanc.CS_MaxBankDepositNum; i++)
            {
                if (null == BankGrid.ItemImage[i])
                {
                    continue;
                }

                bGray = (i > iMaxGrid) ? true : false;
                BankGrid.ItemImage[i].SetGrayLockPicActive(bGray);
            }
        }

		public bool GetVisible()
		{
			return Visible;
		}
		#endregion 內部成員


	}   
}
