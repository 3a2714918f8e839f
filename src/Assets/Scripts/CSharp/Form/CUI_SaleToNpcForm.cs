/*
 * Lets the player mark inventory grids to sell to an NPC store and sends the chosen slots to the
 * server. Appear stores the store kind, and OnCreateDo links the labels and buttons and builds a
 * 10 by 5 grid. Each grid click goes to DoSelectOne, which checks the item and toggles its
 * SelectedKind between 0 and 3. It then calls OnShowStateChange, whose CalcTotalSaleGold refreshes
 * the sale total and mTotalSaleGridNum. OnClickConfirm needs that count to be above zero; it sends
 * the marked slot indexes and the store kind, then clears every mark.
 */
using System.Threading;//Thread.Sleep(Int32);
using System;
using UnityEngine;
using System.Diagnostics; //for Debug.Assert...

using Game.Type;
using Game.Utility;
using Game.Logic;
using static Game.Logic.UIHandle;
using Game.Connect;
using Game.Data;

using Game.Type.Thing;
using Game.Show.UI;

public class CUI_SaleToNpcForm : CUI_ItemGridForm
{
	/// <summary>
	/// Number of grids counted by the last CalcTotalSaleGold run; OnClickConfirm sends nothing
	/// while it is zero.
	/// </summary>
	private int                mTotalSaleGridNum;
    private UISprite           mPicWordSaleKind;
    private UILabel            mLabCurrentGold;
    private UILabel            mLabSumSaleGold;

    /// <summary>
    /// Chooses which sellability check DoSelectOne uses and is sent as the last character of the
    /// confirm message.
    /// </summary>
    private E_NpcStoreKind mStoreKind = E_NpcStoreKind.Thing;

	public CUI_SaleToNpcForm()
	{
    }

    /// <summary>
    /// Returns the in-game player's thing array, or null when there is no player.
    /// </summary>
    protected override CBaseThing[] FRefThingAry
    {
        get
        {
            if(WL.InGamePlayer != null)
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
            return (0.0f); //from left
        }
    }
    public override float C_GridStartY 
    { 
        get
        {
            return (0.0f); //from down
        }
    }

	public override string MyObjName
	{
		get
		{
			return "Form_SaleToNpc";
		}
	}

    public override void OnCreateDo()
    {
        LinkAllObj();
    }

    public override void OnShowStateChange()
    {
        if (mPicWordSaleKind != null)
        {
            // The sprite name is built from the enum name, so Equip gives "Word_Equip".
            mPicWordSaleKind.spriteName = "Word_" + mStoreKind.ToString();
        }
        if (mLabCurrentGold != null)
        {
            if (WL.InGamePlayer != null)
            {
                mLabCurrentGold.text = WL.InGamePlayer.Gold.ToString();
            }
            else
            {
                mLabCurrentGold.text = "0";
            }
        }
        if (mLabSumSaleGold != null)
        {
            mLabSumSaleGold.text = CalcTotalSaleGold().ToString();
        }
        if ( m_oShow != null )
            UI_ItemForm.UpdateItemImage();
    }

	public void Appear(E_NpcStoreKind eKind)
	{
        // The kind is stored before base.Appear so that it is already in place when the form
        // appears.
        mStoreKind = eKind;
        base.Appear();
	}

	public override void Disappear()
	{
		// Only a visible form re-enables server event requests and unmarks its grids; the item
		// popup is hidden after base.Disappear in either case.
		if ( Visible )
		{
		    WL.GameManager.EventManage.IsCanAskServerEvent = true;
            ClearSelected();
		}

		base.Disappear();

		if (CMainForm.Instance != null)
			CMainForm.Instance.ShowPopItemInfo(false, null, E_PopInfoShowkind.None);
	}

	void Start()
	{
        m_bCloseDestroyed = true;
	}

	private void FirstGridInitDelg()
	{
        // The click delegate passes the grid's gameObject to DoSelectOne, which reads the slot
        // number from that object's name.
        UIEventTrigger ModelGriduiTrigger = go_ItemGrid.GetComponent<UIEventTrigger>();
        if (ModelGriduiTrigger != null)
        {
            EventDelegate clickdelg = new EventDelegate(this, "DoSelectOne");
            clickdelg.parameters[0] = new EventDelegate.Parameter(go_ItemGrid, "gameObject");
            ModelGriduiTrigger.onClick.Add(clickdelg);
        }
        ItemImage[1].GroupedToggle.group = 104;
	}

	private void Sub_BtnAddFunc(GameObject oParent, String strBtnName, String strMethodName)
	{
		UIButton btnCtl = g_Func.GetChildComponent<UIButton>(oParent, strBtnName);
		if (btnCtl != null)
		{
			// Existing handlers are cleared first so that repeated calls leave one handler instead
			// of stacking several.
			btnCtl.onClick.Clear();
			btnCtl.onClick.Add(new EventDelegate(this, strMethodName));
		}

	}

	void LinkAllObj()
	{
        // Without the show object or its "Go_SetActive" child, the fields stay null, which the
        // null checks in OnShowStateChange allow for.
        if (!m_oShow) return;

        Transform t = m_oShow.transform.FindChild("Go_SetActive");
        if (!t) return;

        mPicWordSaleKind = g_Func.GetChildComponent<UISprite>(t.gameObject, "Pic_SaleKind");
        mLabCurrentGold = g_Func.GetChildComponent<UILabel>(t.gameObject, "Lab_CurrentGold");
        mLabSumSaleGold = g_Func.GetChildComponent<UILabel>(t.gameObject, "Lab_TotalSaleGold");
        g_Func.UIBtnAddClickMethod(t.gameObject, "Btn_OK", this, "OnClickConfirm");
        g_Func.UIBtnAddClickMethod(t.gameObject, "Btn_Close", this, "Disappear");
        g_Func.UIBtnAddClickMethod(t.gameObject, "Btn_Close_s", this, "Disappear");

        // The grid is 10 by 5, and the loops over slots 1 to 50 cover it.
        DoCreateGrids(t.gameObject, FirstGridInitDelg, E_FormType.SaleToNpc, Game.Type.E_Itemkind.Body, C_GridStartX, C_GridStartY, 10, 5, false, true );
    }

