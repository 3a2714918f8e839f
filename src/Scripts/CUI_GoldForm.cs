/*
 * Shows a trade menu whose inner container Go_Active is switched on and off with Visible. At
 * creation, LinkAllObj finds the Go_SetActive child, binds the close button to Disappear, and
 * binds each trade button only when UIHandle supplies that trade form. Only the trade-item handler
 * opens a form; the other handlers just write a debug log entry.
 */
using UnityEngine;
using Game;
using Game.Utility;
using Utility = Game.Utility;
using Game.Logic;

public class CUI_GoldForm : CBaseForm
{
    /// <summary>
    /// Set by LinkAllObj to the Go_SetActive child; OnShowStateChange toggles it.
    /// </summary>
    public GameObject Go_Active;

    private CUI_TradePetForm m_TradePetForm;
    private CUI_TradeItemForm m_TradeItemForm;
    private CUI_TradeUtensilForm m_TradeUtensilForm;

    public CUI_TradePetForm TradePetForm
    {
        get { return m_TradePetForm; }
        set { m_TradePetForm = value; }
    }
    public CUI_TradeItemForm TradeItemForm
    {
        get { return m_TradeItemForm; }
        set { m_TradeItemForm = value; }
    }
    public CUI_TradeUtensilForm TradeUtensilForm
    {
        get { return m_TradeUtensilForm; }
        set { m_TradeUtensilForm = value; }
    }


    public override string MyObjName { get { return "Form_Gold"; } }
    //--------初始化--------
    public override void OnCreateDo()
    {

        LinkAllObj();

    }
    //--------顯示狀態改變--------
    public override void OnShowStateChange()
    {

        // If Go_SetActive was not found, Go_Active stays null and this call receives null.
        Utility.g_Func.SetGOActive(Go_Active, Visible);

    }
    public override void Appear()
    {
        base.Appear();
    }
    public override void Disappear()
    {
        base.Disappear();
    }

    private void LinkAllObj()
    {
        if (!m_oShow) return;
        // Visible stays false if Go_SetActive is missing, because the early return skips the
        // Visible = true at the end.
        Visible = false;

        Transform child = m_oShow.transform.FindChild("Go_SetActive");
        //1.-------設置隱藏Active-------
        if (child == null) return;

        Go_Active = child.gameObject;

        //點擊關閉按鈕
        Utility.g_Func.UIBtnAddClickMethod(Go_Active, "Btn_Close", this, "Disappear", true, false);

        //====================頁面控制連結開始===================//
        TradePetForm = UIHandle.UI_TradePetForm;
        // A button is bound only when its form exists and both the child and its UIButton are
        // found. onClick.Add is not preceded by Clear, so linking a second time would add a second
        // handler.
        if (TradePetForm != null)
        {
            child = Go_Active.transform.Find("Btn_TradePet");
            if (child != null)
            {
                UIButton btn_button = child.GetComponent<UIButton>();
                if (btn_button != null)
                {
                    btn_button.onClick.Add(new EventDelegate(this, "OpenForm_TradePet"));
                }
            }
        }


        TradeItemForm = UIHandle.UI_TradeItemForm;
        if (TradeItemForm != null)
        {
            child = Go_Active.transform.Find("Btn_TradeItem");
            if (child != null)
            {
                UIButton btn_button = child.GetComponent<UIButton>();
                if (btn_button != null)
                {
                    btn_button.onClick.Add(new EventDelegate(this, "OpenForm_TradeItem"));
                }
            }
        }


        TradeUtensilForm = UIHandle.UI_TradeUtensilForm;
        if (TradeUtensilForm != null)
        {
            child = Go_Active.transform.Find("Btn_TradeUtensil");
            if (child != null)
            {
                UIButton btn_button = child.GetComponent<UIButton>();
                if (btn_button != null)
                {
                    btn_button.onClick.Add(new EventDelegate(this, "OpenForm_TradeUtensil"));
                }
            }
        }

        Visible = true;

    }
    private void OpenForm_TradePet()
    {
        WL.DebugLog.AddLog("TradePet");
        return;
    }
    /// <summary>
    /// The button that calls this is bound only when TradeItemForm was non-null at link time.
    /// </summary>
    private void OpenForm_TradeItem()
    {
        WL.DebugLog.AddLog("TradeItem");
        TradeItemForm.TriggerAppear(); // 開啟背包欄位
        return;
    }
    private void OpenForm_TradeUtensil()
    {
        WL.DebugLog.AddLog("TradeUtensil");
        return;
    }
    private void OpenForm_KeepPet()
    {

        WL.DebugLog.AddLog("KeepPet");
        return;
    }
    private void OpenForm_KeepItem()
    {

        WL.DebugLog.AddLog("KeepItem");
        return;
    }
    private void OpenForm_KeepUtensil()
    {

        WL.DebugLog.AddLog("KeepUtensil");
        return;
    }




}
