/*
 * Keeps the client-side state of two in-game shops and reacts to the shop, smithing and top-up
 * packets that the server sends. Menu packets are parsed into per-category lists, and the list set
 * without the B uses the same cart that the purchase replies update. Price packets move discounted
 * entries into the first list and record them by shop index. Point and bonus balances are stored
 * here, and each handler then asks whichever forms are open to redraw. Smithing requests are gated
 * by a pending flag that only the result packet clears.
 */
using System.Collections.Generic;

using UnityEngine;
using Game.Type;
using Game.Logic;
using Game.Connect;
using Game.Data;
using static Game.Data.DataMgrs;

public class CShoppingManager : MonoBehaviour {
	#region 可產生getset的變數
	/// <summary>
	/// Counts the filled cart slots, which occupy CarList and ItemCount from index 1 up to this
	/// value.
	/// </summary>
	private int m_iInCarNum;			// 目前購物車中的數量
	public int InCarNum {
		get{ return m_iInCarNum; }
		private set{ m_iInCarNum = value; }
	}

	private uint m_uSavePoint;			//遊戲幣
	public uint SavePoint{
		get{ return m_uSavePoint; }
		// The main form and the tutorial guide are notified only when the value actually changes,
		// so writing the same balance again triggers no redraw.
		set{ if( m_uSavePoint != value ){
				m_uSavePoint = value;
				//商城是自己點擊開始，商城內遊戲幣顯示會改變，商主主頁面的遊戲幣不需改變
				if( UIHandle.MainForm != null ){
					UIHandle.MainForm.RefreshPoint();
				}
				//教學設定
				if( WL.GameManager && WL.GameManager.MissionGuide ){
					WL.GameManager.MissionGuide.OnPlayerInfoChangeCheck();
				}
			}
		}
	}
	#endregion
	
	#region 全域變數
	/// <summary>
	/// Refilled by DoGetNewMenu, except ItemMenu1, which is only cleared there and is filled by
	/// RevDayFloatShop when a discounted entry is pulled out of lists 2 to 5.
	/// </summary>
	public List<THL_rdImgShopItemInfo> ItemMenu1		= new List<THL_rdImgShopItemInfo>();	
	public List<THL_rdImgShopItemInfo> ItemMenu2 		= new List<THL_rdImgShopItemInfo>();	
	public List<THL_rdImgShopItemInfo> ItemMenu3 		= new List<THL_rdImgShopItemInfo>();	
	public List<THL_rdImgShopItemInfo> ItemMenu4 		= new List<THL_rdImgShopItemInfo>();	
	public List<THL_rdImgShopItemInfo> ItemMenu5 		= new List<THL_rdImgShopItemInfo>();	
	
	/// <summary>
	/// Refilled by GetNewMenu2; ItemMenuB1 holds extra references to selected entries of B2 to B5,
	/// so those entries appear in two lists at once.
	/// </summary>
	public List<THL_rdImgShopItemInfo> ItemMenuB1		= new List<THL_rdImgShopItemInfo>();	
	public List<THL_rdImgShopItemInfo> ItemMenuB2 		= new List<THL_rdImgShopItemInfo>();	
	public List<THL_rdImgShopItemInfo> ItemMenuB3 		= new List<THL_rdImgShopItemInfo>();	
	public List<THL_rdImgShopItemInfo> ItemMenuB4 		= new List<THL_rdImgShopItemInfo>();	
	public List<THL_rdImgShopItemInfo> ItemMenuB5 		= new List<THL_rdImgShopItemInfo>();	
	private THL_rdImgShopItemInfo BonusThing;
	
	/// <summary>
	/// Keyed by the shop index (SIdx) of each discounted entry and replaced entry by entry in
	/// RevDayFloatShop.
	/// </summary>
	public Dictionary<ushort, THL_rdImgShopItemInfo> FloatItem = new Dictionary<ushort, THL_rdImgShopItemInfo>();
	
	/// <summary>
	/// Slot 0 is never used, because every cart loop runs from 1 to InCarNum, so the six slots hold
	/// at most five entries; ItemCount is parallel to this array.
	/// </summary>
	public THL_rdImgShopItemInfo[] CarList	= new THL_rdImgShopItemInfo[6];	// 購物車內容
	public byte[] ItemCount					= new byte[6];					// 數量
	
	/// <summary>
	/// Source tag of the latest balance packet, read in RevSavePoint to decide whether a gain
	/// message is shown.
	/// </summary>
	private E_MoneyPointFrom m_EMoneyPointFrom;

	/// <summary>
	/// Set by DoBeating once a request is sent and cleared by RevBeatResult, so that only one
	/// smithing request is in flight at a time.
	/// </summary>
	private bool IsSendBeat;					// 是否有正在鍛造中, 有就不能在點訊息
	public int SaveShopBonus;					//紅利點數
	#endregion
	
