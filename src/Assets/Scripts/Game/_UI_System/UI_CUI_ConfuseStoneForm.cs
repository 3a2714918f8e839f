/*
 * Drives the chaos-stone equipment enhancement window. OnCreateDo binds the close and confirm
 * buttons, collects fire sprites for slots 1–16 and builds a highlight, picture and quantity label
 * for item slots 1–50. The shared CConfuseStoneManager holds two bag indices: mbyThingGridIdx for
 * the stone and mbyEnhanceItemIdx for the equipment. SetSelectItem writes these indices on slot
 * clicks, DoUse reads them to send the enhance request, and DoDisappear clears them. Fire sprites
 * show the equipment level: every slot up to the level burns Big, and the next slot burns Small.
 */
using UnityEngine;
using Game.Data;
using Game.Const;
using Game.Utility;


public class CUI_ConfuseStoneForm : CBaseForm 
{
	public CUI_ConfuseStoneForm ()
	{
		;
	}
	
	// =========================================================================
	public enum E_FireKind
	{
		/// <summary>
		/// Big marks levels already reached. Small marks the slot one above the current level.
		/// </summary>
		Small = 0,
		Big
	}
	
	public struct rFireObjs
	{
		public Vector3		InitPos;
		public UISprite		FirePic;
		public UISpriteAnimation	FirePicAnim;
	}
	
	public struct rItemObj
	{
		public Vector3		InitPos;
		public UISprite 	ItemPic;	// 物品圖 or 潛力圖
		public UISprite 	FocusPic;	// item_Focus
		public UILabel		Quant;		// 數量
	}
	
	// =========================================================================
	const string		C_BigFirePicPrefix		= "PotentialFire1_";
	const string		C_SmallFirePicPrefix	= "PotentialFire2_";

	// =========================================================================
    const string		C_Buttons_Close			= "Buttons/Btn_Close";
    const string		C_Buttons_Btn_Determine	= "Buttons/Btn_determine";
	
	// -------------------------------------------------------------------------
    const string		C_Convey_FirePic		= "convey/Parent_Fire{0:D}/FirePic";
	const string 		C_Convey_anchor_1		= "convey/Parent_Fire{0:D}/anchor_1";
    const string		C_EquipPicBG 			= "item"; 
	const string		C_Crystal				= "crystal";
	const string 		C_Label_crystalNumber	= "Label_crystalNumber";
	
	// -------------------------------------------------------------------------
	const string		C_parent_Items_UIGrid	= "background/parent_Items";
    const string		C_parent_Items_BG		= "background/parent_Items/parent_Item{0:D}/item_Empty"; 	// 物品格子背景
    const string		C_parent_Items_FocusPic	= "background/parent_Items/parent_Item{0:D}/item_Focus";	// 選定用圖片
    // =========================================================================
	
	readonly Vector3 	C_PicSize 				= Vector3.one * 1.5f;
    readonly Vector3	C_ItemQuantPos			= new Vector3(-17f,-15f,0f);	// item數量位置
    
    // =========================================================================
	rFireObjs[] m_FirePicList = new rFireObjs[17];
	
	/// <summary>
	/// Slot 0 is unused. Slots 1–50 match the 1..50 range that SetSelectItem accepts.
	/// </summary>
	rItemObj[]	m_ItemObjList		= new rItemObj[51];
    
    // =========================================================================
    CConfuseStoneManager 	m_ConfuseStoneManager;
    
    Cplayer			m_Player;
    /// <summary>
    /// Reads WL.InGamePlayer lazily. OnShowStateChange resets the cache, so each showing fetches
    /// the player again.
    /// </summary>
    Cplayer 		mPlayer {
		get {
			if (m_Player==null)
			{
                m_Player = WL.InGamePlayer;
			}
			return m_Player;
		}
	}
	
    // =========================================================================
	public override string MyObjName
	{
        get { return "Form_ItemStrengthen"; }
	}
	
    /// <summary>
    /// Default cell size. OnCreateDo replaces it with the UIGrid's cell size, and ModifyItemPicPos
    /// uses it to offset multi-cell items.
    /// </summary>
    private Vector2		m_v2UIGridCellSize = new Vector2(54,54);	// (1X1 大小);
    