    void DoSelectOne(GameObject oSele)
    {
        if (!(bool)FShowObj)
            return;

        if ( ItemImage == null )
            return;

        int iSele = 0;
        // A grid whose name is not a number is ignored.
        if (!int.TryParse(oSele.name, out iSele))
            return;

        // Slots 1 to 25 and 26 to 50 open the item popup with different arguments; the popup opens
        // before the idle and sellability checks.
        if (iSele > 0 && iSele < 26)
        {
            CMainForm.Instance.ShowPopItemInfo(true, ItemImage[iSele], E_PopInfoShowkind.SaleToNpc);
        }
        else if (iSele <= 50 && iSele > 25)
        {
            CMainForm.Instance.ShowPopItemInfo(true, ItemImage[iSele], E_PopInfoShowkind.SaleToNpc, false);
        }

        // A slot already in use elsewhere shows a short message and cannot be marked.
        if ( ! WL.GameManager.ThingManage.ThingIsIdle ( iSele ))
        {
            AC_shortMsgForm.showMsg( "此物品已經被選做其他用途, 無法交易", 2.0f);
            return ;
        }

		if (ItemImage[iSele] == null || ItemImage[iSele].ID <= 0)
			return;

        int iCheckInt = 0;
        switch (mStoreKind)
        {
            case E_NpcStoreKind.Equip:
                iCheckInt = DataMgrs.ItemData.IsCanSellEquipToNpc(ItemImage[iSele].ID);
                break;
            case E_NpcStoreKind.Thing:
                iCheckInt = DataMgrs.ItemData.IsCanSellItemToNpc(ItemImage[iSele].ID);
                break;
        }
        // Zero means the item may be sold. Codes 1 and 255 show their own messages, and any other
        // non-zero code returns with no message.
        switch(iCheckInt)
        {
            case 1 :
                AC_shortMsgForm.showMsg("此物品不可賣給Npc", 2.0f);
                break;
            case 255:
                AC_shortMsgForm.showMsg("此Npc不收受此物品", 2.0f);
                break;
            default: break;
        }
        if (iCheckInt != 0)
            return;

        // Value 3 marks a grid as chosen for sale and blocks dragging; a second click returns it
        // to 0. Any other SelectedKind leaves the grid unchanged and skips the refresh.
        switch (UI_ItemForm.ItemImage[iSele].SelectedKind)
        {
            case 0:
                UI_ItemForm.ItemImage[iSele].SelectedKind = 3;
                UI_ItemForm.ItemImage[iSele].canDrag = false;
                break;
            case 3:
                UI_ItemForm.ItemImage[iSele].SelectedKind = 0;
                UI_ItemForm.ItemImage[iSele].canDrag = true;
                break;
            default: return;
        }
        OnShowStateChange();
    }

    private int CalcTotalSaleGold()
    {
        int iResult = 0;
        mTotalSaleGridNum = 0;
        // Only grids marked 3 that hold valid item data count. For example, prices 5 × 3 pieces
        // and 10 × 1 piece give 25 gold and a count of 2.
        for (int i = 1; i <= 50; i++)
        {
            if (ItemImage[i] == null || ItemImage[i].ID <= 0)
                continue;

            if (UI_ItemForm.ItemImage[i].SelectedKind != 3)
                continue;

            COneItemData tmpAssistData = DataMgrs.ItemData.GetOneItem(ItemImage[i].ID);
            if (tmpAssistData.ID <= 0)
                continue;

            mTotalSaleGridNum++;
            iResult += tmpAssistData.SellPrice * ItemImage[i].number;
        }
        return iResult;
    }

    private void ClearSelected()
    {
        for (int i = 1; i <= 50; i++)
        {
            // Skips every grid that is not marked 3 and resets the marked ones to 0 with dragging
            // allowed.
            if (UI_ItemForm.ItemImage[i] != null && UI_ItemForm.ItemImage[i].SelectedKind != 3)
                continue;

            if (UI_ItemForm.ItemImage[i] != null)
            {
                UI_ItemForm.ItemImage[i].SelectedKind = 0;
                UI_ItemForm.ItemImage[i].canDrag = true;
            }
        }
        UI_ItemForm.UpdateItemImage();
    }

    void OnClickConfirm()
    {
        if (mTotalSaleGridNum <= 0)
            return;

        string strResult = string.Empty;
        // Each marked slot index becomes one character. With slots 3 and 7 marked, the string
        // holds the characters for 3 and 7, followed by the store kind's character.
        for (byte i = 1; i <= 50; i++)
        {
            if (UI_ItemForm.ItemImage[i].SelectedKind == 3)
            {
                strResult += CBaseConnect.ByteToChar( i );
            }
        }
        strResult += CBaseConnect.ByteToChar((byte)mStoreKind);
        WL.GameManager.FConnect.SedMessage(
            (byte)27,
            (byte)2,
            strResult
        );

        // Marks are cleared at once after sending, without waiting for a reply.
        ClearSelected();
        CMainForm.Instance.ShowPopItemInfo(false, null, E_PopInfoShowkind.None);
    }

}