	#region Function
	#region 伺服器 Server To Client
	/// <summary>
	/// The login path only parses the menu, while DoGetNewMenuBySer also rebuilds the cart and
	/// refreshes the shop form.
	/// </summary>
	public void DoGetMenuInLogin(string strPacket, ref int iPos) {
		DoGetNewMenu(strPacket, ref iPos);
	}
	/// <summary>
	/// After reparsing, the cart is rebuilt against the new lists so that it never points at
	/// entries that are no longer sold.
	/// </summary>
	public void DoGetNewMenuBySer(string strPacket, ref int iPos) {
		DoGetNewMenu(strPacket, ref iPos);
		//顯示訊息
		UIHandle.AC_shortMsgForm.showMsg("物品清單更新了", 1.5f);
		
		//重整購物車
		THL_rdImgShopItemInfo[] TmpList = new THL_rdImgShopItemInfo[6];
		byte[] TmpCount = new byte[6];
		int  TmpInCarNum = 0;
		THL_rdImgShopItemInfo NewItem;
		// A cart entry survives only if some entry in lists 3, 2, 4 or 5 still has the same Id,
		// Item_Kind, Money and Rebate; the new entry object replaces the old one and keeps its
		// count. For example, if a cart item costing 100 now costs 90, it no longer matches and is
		// dropped.
		for( int i=1; i<=InCarNum; ++i ) {
			for( int j=0; j<ItemMenu3.Count; ++j ) {
				NewItem = ItemMenu3[j];
				if( NewItem.Id==CarList[i].Id && NewItem.Item_Kind==CarList[i].Item_Kind && NewItem.Money==CarList[i].Money && NewItem.Rebate==CarList[i].Rebate) {
					TmpInCarNum++;
					TmpList[TmpInCarNum] = NewItem;
					TmpCount[TmpInCarNum] = ItemCount[i];
				}
			}
			for( int j=0; j<ItemMenu2.Count; ++j ) {
				NewItem = ItemMenu2[j];
				if( NewItem.Id==CarList[i].Id && NewItem.Item_Kind==CarList[i].Item_Kind && NewItem.Money==CarList[i].Money && NewItem.Rebate==CarList[i].Rebate) {
					TmpInCarNum++;
					TmpList[TmpInCarNum] = NewItem;
					TmpCount[TmpInCarNum] = ItemCount[i];
				}
			}
			for( int j=0; j<ItemMenu4.Count; ++j ) {
				NewItem = ItemMenu4[j];
				if( NewItem.Id==CarList[i].Id && NewItem.Item_Kind==CarList[i].Item_Kind && NewItem.Money==CarList[i].Money && NewItem.Rebate==CarList[i].Rebate) {
					TmpInCarNum++;
					TmpList[TmpInCarNum] = NewItem;
					TmpCount[TmpInCarNum] = ItemCount[i];
				}
			}
			for( int j=0; j<ItemMenu5.Count; ++j ) {
				NewItem = ItemMenu5[j];
				if( NewItem.Id==CarList[i].Id && NewItem.Item_Kind==CarList[i].Item_Kind && NewItem.Money==CarList[i].Money && NewItem.Rebate==CarList[i].Rebate) {
					TmpInCarNum++;
					TmpList[TmpInCarNum] = NewItem;
					TmpCount[TmpInCarNum] = ItemCount[i];
				}
			}
		}
		
		// A smaller count means at least one entry was dropped, so the player is told the cart
		// changed.
		if( InCarNum != TmpInCarNum ) {
			UIHandle.AC_shortMsgForm.showMsg("購物車已經重新整理了", 1.5f);
		}
		// The temporary arrays are swapped in whole, which keeps surviving entries packed from
		// slot 1 with no gaps.
		CarList = TmpList;
		ItemCount = TmpCount;
		InCarNum = TmpInCarNum;
		//重新取得
		if( FloatItem!=null )
			FloatItem.Clear();
		
		// FloatItem has just been emptied, so later RevDayFloatShop calls find no earlier price to
		// compare against.
		if( UIHandle.UI_ShopForm!=null )
			UIHandle.UI_ShopForm.RefreshShop();
	}
	/// <summary>
	/// 客戶端接收商店遊戲幣
	/// </summary>
	public void RevSavePoint(string strPacket, ref int iPos) {
		// The old balance is kept before the setter runs, so the gain can be worked out
		// afterwards.
		uint tmp = SavePoint;
		// The balance is read first and the source byte second, matching the packet order.
		SavePoint = CBaseConnect.PacketReadOne<uint>(strPacket, ref iPos, 0);
		m_EMoneyPointFrom = (E_MoneyPointFrom)CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos, 0);
		