    UISprite			m_EquipPic;		// 待顆項裝備
    UISprite			m_CrystalPic; 	// 混沌結晶石
    UILabel				m_CrystalQuant;	// 混沌結晶石數量
    #region function
	void Start()
	{
		m_bCloseDestroyed = true;
	}
	
	public override void OnCreateDo()
	{
        if (FShowObj==null)
        {
            return;
        }
        
        // The manager stays null when GameManager or its ConfuseStoneManager is absent. Methods
        // that test for null then do nothing.
        m_ConfuseStoneManager = null;
        if (WL.GameManager!=null && WL.GameManager.ConfuseStoneManager!=null)
        {
            m_ConfuseStoneManager = WL.GameManager.ConfuseStoneManager;
        }
        
        UIButton		uiButton		= null;
        UISprite 		uiPic			= null;
        // =====================================================================
        // 關閉按鈕
        uiButton = g_Func.GetChildComponent<UIButton>(FShowObj, C_Buttons_Close);
        if (uiButton!=null)
        {
            // Clearing first leaves this one handler on the button even if OnCreateDo runs again.
            uiButton.onClick.Clear();
            // NGUI resolves the handler by method name. Renaming DoDisappear or DoUse means
            // updating these strings.
            uiButton.onClick.Add(new EventDelegate(this, "DoDisappear"));
        }
        
		// 確認按鈕
        uiButton = g_Func.GetChildComponent<UIButton>(FShowObj, C_Buttons_Btn_Determine); 
        if (uiButton!=null)
        {
            uiButton.onClick.Clear();
            uiButton.onClick.Add(new EventDelegate(this, "DoUse"));
        }
        
        // 潛力火特效
        UISprite 	uiSprite;
        // The anchor_1 sprite's local position becomes InitPos, which SetFireKind offsets from.
        // The sprite and its animation come from the same path, and every fire starts hidden.
        for (int idx=1; idx<m_FirePicList.Length; idx++)
        {
        	m_FirePicList[idx].FirePic 	= g_Func.GetChildComponent<UISprite>(FShowObj, string.Format(C_Convey_FirePic, idx));
			uiSprite					= g_Func.GetChildComponent<UISprite>(FShowObj, string.Format(C_Convey_anchor_1, idx));
        	if (uiSprite!=null)
        	{
        		m_FirePicList[idx].InitPos = uiSprite.transform.localPosition;
        	}
		    m_FirePicList[idx].FirePicAnim = g_Func.GetChildComponent<UISpriteAnimation>(FShowObj, string.Format(C_Convey_FirePic, idx));
		    SetSpriteObjActive(m_FirePicList[idx].FirePic, false);
        }
		
        // 裝備圖
        uiPic = g_Func.GetChildComponent<UISprite>(FShowObj, C_EquipPicBG);
        // AddChild creates a fresh sprite beside the background, one depth above it. Item art goes
        // on that sprite, not on the background.
        m_EquipPic = AddChild(uiPic, false);
        SetSpriteObjActive(m_EquipPic, false);
        
		// 待處理結晶
        uiPic = g_Func.GetChildComponent<UISprite>(FShowObj, C_Crystal);
        m_CrystalPic = AddChild(uiPic, false);
        SetSpriteObjActive(m_CrystalPic, false);
        
		// 待處理結晶
		m_CrystalQuant = g_Func.GetChildComponent<UILabel>(FShowObj, C_Label_crystalNumber);
		g_Func.SetLabelShow(m_CrystalQuant, string.Empty);
        
        // 抓格子大小資訊
        UIGrid uiGrid = g_Func.GetChildComponent<UIGrid>(FShowObj, C_parent_Items_UIGrid); 
        if (uiGrid!=null)
        {
            m_v2UIGridCellSize = new Vector2(uiGrid.cellWidth, uiGrid.cellHeight);
        }
        
        // 物品格子
        EventDelegate ed_OnClick;
        for (int idx=1; idx<m_ItemObjList.Length; idx++)
        {
        	uiPic = g_Func.GetChildComponent<UISprite>(FShowObj, string.Format(C_parent_Items_BG, idx)); 
        	if (uiPic!=null && uiPic.transform.parent!=null)
        	{
        		uiButton = g_Func.GetComponent<UIButton>( uiPic.transform.parent.gameObject );
		        if (uiButton!=null)
		        {
		            uiButton.onClick.Clear();
		            // Writing idx into the delegate's first parameter makes, for example, slot 7's
		            // button call SetSelectItem(7).
		            ed_OnClick = new EventDelegate(this, "SetSelectItem"); 
		            ed_OnClick.parameters[0].value = idx;
		            uiButton.onClick.Add(ed_OnClick);	
		        }
        	}
            
            // 選定用圖片
            m_ItemObjList[idx].FocusPic = g_Func.GetChildComponent<UISprite>(FShowObj, string.Format(C_parent_Items_FocusPic, idx));
            if (m_ItemObjList[idx].FocusPic!=null)
            {
            	if (uiPic!=null)
            	{
	            	// The highlight is drawn above the empty-slot background. The item picture and
	            	// the quantity label are both placed one depth above the highlight.
	            	m_ItemObjList[idx].FocusPic.depth = uiPic.depth + 1;
	            }
            	
	            m_ItemObjList[idx].ItemPic = AddChild(m_ItemObjList[idx].FocusPic, false);
	            SetSpriteObjActive(m_ItemObjList[idx].ItemPic, false);
	            
	            // 抓數量
	            if (m_ItemObjList[idx].FocusPic!=null && m_ItemObjList[idx].FocusPic.transform.parent!=null)
	            {
	            	m_ItemObjList[idx].Quant = NGUITools.AddChild<UILabel>(m_ItemObjList[idx].FocusPic.transform.parent.gameObject);
	            	if (WL.GameManager!=null )
	            	{
	            		m_ItemObjList[idx].Quant.trueTypeFont = WL.GameManager.DefaultFont;
	            	}
	            	m_ItemObjList[idx].Quant.color = Color.black;
	            	m_ItemObjList[idx].Quant.depth = m_ItemObjList[idx].FocusPic.depth + 1;
	            	// InitPos is set only when the highlight has a parent. ModifyItemPicPos starts
	            	// from it.
	            	m_ItemObjList[idx].InitPos = m_ItemObjList[idx].FocusPic.transform.localPosition;
	            	// Positioned at (-17,-15) inside the slot's parent object.
	            	m_ItemObjList[idx].Quant.transform.localPosition = C_ItemQuantPos;
	            	g_Func.SetLabelShow(m_ItemObjList[idx].Quant, string.Empty);
	            }
	            
	            // Highlights start hidden. OnAppearDo fills the slots and turns on highlights
	            // later.
	            SetSpriteObjActive(m_ItemObjList[idx].FocusPic, false);
        	}
        }
	}
	
	/// <summary>
	/// Returns null when the source sprite or its parent is missing. Otherwise the copy sits at the
	/// source's position with unit scale and depth + 1.
	/// </summary>
	UISprite AddChild(UISprite uipic, bool bActive)
	{
		UISprite uipic1 = null;
		
		if (uipic!=null && uipic.transform.parent!=null)
	    {
	        uipic1 = NGUITools.AddChild<UISprite>(uipic.transform.parent.gameObject);
	        if (uipic1!=null)
	        {
		        g_Func.SetGOActive(uipic1.gameObject, bActive);
		        uipic1.transform.localScale 	= Vector3.one;
		        uipic1.depth 					= uipic.depth + 1;
				uipic1.transform.localPosition	= uipic.transform.localPosition;
	        }
	    }
	    
		return uipic1;
	}
	
    /// <summary>
    /// Only showing triggers a refresh. Hiding does nothing beyond dropping the cached player.
    /// </summary>
    public override void OnShowStateChange()
    {
        if (FShowObj==null)
        {
            return;
        }
        
        m_Player = null;
        if (Visible)
        {
            OnAppearDo();
        }
        else
        {
          
        } 
    }
    
    /// <summary>
    /// Every slot is redrawn and the stone slot stays highlighted. The equipment picture and all
    /// fires are hidden, and the crystal panel is filled from the stone slot's current ID and
    /// quantity.
    /// </summary>
    void OnAppearDo()
    {
        FreshAllItemInfo();
        
        if (m_ConfuseStoneManager!=null)
        {
            SetGridFocusActive(m_ConfuseStoneManager.mbyThingGridIdx, true);
        }
        
        SetSpriteObjActive(m_EquipPic, false);
        ClearAllFireEffectInActive();
        
        // 混沌石
        if (m_ConfuseStoneManager!=null && mPlayer!=null)
        {
            SetAndShowCrystalInfo(mPlayer.Thing[m_ConfuseStoneManager.mbyThingGridIdx].ID, 
            	mPlayer.Thing[m_ConfuseStoneManager.mbyThingGridIdx].Quant);
        }
    }
    