		//這邊遊戲幣有剛剛獲得
		if( m_EMoneyPointFrom == E_MoneyPointFrom.Item && SavePoint > tmp ) {
			// The SavePoint > tmp test keeps this unsigned difference positive; for example, going
			// from 100 to 150 shows a gain of 50.
			UIHandle.AC_shortMsgForm.showMsg( string.Format("獲得{0:D}綠鑽", (SavePoint - tmp)), 1.0f);
		}
		
		//判斷是否為自己開啟的商城，商城內遊戲幣顯示會改變
		if( UIHandle.UI_ShopForm != null ){
			UIHandle.UI_ShopForm.RefreshPoint();
		}
		
		//教學設定
		if( WL.GameManager && WL.GameManager.MissionGuide ){
			WL.GameManager.MissionGuide.OnCompleteRecvOne( E_PlayerInfoGot.Money );
		}
	}

	/// <summary>
	///  商店購買結果
	/// </summary>
	public void GetResultToSet2(string strPacket, ref int iPos) {
		// Packet order is new balance, amount charged, item id and count. The balance goes through
		// the SavePoint setter, so the main form and the tutorial guide react as well.
		SavePoint = CBaseConnect.PacketReadOne<uint>(strPacket, ref iPos, 0);
		
    	int iMoney= (int)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eInt, ref iPos);
		ushort Id= (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref iPos);
		byte c				= (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
		string strCount = string.Empty;
		// The count text is added only when something was charged and the count is positive; a
		// count of 6 gives the suffix "6個".
		if(iMoney != 0 && 0 < c)
		{
			strCount = c + "個";
		}

		// Items that go to the house also play a sound and add an extra chat line about where they
		// were stored.
		if(ItemData.IsCanPutInHome(Id) == (byte)E_ItemSaveKind.ToHouse)
		{
				//購買 火象藥水 6 成功，扣除綠鑽:10000
				WL.PlaySEB("wav0152");//獲得魔石
				if( UIHandle.MainForm != null && UIHandle.MainForm.ChatMsgForm != null )
		        {                                              
		            UIHandle.MainForm.ChatMsgForm.Add( WL.InGamePlayer.ID, "購買 "+ItemData.GetName(Id)+strCount+" 成功，扣除綠鑽:"+iMoney, 0, 255, 0 );
					//傢俱已存放至帳棚提領區中
					UIHandle.MainForm.ChatMsgForm.Add( WL.InGamePlayer.ID, "傢俱已存放至帳棚提領區中", 0, 255, 0 );
					UIHandle.MainForm.ChatMsgForm.Add( WL.InGamePlayer.ID, "剩餘綠鑽:"+SavePoint, 0, 255, 0 );
		        }
		}
		else
		{
			if( UIHandle.MainForm != null && UIHandle.MainForm.ChatMsgForm != null ) 
	        { 
	            UIHandle.MainForm.ChatMsgForm.Add( WL.InGamePlayer.ID, "購買 "+ItemData.GetName(Id)+strCount+" 成功，扣除綠鑽:"+iMoney, 0, 255, 0 );
	            UIHandle.MainForm.ChatMsgForm.Add( WL.InGamePlayer.ID, "剩餘綠鑽:"+SavePoint, 0, 255, 0 );
	        }
		}

		// Only the shop form's point display is refreshed here, because the main form was already
		// handled by the setter.
		if( UIHandle.UI_ShopForm != null ){
			UIHandle.UI_ShopForm.RefreshPoint();
		}
	}
	/// <summary>
	///  商店鍛造物品
	/// </summary>
	public void GetResultToSet(string strPacket, ref int iPos) {
		// Handles a purchase reply for a cart entry: a zero id, count or index aborts silently, a
		// failure flag only shows a message, and a success removes the matching cart entry.
		THL_rdImgShopItemInfo[] TmpList = new THL_rdImgShopItemInfo[6];
		byte[] TmpCount = new byte[6];
		bool bDel = false;
		
		ushort iId  			= (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref iPos);
		byte itemKind 		= (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
		byte c				= (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
		ushort Idx				= (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref iPos);
		byte bSucess		= (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
		
		// These checks run after all five fields are read, so iPos has already moved past the
		// whole record even when the method returns early.
		if( iId==0 || c==0 || Idx==0 ) {
			return;
		}
		if( bSucess==0 ) {
			UIHandle.AC_shortMsgForm.showMsg("購買 [" + ItemData.GetName(iId) + "] 失敗", 1.5f);
			return;
		}
		
		//刪除交易的道具
		int  TmpInCarNum = 0;
		// An entry matches when Id, Item_Kind, SIdx and count are all equal. Only the first match
		// is dropped, because bDel lets later identical entries be copied. For example, with the
		// same item twice at count 1, one of them stays in the cart.
		for( int i = 1; i <= InCarNum; i++ ) {
			if( CarList[i].Id!=iId || CarList[i].Item_Kind!=itemKind || CarList[i].SIdx!=Idx || ItemCount[i]!=c ) {
				TmpInCarNum++;
				TmpList[TmpInCarNum] = CarList[i];
				TmpCount[TmpInCarNum] = ItemCount[i];
			} else {
				if( bDel==true ) {
					TmpInCarNum++;
					TmpList[TmpInCarNum] = CarList[i];
					TmpCount[TmpInCarNum] = ItemCount[i];
				}
				bDel = true;
			}
		}
		CarList = TmpList;
		ItemCount = TmpCount;
		InCarNum = TmpInCarNum;
	}
	/// <summary>
	///  商城訊息
	/// </summary>
	public void GetServerShopMsg(string strPacket, ref int iPos) {
		// Only the type byte is read; codes other than 1 and 2 show nothing, and code 3 is
		// accepted silently.
		byte exType = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);

		switch (exType)
        {
            case 1:	// 伺服器忙碌中
                UIHandle.AC_shortMsgForm.showMsg("伺服器忙碌中", 1.5f);
                break;
            case 2:		// 購買數量超過限制
                UIHandle.AC_shortMsgForm.showMsg("跨年限定,目前無法購買", 1.5f);
                break;
            case 3:	// 此物品冷卻中

                break;
        }
	}
	/// <summary>
	///  精煉結果
	/// </summary>
	public void RevBeatResult(string strPacket, ref int iPos) {
		// Both start at 0, and case 2 relies on this when no shop form is open, because it then
		// reads the inventory slot at index 0.
		byte BeatIdx		= 0;
		byte BeatLv			= 0;

		byte exType = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
        switch(exType)
        {
            // Success: the message uses the level before the update, so it names the item as it
            // was before smithing, and only then is the new level stored.
            case 1:
                BeatIdx     = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
                BeatLv      = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
				//沒有鍛造前提示
				if( WL.InGamePlayer.Thing[BeatIdx].BeatLv == 0 ) {
                	UIHandle.AC_shortMsgForm.showMsg("[" + ItemData.GetName(WL.InGamePlayer.Thing[BeatIdx].ID)+"]鍛造成功", 3.0f);
				} else {
                	UIHandle.AC_shortMsgForm.showMsg("[" + ItemData.GetName(WL.InGamePlayer.Thing[BeatIdx].ID)+"+"+WL.InGamePlayer.Thing[BeatIdx].BeatLv+"]鍛造成功", 3.0f);
				}
					
                WL.InGamePlayer.Thing[BeatIdx].BeatLv = BeatLv;	// 鍛造次數
                WL.PlaySEB("SEB0300");				//鍛造成功

                IsSendBeat 	= false;
				if( UIHandle.UI_ShopForm != null )
				{
                	UIHandle.UI_ShopForm.SetItemFormContents();		// 顯示道具與鍛造等級
					UIHandle.UI_ShopForm.RefreshSmith();
				}
                break;
            // The failure packet carries no slot, so the slot comes from the shop form's current
            // selection.
            case 2:	// 鍛造失敗
                if( UIHandle.UI_ShopForm != null ) {
                	BeatIdx= (byte)UIHandle.UI_ShopForm.BeatIdx;
				}
                
				//沒有鍛造前提示
				if( WL.InGamePlayer.Thing[BeatIdx].BeatLv == 0 ) {
                	UIHandle.AC_shortMsgForm.showMsg("[" + ItemData.GetName(WL.InGamePlayer.Thing[BeatIdx].ID)+"]鍛造失敗", 3.0f);
				} else {
                	UIHandle.AC_shortMsgForm.showMsg("[" + ItemData.GetName(WL.InGamePlayer.Thing[BeatIdx].ID)+"+"+WL.InGamePlayer.Thing[BeatIdx].BeatLv+"]鍛造失敗", 3.0f);
				}
                IsSendBeat = false;
                break;
            // The slot's lock kind is set to 4 only when the lock check returns 8 and the slot
            // currently has lock kind 0; otherwise the packet has no effect, and the pending flag
            // stays set.
            case 3:		// 鍛造道具位置上鎖成功
                BeatIdx = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
				if( WL.GameManager.ThingManage.IsClientLockCheck(BeatIdx, false, 0) == 8 &&
					UIHandle.UI_ItemForm.ItemImage[BeatIdx].isLockKind == 0)
				{
					UIHandle.UI_ItemForm.ItemImage[BeatIdx].isLockKind = 4;
				}
                break;
            // Clears the pending flag, closes any popup on the main form and opens the exchange
            // link form.
            case 4:		// 鍛造道具當時恰巧取消裝備
                IsSendBeat = false;
                if( UIHandle.MainForm!=null ) {
                    UIHandle.MainForm.PopInfoClose();
                }
                UIHandle.LinkToExchange.Appear();
                break;
            case 5:		// 強化卷不足
                UIHandle.AC_shortMsgForm.showMsg("擁有強化卷不足,無法進行強化", 3.0f);
                IsSendBeat = false;
                break;
            // Success here also marks the selected inventory slot with kind 8 before the shop form
            // redraws.
            case 6:		// 強化成功
                UIHandle.AC_shortMsgForm.showMsg("強化成功", 3.0f);
                IsSendBeat = false;
                WL.PlaySEB("SEB0300");				//鍛造成功
				if( UIHandle.UI_ShopForm != null )
				{
					UIHandle.UI_ItemForm.ItemImage[UIHandle.UI_ShopForm.BeatIdx].SelectedKind = 8;
                	UIHandle.UI_ShopForm.SetItemFormContents();		// 顯示道具與鍛造等級
					UIHandle.UI_ShopForm.RefreshSmith();
				}
                break;
            case 7:		// 強化失敗
                UIHandle.AC_shortMsgForm.showMsg("強化失敗", 3.0f);
                IsSendBeat = false;
                break;
			// Codes 7 and 8 are handled the same way. Any code not listed leaves IsSendBeat set,
			// which blocks further DoBeating calls.
			case 8:		// 強化失敗
                UIHandle.AC_shortMsgForm.showMsg("強化失敗", 3.0f);
                IsSendBeat = false;
				break;
        }
	}
	#endregion
	#region 客戶端 Client To Server
	/// <summary>
    /// 精煉
    /// </summary>
    public void DoBeating() 
    {
		// A request is already pending, so a second one would be sent before the first result
		// arrived.
		if( IsSendBeat ) {
            return;
		}
		
		// No slot is selected in the shop form, and index 0 means no selection.
		if( UIHandle.UI_ShopForm != null && UIHandle.UI_ShopForm.BeatIdx == 0 ) {
			return;
		}
        // The only payload is the selected slot as one byte, and the pending flag is set only
        // after the send call returns.
        WL.GameManager.FConnect.SedMessage( Cmd_Main.ShopCmd, (byte)Cmd_Shop.Beat_Apply, CBaseConnect.ByteToChar((byte)(UIHandle.UI_ShopForm.BeatIdx)) );
        IsSendBeat = true;
    }
	#endregion
	#endregion
	/// <summary>
	/// 通常商店時間內開放購買
	/// </summary>
	public void RevSerOpenSet(string strPacket, ref int iPos){

	}
	/// <summary>
	/// 客戶端接收商店紅利
	/// </summary>
	public void GetShopBonus(string strPacket, ref int iPos){
		// The packet carries a word here, but GetResultToSet3 reads the same balance as an int.
		SaveShopBonus = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref iPos);
		
		//判斷是否為自己開啟的商城，商城內遊戲幣顯示會改變
		if( UIHandle.UI_ShopForm != null ){
			UIHandle.UI_ShopForm.RefreshBonus();
		}
	}
	/// <summary>
	///  商店購買結果
	/// </summary>
	public void GetResultToSet3(string strPacket, ref int iPos) {
		// This matches GetResultToSet2, but it uses the bonus balance and skips all chat output
		// when nothing was charged.
		SaveShopBonus = (int)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eInt, ref iPos);
		
		int iMoney = (int)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eInt, ref iPos);
		ushort Id= (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref iPos);
		byte c				= (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
		
		// Unlike GetResultToSet2, a zero charge skips the chat lines completely instead of only
		// leaving out the count suffix.
		if(iMoney != 0)
		{
			string strCount = string.Empty;
			if( 0 < c)
			{
				strCount = c + "個";
			}

			if(ItemData.IsCanPutInHome(Id) == (byte)E_ItemSaveKind.ToHouse)
			{
					//購買 火象藥水 6 成功，扣除綠鑽:10000
					WL.PlaySEB("wav0152");//獲得魔石
					if( UIHandle.MainForm != null && UIHandle.MainForm.ChatMsgForm != null )
			        {                                              
			            UIHandle.MainForm.ChatMsgForm.Add( WL.InGamePlayer.ID, "購買 "+ItemData.GetName(Id)+strCount+" 成功，扣除紅利點數:"+iMoney, 0, 255, 0 );
						//傢俱已存放至帳棚提領區中
						UIHandle.MainForm.ChatMsgForm.Add( WL.InGamePlayer.ID, "傢俱已存放至帳棚提領區中", 0, 255, 0 );
						UIHandle.MainForm.ChatMsgForm.Add( WL.InGamePlayer.ID, "剩餘紅利點數:"+SaveShopBonus, 0, 255, 0 );
			        }
			}
			else
			{
				if( UIHandle.MainForm != null && UIHandle.MainForm.ChatMsgForm != null ) 
		        { 
		            UIHandle.MainForm.ChatMsgForm.Add( WL.InGamePlayer.ID, "購買 "+ItemData.GetName(Id)+strCount+" 成功，扣除紅利點數:"+iMoney, 0, 255, 0 );
		            UIHandle.MainForm.ChatMsgForm.Add( WL.InGamePlayer.ID, "剩餘紅利點數:"+SaveShopBonus, 0, 255, 0 );
		        }
			}	
		}
        
		// The bonus display is refreshed even when the charge was zero.
		if( UIHandle.UI_ShopForm != null ){
			UIHandle.UI_ShopForm.RefreshBonus();
		}
	}
	#region 銀鑽商城
	public void DoGetMenuInLogin2(string strPacket, ref int iPos) {
		GetNewMenu2(strPacket, ref iPos);
	}
	/// <summary>
	/// This path does not rebuild the cart, because CarList is only ever checked against the lists
	/// without the B.
	/// </summary>
	public void DoGetNewMenuBySer2(string strPacket, ref int iPos) {
		//直接取得伺服器列表來顯示
		GetNewMenu2(strPacket, ref iPos);
		//顯示訊息
		UIHandle.AC_shortMsgForm.showMsg("物品清單更新了", 1.5f);
		
		if( UIHandle.UI_ShopForm!=null )
			UIHandle.UI_ShopForm.RefresBonusShop();
	}
	/// <summary>
	/// Every record is read in full before any filter runs, because skipping a read would shift
	/// iPos and corrupt every record after it.
	/// </summary>
	private void DoGetNewMenu(string strPacket, ref int iPos) {
		ItemMenu1.Clear();
		ItemMenu2.Clear();
		ItemMenu3.Clear();
		ItemMenu4.Clear();
		ItemMenu5.Clear();
		ushort ShopItemNum = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref iPos);
		// The loop runs from 1 to the count, so a count of 0 leaves all lists empty.
		for( int i = 1; i <= ShopItemNum; i++ ) {
			THL_rdImgShopItemInfo ShopInfo;
			ShopInfo = new THL_rdImgShopItemInfo();
			
			ShopInfo.Id     = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref iPos);
			ShopInfo.Quant  = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
			ShopInfo.Money  = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref iPos);
			ShopInfo.Rebate = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
			ShopInfo.LogKind= (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
			ShopInfo.Item_Kind   = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos); 
			ShopInfo.SIdx   = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref iPos);  
			// Entries are dropped when the item table has no record (ID 0), when the item is not
			// marked always open, or when the shop index is 0.
			COneItemData OneItem = ItemData.GetOneItem(ShopInfo.Id);
			if( OneItem.ID == 0 )
				continue;
			//過濾掉不能開放時間購買的
			if( OneItem.OpenUsed != (byte)E_OpenUsed.Always)
				continue;
			
			if( ShopInfo.SIdx == 0 ) {
				continue;
			}
			
			ShopInfo.bVisible = true;
			
			// Kinds outside these cases are parsed but not stored in any list.
			switch( ShopInfo.Item_Kind ) {
			case (byte)E_ThingKind.Equipment:
				ItemMenu2.Add(ShopInfo);
				break;
			case (byte)E_ThingKind.Eatable:
				ItemMenu3.Add(ShopInfo);
				break;
			case (byte)E_ThingKind.Home1:
			case (byte)E_ThingKind.HousefittingBefore:
				ItemMenu4.Add(ShopInfo);
				break;
			case (byte)E_ThingKind.DragFood:
				ItemMenu5.Add(ShopInfo);
				break;
			}
		}
		
	}
	/// <summary>
	/// Parses the same record layout as DoGetNewMenu into the B lists, then builds ItemMenuB1 from
	/// the category lists.
	/// </summary>
	private void GetNewMenu2(string strPacket, ref int iPos) {
		ItemMenuB1.Clear();
		ItemMenuB2.Clear();
		ItemMenuB3.Clear();
		ItemMenuB4.Clear();
		ItemMenuB5.Clear();
		ushort ShopItemNum = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref iPos);
		for( int i = 1; i <= ShopItemNum; i++ ) {
			THL_rdImgShopItemInfo ShopInfo;
			ShopInfo = new THL_rdImgShopItemInfo();
			
			ShopInfo.Id     = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref iPos);
			ShopInfo.Quant  = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
			ShopInfo.Money  = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref iPos);
			ShopInfo.Rebate = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
			ShopInfo.LogKind= (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
			ShopInfo.Item_Kind   = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos); 
			ShopInfo.SIdx   = (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref iPos);  
			COneItemData OneItem = ItemData.GetOneItem(ShopInfo.Id);
			if( OneItem.ID == 0 )
				continue;
			//過濾掉不能開放時間購買的
			if( OneItem.OpenUsed != (byte)E_OpenUsed.Always)
				continue;
			
			if( ShopInfo.SIdx == 0 ) {
				continue;
			}
			
			ShopInfo.bVisible = true;
			
			switch( ShopInfo.Item_Kind ) {
			case (byte)E_ThingKind.Equipment:
				ItemMenuB2.Add(ShopInfo);
				break;
			case (byte)E_ThingKind.Eatable:
				ItemMenuB3.Add(ShopInfo);
				break;
			case (byte)E_ThingKind.Home1:
			case (byte)E_ThingKind.HousefittingBefore:
				ItemMenuB4.Add(ShopInfo);
				break;
			case (byte)E_ThingKind.DragFood:
				ItemMenuB5.Add(ShopInfo);
				break;
			}
		}
		
		// House items join B1 when LogKind is between Beat and ForBid inclusive, while B2, B3 and
		// B5 below use the range Beat to Same.
		for( int i = 0 ; i < ItemMenuB4.Count ; ++i)
		{
			if( ItemMenuB4[i].LogKind >= (byte)E_LogKindKind.Beat)
			{
				if( ItemMenuB4[i].LogKind <= (byte)E_LogKindKind.ForBid)
				{
					ItemMenuB1.Add(ItemMenuB4[i]);
				}	
			}
		}
		
		for( int i = 0 ; i < ItemMenuB2.Count ; ++i)
		{
			if( ItemMenuB2[i].LogKind >= (byte)E_LogKindKind.Beat)
			{
				if( ItemMenuB2[i].LogKind <= (byte)E_LogKindKind.Same)
				{
					ItemMenuB1.Add(ItemMenuB2[i]);
				}	
			}
		}
		
		for( int i = 0 ; i < ItemMenuB3.Count ; ++i)
		{
			if( ItemMenuB3[i].LogKind >= (byte)E_LogKindKind.Beat)
			{
				if( ItemMenuB3[i].LogKind <= (byte)E_LogKindKind.Same)
				{
					ItemMenuB1.Add(ItemMenuB3[i]);
				}	
			}
		}
	 	
		for( int i = 0 ; i < ItemMenuB5.Count ; ++i)
		{
			if( ItemMenuB5[i].LogKind >= (byte)E_LogKindKind.Beat)
			{
				if( ItemMenuB5[i].LogKind <= (byte)E_LogKindKind.Same)
				{
					ItemMenuB1.Add(ItemMenuB5[i]);
				}	
			}
		}
	}
	/// <summary>
	/// 可送定購
	/// </summary>
	public void SendBuyOneItem(THL_rdImgShopItemInfo shopInfo, byte byCount=1) {
        // Two purchase commands share one payload layout: a leading 1, then id, kind, count and
        // shop index.
        if( shopInfo.Id == 0 ) {
            return;
        }
        WL.GameManager.FConnect.SedMessage(Cmd_Main.ShopCmd, (byte)Cmd_Shop.Shop_Bonus_Trade_Apply,
            CBaseConnect.ByteToChar(1)+ 					// 數量
			CBaseConnect.WordToChar(shopInfo.Id)+ 			// 道具ID
			CBaseConnect.ByteToChar(shopInfo.Item_Kind)+ 	// 道具種類
			CBaseConnect.ByteToChar(byCount)+ 				// 道具顆數
			CBaseConnect.WordToChar(shopInfo.SIdx)			// 道具編號
            );
	}  
	
	/// <summary>
	/// 可送定購
	/// </summary>
	public void SendBuyBonusOneItem(THL_rdImgShopItemInfo shopInfo, byte byCount=1) {
        // Same payload as SendBuyOneItem, but it uses the Shop_Bonus_Buy_Apply command.
        if( shopInfo.Id == 0 ) {
            return;
        }
        WL.GameManager.FConnect.SedMessage(Cmd_Main.ShopCmd, (byte)Cmd_Shop.Shop_Bonus_Buy_Apply,
            CBaseConnect.ByteToChar(1)+ 					// 數量
			CBaseConnect.WordToChar(shopInfo.Id)+ 			// 道具ID
			CBaseConnect.ByteToChar(shopInfo.Item_Kind)+ 	// 道具種類
			CBaseConnect.ByteToChar(byCount)+ 				// 道具顆數
			CBaseConnect.WordToChar(shopInfo.SIdx)			// 道具編號
            );
	}  
	#endregion
	public void RecvCardAddPointResult(string strPacket, ref int iPos){
		// The result byte is read before the point amount.
		byte bResult = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos, 0);
		int iAddPoint = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos, 0);
		switch(bResult) {
		case 0:
			// A success reporting zero or negative points shows nothing, and result codes above 5
			// are also silent.
			if(iAddPoint > 0){
				UIHandle.AC_shortMsgForm.showMsg(string.Format("儲值成功，獲得 {0:D}綠鑽", iAddPoint), 2f);
			}
			break;
		case 1:
			UIHandle.AC_shortMsgForm.showMsg("密碼錯誤", 2f);
			break;
		case 2:
			UIHandle.AC_shortMsgForm.showMsg("卡號或密碼錯誤", 2f);
			break;
		case 3:
			UIHandle.AC_shortMsgForm.showMsg("卡已用過", 2f);
			break;
		case 4:
			UIHandle.AC_shortMsgForm.showMsg("卡號失效", 2f);
			break;
		case 5:
			UIHandle.AC_shortMsgForm.showMsg("儲值伺服器維護中，請稍候再嘗試", 2f);
			break;
		}
	}
	
	/// <summary>
	/// For each price record, this replaces the FloatItem entry for the shop index and moves the
	/// matching menu entry into ItemMenu1.
	/// </summary>
	public void RevDayFloatShop(string strPacket, ref int iPos){
		if( FloatItem==null )
			return;
		
		int  iFloatNum = (int)CBaseConnect.PacketReadOne( strPacket, E_PacketReadType.eInt, ref iPos );
		ushort Id, OriMoney, Money;
		byte ItemKind, newLogKind;
		ushort Idx;
		bool bFloatUp = false;
		// Each record is read in full before it is used, keeping iPos aligned for the next record.
		for( int i = 1; i <= iFloatNum; i++ ) {
			Id	  		= (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref iPos);
			OriMoney   	= (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref iPos);
			Money  		= (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref iPos);
			ItemKind   	= (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
			newLogKind 	= (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref iPos);
			Idx   		= (ushort)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eWord, ref iPos);

			// bFloatUp is set when an existing entry with the same Id was discounted before and
			// the new record has no discount. For example, a stored price of 80 against an
			// original of 100, followed by a new record with both at 100, sets it.
			if( FloatItem.ContainsKey(Idx) ) {
				if( Money==OriMoney ) {
					if( FloatItem[Idx].Id==Id ) {
						if( FloatItem[Idx].Money < FloatItem[Idx].OriMoney) {
							bFloatUp = true;
						}
					}
				}
				// The old entry is removed first, because Dictionary.Add would throw on a key that
				// already exists.
				FloatItem.Remove(Idx);
			}

			THL_rdImgShopItemInfo ShopInfo;
			ShopInfo = new THL_rdImgShopItemInfo();
			ShopInfo.Id			= Id;
			ShopInfo.OriMoney	= OriMoney;
			ShopInfo.Money		= Money;
			ShopInfo.Item_Kind	= ItemKind;
			ShopInfo.LogKind	= newLogKind;
			ShopInfo.SIdx		= Idx;
			FloatItem.Add(Idx, ShopInfo);
			
			// Only the first list entry with this shop index is moved, and the loop breaks right
			// after RemoveAt so the shifted indices are never visited. If nothing matches, no
			// entry is moved.
			switch( ItemKind ) {
			case (byte)E_ThingKind.Equipment:
				for( int j = 0 ; j < ItemMenu2.Count ; ++j ) {
					if( ItemMenu2[j].SIdx == Idx ) {
						ItemMenu1.Add(ItemMenu2[j]);
						ItemMenu2.RemoveAt(j);
						break;
					}
				}
				break;
			case (byte)E_ThingKind.Eatable:
				for( int j = 0 ; j < ItemMenu3.Count ; ++j ) {
					if( ItemMenu3[j].SIdx == Idx ) {
						ItemMenu1.Add(ItemMenu3[j]);
						ItemMenu3.RemoveAt(j);
						break;
					}
				}
				break;
			case (byte)E_ThingKind.Home1:
			case (byte)E_ThingKind.HousefittingBefore:
				for( int j = 0 ; j < ItemMenu4.Count ; ++j ) {
					if( ItemMenu4[j].SIdx == Idx ) {
						ItemMenu1.Add(ItemMenu4[j]);
						ItemMenu4.RemoveAt(j);
						break;
					}
				}
				break;
			case (byte)E_ThingKind.DragFood:
				for( int j = 0 ; j < ItemMenu5.Count ; ++j ) {
					if( ItemMenu5[j].SIdx == Idx ) {
						ItemMenu1.Add(ItemMenu5[j]);
						ItemMenu5.RemoveAt(j);
						break;
					}
				}
				break;
			}
		}
		// A price rising back to its original triggers a full menu reset for the current shop
		// type; otherwise only the discounted entries are rechecked.
		if( UIHandle.UI_ShopForm!=null ) {
			if( bFloatUp==true ) {
				UIHandle.UI_ShopForm.SetShowMenu( UIHandle.UI_ShopForm.CurrentShopType );
			} else {
				UIHandle.UI_ShopForm.CheckFloatItem();
			}
		}
	}
}