	/// <summary>
	/// The index must be in range for both the player's Thing array and m_ItemObjList. A slot is
	/// drawn only when both ID and quantity are nonzero; otherwise its picture is hidden and its
	/// label cleared.
	/// </summary>
	void FreshOneItemInfo(byte byIdx)
	{
		if (mPlayer==null)
		{
			return;
		}
		
		if (byIdx==0 || byIdx>=mPlayer.Thing.Length)
		{
			return;
		}
		
		if (byIdx==0 || byIdx>=m_ItemObjList.Length)
		{
			return;
		}
		
		bool bIsShowInfo = mPlayer.Thing[byIdx].ID>0 && mPlayer.Thing[byIdx].Quant>0;
        if (m_ItemObjList[byIdx].ItemPic!=null)
        {
            SetSpriteObjActive(m_ItemObjList[byIdx].ItemPic, bIsShowInfo);
            if (bIsShowInfo)
            {
                gGameRuleFunc.SetItemPic(m_ItemObjList[byIdx].ItemPic, mPlayer.Thing[byIdx], C_PicSize);
                ModifyItemPicPos(m_ItemObjList[byIdx], mPlayer.Thing[byIdx].ID); 
            }
        }
	
		// 顯示數字量
		g_Func.SetLabelShow(m_ItemObjList[byIdx].Quant, bIsShowInfo ? mPlayer.Thing[byIdx].Quant.ToString() : string.Empty);
	}
	
	void FreshAllItemInfo()
	{
		if (mPlayer!=null)
		{
			// Walks the full Thing array. Indices past 50 are rejected inside FreshOneItemInfo.
			for (int idx=1; idx<mPlayer.Thing.Length; idx++)
			{
				FreshOneItemInfo((byte)idx);
			}
		}
	}
	
    /// <summary>
    /// Incremental update: for new 3 and old 5, slot 6 is hidden, slot 3 becomes Big and slot 4
    /// Small, and slot 5 is left as it was. For new 4 and old 3, slot 4 becomes Big and slot 5
    /// Small.
    /// </summary>
    public void FreshFireEffect(byte byNewLv, byte byOldLv)
    {
        if (byNewLv==0 || byNewLv>=m_FirePicList.Length)
        {
            return;
        }
        
        if (byNewLv<byOldLv && (byOldLv+1)<m_FirePicList.Length)
        {
            SetSpriteObjActive(m_FirePicList[byOldLv+1].FirePic, false);
        }
        
        SetFireKind(m_FirePicList[byNewLv],E_FireKind.Big);
        
        byNewLv = (byte)(byNewLv+1);
        if (byNewLv<m_FirePicList.Length)
        {
             SetFireKind(m_FirePicList[byNewLv],E_FireKind.Small);
        }
    }
    
    /// <summary>
    /// Full redraw: level 2 gives Big in slots 1–2 and Small in slot 3. Level 0 leaves only slot 1
    /// Small, and level 16 shows all Big with no Small.
    /// </summary>
    public void FreshAllFireEffect(byte byNewLv)
    {
    	ClearAllFireEffectInActive();
        
        for (int idx=1; idx<m_FirePicList.Length; idx++)
        {
        	if (idx>byNewLv)
        	{
        		break;
        	}
        	
        	if (m_FirePicList[idx].FirePic==null)
        	{
        		continue;
        	}
        	
        	SetFireKind(m_FirePicList[idx],E_FireKind.Big);
        }

        byNewLv = (byte)(byNewLv+1);
        if (byNewLv<m_FirePicList.Length)
        {
             SetFireKind(m_FirePicList[byNewLv],E_FireKind.Small);
        }
    }
    
    /// <summary>
    /// When this slot is the stone slot, the crystal panel is refreshed too. The slot's picture is
    /// redrawn, and its highlight is dropped once it is empty.
    /// </summary>
    public void FreshStoneInfo(byte byIdx)
    {
    	ushort	wID;
    	ushort	wQuant;
        if (mPlayer==null)
        {
            return;
        }
        
        if (byIdx==0 || byIdx>=mPlayer.Thing.Length)
        {
            return;
        }
                
        // 混沌結晶石
        byte byCrystalIdx = m_ConfuseStoneManager.mbyThingGridIdx;
        if (byCrystalIdx>0 && byCrystalIdx== byIdx)
        {
        	wID 	= mPlayer.Thing[byIdx].ID;
        	wQuant 	= mPlayer.Thing[byIdx].Quant;
			SetAndShowCrystalInfo(wID, wQuant);
        }
        
        // 物品更新
        FreshOneItemInfo(byIdx);
        
        if (mPlayer.Thing[byIdx].ID==0 || mPlayer.Thing[byIdx].Quant==0)
        {
            SetGridFocusActive(byIdx, false); 
        }
    }
    
    /// <summary>
    /// The struct arrives by value, but ItemPic is a reference, so the move sticks. With 54×54
    /// cells a _2X2 item shifts by (+27,-27), a _1X2 by (0,-27) and a _2X1 by (+27,0); other sizes
    /// stay at InitPos.
    /// </summary>
    void ModifyItemPicPos(rItemObj itemobj, ushort wItemID)
    {
        if (itemobj.ItemPic==null)
        {
            return;
        }
        
        if (wItemID==0)
        {
            return;
        }
        
        Game.Type.TPoint item_size = CTRE_ItemGrid.GetItemSize(wItemID);
        itemobj.ItemPic.transform.localPosition = itemobj.InitPos;
        
        // 依資料作位置調整
        Vector3 	v3Pos = itemobj.InitPos;
        if (item_size.Equals( Game.Type.TPoint._1X2 ) )
        {
            v3Pos.y = v3Pos.y-m_v2UIGridCellSize.y/2f;
        }
        else if (item_size.Equals( Game.Type.TPoint._2X1 ) )
        {
            v3Pos.x = v3Pos.x+m_v2UIGridCellSize.x/2f;
        }
        else if (item_size.Equals( Game.Type.TPoint._2X2 ) )
        {
            v3Pos.y = v3Pos.y-m_v2UIGridCellSize.y/2f;
            v3Pos.x = v3Pos.x+m_v2UIGridCellSize.x/2f;
        }
        itemobj.ItemPic.transform.localPosition = v3Pos;
    }
    
	void ClearAllFireEffectInActive()
	{
		for (int idx=1; idx<m_FirePicList.Length; idx++)
		{
			SetSpriteObjActive(m_FirePicList[idx].FirePic, false);
		}
	}
    
    /// <summary>
    /// The crystal picture and count appear only when both ID and quantity are nonzero. Otherwise
    /// the picture is hidden and the label cleared.
    /// </summary>
    void SetAndShowCrystalInfo(ushort wID, ushort wQuant)
    {
        bool bIsShow = false;
        // 設置顯示
        if (wID>0 && wQuant>0)
        {
        	bIsShow = true;
        }
        SetSpriteObjActive(m_CrystalPic, bIsShow);
        if (bIsShow)
        {
        	gGameRuleFunc.SetItemPic(m_CrystalPic, wID, C_PicSize);
        }
        
        g_Func.SetLabelShow(m_CrystalQuant, bIsShow ? wQuant.ToString() : string.Empty);
    }
    
    /// <summary>
    /// Index 0, which means no selection, and out-of-range indices are ignored, so callers may pass
    /// an unset index.
    /// </summary>
    void SetGridFocusActive(byte byIdx, bool bActive)
    {
        if (byIdx==0 || byIdx>=m_ItemObjList.Length)
        {
            return;
        }
        
        SetSpriteObjActive(m_ItemObjList[byIdx].FocusPic, bActive);
    }
    
    /// <summary>
    /// Drops both slot highlights and resets the manager through Clear. It then closes the item
    /// info popup before the form disappears.
    /// </summary>
    void DoDisappear()
    {
        byte byIdx = m_ConfuseStoneManager.mbyEnhanceItemIdx;
        
        if (byIdx>0 && byIdx<m_ItemObjList.Length)
        {
            SetSpriteObjActive(m_ItemObjList[byIdx].FocusPic, false);
        }
        
        if (m_ConfuseStoneManager!=null)
        {
            SetGridFocusActive(m_ConfuseStoneManager.mbyEnhanceItemIdx, false);
            SetGridFocusActive(m_ConfuseStoneManager.mbyThingGridIdx, false);
            m_ConfuseStoneManager.Clear();
        }
        
        if (CMainForm.Instance!=null)
        {
        	CMainForm.Instance.PopInfoClose();
        }
        
        Disappear();
    }
    
    /// <summary>
    /// The checks run in order: a stone slot is chosen, equipment is chosen, the equipment slot is
    /// not empty, the stone quantity is nonzero, the stone has a nonzero EnhanceToolKind, the level
    /// is known and the next level is at most 16. The empty and zero-quantity cases return without
    /// a message.
    /// </summary>
    void DoUse()
    {       
        if (m_ConfuseStoneManager==null)
        {
            return;
        }
        
        if (mPlayer==null)
        {
            return;
        }
        
        ushort 	wItemID 	= 0;
        ushort 	wItemID1	= 0;	// 混沌結晶石
        ushort	wQuant		= 0;	// 混沌結晶石數量		
        byte   byEquipIdx  = m_ConfuseStoneManager.mbyEnhanceItemIdx;
        byte   byGridIdx    = m_ConfuseStoneManager.mbyThingGridIdx;
        int    iPreLv = 0;
        int    iAftLv = 0;
        
        // 檢查道具持有數量
        if (byGridIdx==0) 
        {
	        Game.Logic.UIHandle.AC_shortMsgForm.showMsg("請使用混沌結晶石類的道具來進行強化", 1f);
	        return;
        }
        
        // 是否有待嵌裝備
        if (byEquipIdx==0)
        {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("請選擇需被強化的裝備", 1f);
            return;
        }
        
        wItemID = mPlayer.Thing[byEquipIdx].ID;
        wItemID1 = mPlayer.Thing[byGridIdx].ID;
        wQuant = mPlayer.Thing[byGridIdx].Quant;
        if (wItemID==0)
        {
        	return;
        }
        
        if (wQuant==0)
        {
        	return;
        }

        // 是否為潛力石
        if (Game.Data.DataMgrs.ItemData.EnhanceToolKind(wItemID1)==0)
        {
        	Game.Logic.UIHandle.AC_shortMsgForm.showMsg("請使用混沌結晶石類的道具來進行強化", 1f);
	        return;
        }
        
        iPreLv = GetLv(byEquipIdx);
        if (iPreLv==-1)
        {
            return;
        }
        
        // For example, equipment at level 16 gives 17 and is refused with the cap message.
        iAftLv=(iPreLv+1);
        if (iAftLv>16)
        {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("己達最大上限", 1f);
            return;
        }
        
        string sendStr;
        
        // 被強化裝備位置
        sendStr = Game.Connect.CBaseConnect.ByteToChar(byEquipIdx);  
        
        // 混沌結晶位置
        sendStr += Game.Connect.CBaseConnect.ByteToChar(byGridIdx);
        
        // 扣混沌結晶石及強化裝備
        WL.GameManager.FConnect.SedMessage((byte)23, (byte)127, sendStr);
    }
    
    /// <summary>
    /// Returns 0 when the item has no MagicSparId. Otherwise it returns the row 1–16 whose
    /// EquipAttrValueAry[row,1] equals the id, so a match in row 5 gives level 5. It returns -1
    /// when no row matches or the index is out of range.
    /// </summary>
    int GetLv(byte byThingGridIdx)
    {
        int	 iLv	= -1;
        
        if (byThingGridIdx==0 || byThingGridIdx>=mPlayer.Thing.Length)
        {
            return iLv;
        }
        
        ushort wMagicSparId = mPlayer.Thing[byThingGridIdx].MagicSparId;
        if (wMagicSparId==0)
        {
            return 0;
        } // if  
        
        for (int idx=1;idx<=16;idx++)
        {
            if (wMagicSparId==gRoleConst.EquipAttrValueAry[idx,1])
            {
                iLv=idx;
                break;
            }
        } // for 
        
        return iLv;
    }

    // -------------------------------------------------------------------------
    void SetSelectItem(int iItemIdx)
    {
        bool bIsSucceed = false;
        bool bIsEquip 	= true;
        if (mPlayer==null)
        {
            return;
        }
        
        // Only slots 1–50 are accepted, matching the slot buttons bound in OnCreateDo.
        if (iItemIdx<=0 || iItemIdx>50)
        {
            return;
        }
        
        if (m_ConfuseStoneManager==null)
        {
            return;
        }
        
        CTCY_EquipImage	kTCY_EquipImage	= null;
        int 			iPreLv			= 0;
        ushort			wThingID		= mPlayer.Thing[iItemIdx].ID;
        byte			byTmp			= mPlayer.Thing[iItemIdx].Quant;
        byte            byOldIdx        = m_ConfuseStoneManager.mbyEnhanceItemIdx;
 
        // A slot counts as usable only when both its ID and quantity are nonzero.
        bIsSucceed     = wThingID>0 && byTmp>0;  // 判斷此格是否可使用
        kTCY_EquipImage = Game.Logic.UIHandle.UI_ItemForm.ItemImage[iItemIdx];
        // The info popup opens for every click, even on an empty slot. The last argument is true
        // for slots above 25.
        CMainForm.Instance.ShowPopItemInfo(true, kTCY_EquipImage, Game.Type.E_PopInfoShowkind.Enhance, (iItemIdx>25) );
        
        // Clicking an empty slot hides the equipment picture, unhighlights the previous equipment
        // slot and closes the popup. Both manager indices stay as they were.
        if (wThingID==0)
        {
            SetSpriteObjActive(m_EquipPic, false);
            SetGridFocusActive(byOldIdx, false);
            if (CMainForm.Instance!=null)
        	{
        		CMainForm.Instance.PopInfoClose();
        	}
            return;
        }

        // Stone-type items skip every equipment check. They simply become the new stone slot, and
        // the highlight moves with them.
        if (Game.Data.DataMgrs.ItemData.EnhanceToolKind(wThingID)>0)
        {
            SetGridFocusActive(m_ConfuseStoneManager.mbyThingGridIdx, false);
            m_ConfuseStoneManager.mbyThingGridIdx = (byte)iItemIdx;
            FreshStoneInfo((byte)iItemIdx);
            SetGridFocusActive(m_ConfuseStoneManager.mbyThingGridIdx, true);
            return;
        }
       
        if (bIsSucceed)
        {
            SetSpriteObjActive(m_EquipPic, false);
            SetGridFocusActive(byOldIdx, false);
            // Each check runs only while bIsEquip is still true, so only the first failing rule
            // shows its message.
            if (bIsEquip && Game.Logic.UIHandle.UI_ItemForm.ItemImage[iItemIdx].SelectedKind!=0)
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("物品鎖定中,無法執行操作", 1f);
                bIsEquip = false;
			}
            // A slot that is not idle is refused without any message.
            if (bIsEquip && !WL.GameManager.ThingManage.ThingIsIdle(iItemIdx))
            {
                bIsEquip = false;
            }
            if (bIsEquip && Game.Data.DataMgrs.ItemData.IsShopWeapon(wThingID))
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("此裝備不可強化", 1f);
                bIsEquip = false;
            }
            if (bIsEquip && Game.Data.DataMgrs.ItemData.IsCanCompound(wThingID) > 0)
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("此裝備不可強化", 1f);
                bIsEquip = false;
            }
            if (bIsEquip && !Game.Data.DataMgrs.ItemData.IsEquipItemId(wThingID))
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("非裝備類不可使用", 1f);
                bIsEquip = false;
            }
            if (bIsEquip && Game.Data.DataMgrs.ItemData.GetKind(wThingID) == 11)  // 槍類不可放入
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("槍類不可放入", 1f);
                bIsEquip = false;
            }
            if (bIsEquip && Game.Data.DataMgrs.ItemData.GetFitType(wThingID) == 6 && Game.Data.DataMgrs.ItemData.GetSpec(wThingID) != 142)  // 時裝
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("此裝備不可強化", 1f);
                bIsEquip = false;
            }
            
            iPreLv = GetLv((byte)iItemIdx);
            // GetLv returning -1 means the spar id matched no level row, and the item is refused.
            if (bIsEquip && iPreLv==-1)
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("已經鑲嵌過了", 1f);
                bIsEquip = false;
            }

            // 是否能加入待處理選單
            if (bIsEquip)
            {
                gGameRuleFunc.SetItemPic(m_EquipPic, mPlayer.Thing[iItemIdx], C_PicSize);
                m_ConfuseStoneManager.mbyEnhanceItemIdx = (byte)iItemIdx;
                m_ConfuseStoneManager.SetPreLv((byte)iPreLv);
                FreshAllFireEffect( (byte)iPreLv);
				SetSpriteObjActive(m_ItemObjList[iItemIdx].FocusPic, true);
            }
            else
            {
                bIsSucceed = false;
            }
        }
        
        // Reached on any refusal, and also when the slot has an ID but zero quantity. The
        // equipment selection and all fires are cleared.
        if (!bIsSucceed)
        {
            m_ConfuseStoneManager.mbyEnhanceItemIdx = 0;
            ClearAllFireEffectInActive();
        }

        SetSpriteObjActive(m_EquipPic, bIsSucceed);
        // After a failure the index is 0, so this call does nothing.
        SetGridFocusActive(m_ConfuseStoneManager.mbyEnhanceItemIdx, bIsSucceed);    // [可強化裝備] 的格子
        
        // Clicking a different slot removes the old equipment slot's highlight.
        if (byOldIdx>0 && byOldIdx!=iItemIdx && byOldIdx<m_ItemObjList.Length)
        {
            SetSpriteObjActive(m_ItemObjList[byOldIdx].FocusPic, false);
        }
    }

    // -------------------------------------------------------------------------
    void SetSpriteObjActive(UISprite uipic, bool bActive)
    {
        if (uipic!=null)
        {
            g_Func.SetGOActive(uipic.gameObject, bActive);
        }
    }

    // -------------------------------------------------------------------------
    void SetFireKind(rFireObjs fireObjs, E_FireKind eFireKind)
    {
        if (fireObjs.FirePic==null)
        {
            return;
        }
        
        if (fireObjs.FirePic.atlas==null)
        {
            return;
        }
        
        g_Func.SetGOActive(fireObjs.FirePic.gameObject, true);
        fireObjs.FirePic.transform.localPosition = fireObjs.InitPos;
        string  strTmp = C_BigFirePicPrefix;
        if (eFireKind==E_FireKind.Small)
        {
            strTmp = C_SmallFirePicPrefix;
            fireObjs.FirePic.transform.localPosition = fireObjs.InitPos + new Vector3(-1f,6f,0f);
        }
        else if (eFireKind==E_FireKind.Big)
        {
            fireObjs.FirePic.transform.localPosition = fireObjs.InitPos + new Vector3(0f,12f,0f);
        }
        fireObjs.FirePic.spriteName = strTmp + "01";
        fireObjs.FirePic.MakePixelPerfect();
        fireObjs.FirePicAnim.namePrefix = strTmp;
        fireObjs.FirePicAnim.framesPerSecond = 5;
        fireObjs.FirePicAnim.loop = true;
        fireObjs.FirePicAnim.ResetToBeginning();
        fireObjs.FirePicAnim.Play();
    }
    
    public bool GetVisible()
    {
        return Visible;;
    }
	#endregion
}
