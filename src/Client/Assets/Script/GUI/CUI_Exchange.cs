/*
 * Runs a top-up form with four sub-panels: a payment-kind chooser, a scrolling list of point
 * packages, and two panels for entering a card number and password. Choosing a kind fills the
 * package grid from the CExchangeData tables indexed by m_iKind. Tapping a package sends the
 * request on by that kind to MyCard_SDK, AlipayPlugin, WeixinPlugin or GStoreKitManager. The card
 * panels instead send the typed text through SendCardAddMoney. TriggerAppear closes an open shop
 * form and remembers it, and Disappear resets every panel and reopens that shop.
 */
using System;
using System.Security;
using UnityEngine;

public class CUI_Exchange : CBaseForm
{
    /// <summary>
    /// Kind chooser panel, shown first and again after each Reset.
    /// </summary>
    private GameObject m_ChoseKind = null;
    private GameObject m_ChosePoint = null;
    private GameObject m_9Card = null;
    private GameObject m_MyCard = null;

    private UIGrid uigrid = null;
    private UIPanel ScrollViewPanel = null;
    /// <summary>
    /// Payment kind chosen in OnClickChoseKind, then read by OnList1TagUp and DoSendMyCardSDKRefill
    /// to index the CExchangeData tables. Reset sets it back to 0.
    /// </summary>
    private int m_iKind = 0;

    private UIInput Input_Field = null;
    private UIInput Input_Pass = null;

    private UIInput Input_Field2 = null;
    private UIInput Input_Pass2 = null;

    private UILabel Label_Field = null;
    private UILabel Label_Pass = null;
    private UILabel Label_Field2 = null;
    private UILabel Label_Pass2 = null;

    /// <summary>
    /// Set by TriggerAppear when it closed the shop form; Disappear reads and clears it.
    /// </summary>
    private bool m_bNeedToShowShop = false;

    private CWeixinPlugin m_cWeixinPlugin = null;
    /// <summary>
    /// Adds the component the first time it is read. If AddComponent throws, the error is logged
    /// and null is returned, which is why OnList1TagUp checks for null.
    /// </summary>
    public CWeixinPlugin WeixinPlugin
    {
        get
        {
            if (m_cWeixinPlugin == null)
            {
                try
                {
                    m_cWeixinPlugin = this.gameObject.AddComponent<CWeixinPlugin>();
                }
                catch (Exception e)
                {
                	WL.DebugLog.AddErrLog(this, e);
                }
            }
            return m_cWeixinPlugin;
        }
    }
    private CAlipayPlugin m_cAlipayPlugin = null;
    public CAlipayPlugin AlipayPlugin
    {
        get
        {
            if (m_cAlipayPlugin == null)
            {
                try
                {
                    m_cAlipayPlugin = this.gameObject.AddComponent<CAlipayPlugin>();
                }
                catch (Exception e)
                {
                    WL.DebugLog.AddErrLog(this, e);
                }
            }
            return m_cAlipayPlugin;
        }
    }

    private MyCard_SDK_Plugin m_MyCard_SDK = null;
    /// <summary>
    /// Unlike the other two plugin properties, there is no try/catch here, so an exception from
    /// AddComponent reaches the caller.
    /// </summary>
    public MyCard_SDK_Plugin MyCard_SDK
    {
        get
        {
            if (m_MyCard_SDK == null)
            {
                m_MyCard_SDK = this.gameObject.AddComponent<MyCard_SDK_Plugin>();
            }
            return m_MyCard_SDK;
        }
    }

    void Start()
    {

    }

    public CUI_Exchange()
    {
    }

    public override string MyObjName
    {
        get
        {
            return "Form_Exchange";
        }
    }

    public override void OnCreateDo()
    {
        // Nothing is bound unless the shown object exists.
        if (!m_oShow)
        {
            return;
        }

        mbShowOnTopOnTouch = true;

        Transform cbChild = m_oShow.transform.Find("Sub_ChoseKind");
        if (cbChild != null)
        {
            m_ChoseKind = cbChild.gameObject;
            // OnClickChoseKind reads the kind by parsing the clicked object's name, and
            // OnList1TagUp chooses the payment path from that kind.
            Game.Utility.g_Func.CreateBtnClick(m_ChoseKind, "Btn_Mycard", 1.ToString(), this, "OnClickChoseKind");
            Game.Utility.g_Func.CreateBtnClick(m_ChoseKind, "Btn_9card", 2.ToString(), this, "Open9Card");
            Game.Utility.g_Func.UIBtnAddClickMethod(m_ChoseKind, "Btn_MycardCard", this, "OpenMyCard");
            Game.Utility.g_Func.CreateBtnClick(m_ChoseKind, "Btn_Alipay", 3.ToString(), this, "OnClickChoseKind");
            Game.Utility.g_Func.CreateBtnClick(m_ChoseKind, "Btn_WeiXin", 4.ToString(), this, "OnClickChoseKind");
            Game.Utility.g_Func.UIBtnAddClickMethod(m_ChoseKind, "Btn_Close_s", this, "Disappear");
        }

        cbChild = m_oShow.transform.Find("Sub_ChosePoint");
        if (cbChild != null)
        {
            m_ChosePoint = cbChild.gameObject;
            Game.Utility.g_Func.UIBtnAddClickMethod(m_ChosePoint, "Btn_Close_s", this, "Disappear");
            // Grid and scroll panel are kept so that OnClickChoseKind can fill rows and Reset can
            // clear them and restore the scroll position.
            uigrid = Game.Utility.g_Func.GetChildComponent<UIGrid>(m_ChosePoint, "Scroll View/Grid");
            ScrollViewPanel = Game.Utility.g_Func.GetChildComponent<UIPanel>(m_ChosePoint, "Scroll View");
        }

        cbChild = m_oShow.transform.Find("Sub_9Card");
        if (cbChild != null)
        {
            m_9Card = cbChild.gameObject;
            Game.Utility.g_Func.UIBtnAddClickMethod(m_9Card, "Btn_Close_s", this, "Disappear");
            Game.Utility.g_Func.UIBtnAddClickMethod(m_9Card, "Btn_Model", this, "OnClick9CardRefill");
            cbChild = m_9Card.transform.Find("Input_Field");
            if (cbChild != null)
            {
                Input_Field = cbChild.GetComponent<UIInput>();
            }
            cbChild = m_9Card.transform.Find("Input_Pass");
            if (cbChild != null)
            {
                Input_Pass = cbChild.GetComponent<UIInput>();
            }
            // The refill handlers read the text of these Label children, not the UIInput values;
            // Reset clears the UIInput values.
            cbChild = m_9Card.transform.Find("Input_Field/Label");
            if (cbChild != null)
            {
                Label_Field = cbChild.GetComponent<UILabel>();
            }
            cbChild = m_9Card.transform.Find("Input_Pass/Label");
            if (cbChild != null)
            {
                Label_Pass = cbChild.GetComponent<UILabel>();
            }
        }

        cbChild = m_oShow.transform.Find("Sub_MyCard");
        if (cbChild != null)
        {
            m_MyCard = cbChild.gameObject;
            Game.Utility.g_Func.UIBtnAddClickMethod(m_MyCard, "Btn_Close_s", this, "Disappear");
            Game.Utility.g_Func.UIBtnAddClickMethod(m_MyCard, "Btn_Model", this, "OnClickMyCardRefill");
            cbChild = m_MyCard.transform.Find("Input_Field");
            if (cbChild != null)
            {
                Input_Field2 = cbChild.GetComponent<UIInput>();
            }
            cbChild = m_MyCard.transform.Find("Input_Pass");
            if (cbChild != null)
            {
                Input_Pass2 = cbChild.GetComponent<UIInput>();
            }
            cbChild = m_MyCard.transform.Find("Input_Field/Label");
            if (cbChild != null)
            {
                Label_Field2 = cbChild.GetComponent<UILabel>();
            }
            cbChild = m_MyCard.transform.Find("Input_Pass/Label");
            if (cbChild != null)
            {
                Label_Pass2 = cbChild.GetComponent<UILabel>();
            }
        }

        // Starting state has only the kind chooser visible; Reset restores this same state.
        Game.Utility.g_Func.SetGOActive(m_ChoseKind, true);
        Game.Utility.g_Func.SetGOActive(m_ChosePoint, false);
        Game.Utility.g_Func.SetGOActive(m_9Card, false);
        Game.Utility.g_Func.SetGOActive(m_MyCard, false);

        // Here the plugins are added right away, without the try/catch used by the lazy
        // properties.
        if (m_cWeixinPlugin == null)
        {
            m_cWeixinPlugin = this.gameObject.AddComponent<CWeixinPlugin>();
        }
        if (m_cAlipayPlugin == null)
        {
            m_cAlipayPlugin = this.gameObject.AddComponent<CAlipayPlugin>();
        }

        if (m_MyCard_SDK == null)
        {
            m_MyCard_SDK = this.gameObject.AddComponent<MyCard_SDK_Plugin>();
        }
    }
    void Update()
    {

    }

    public override void OnShowStateChange()
    {
        if (Visible)
        {
        }
        else
        {
        }
    }

    /// <summary>
    /// If the shop form is showing, it is closed and the flag is set so Disappear can reopen it.
    /// Memory release and bringing this form to the top follow.
    /// </summary>
    public override void TriggerAppear()
    {
        base.TriggerAppear();

        if (Game.Logic.UIHandle.UI_ShopForm.FShowObj)
        {
            m_bNeedToShowShop = true;
            Game.Logic.UIHandle.UI_ShopForm.Disappear();
        }

        Game.Utility.g_Func.DoOnceTryReleaseMem(true);
        Game.Logic.UIHandle.SetFormOnTop(MyObjName);
    }

    /// <summary>
    /// Reset and the shop reopening run only when the form is actually active. The shop reopens
    /// with ExchangeToShop set to its current type, the flag is cleared, and base.Disappear always
    /// runs.
    /// </summary>
    public override void Disappear()
    {
        if (FShowObj && FShowObj.activeSelf)
        {
            Reset();

            if (m_bNeedToShowShop)
            {
                Game.Logic.UIHandle.UI_ShopForm.ExchangeToShop = Game.Logic.UIHandle.UI_ShopForm.CurrentShopType;
                Game.Logic.UIHandle.UI_ShopForm.TriggerAppear();
            }
            m_bNeedToShowShop = false;
        }
        base.Disappear();
    }

    /// <summary>
    /// Fills grid rows 1 to Num, where Num is the kind's money-table length minus one, so index 0
    /// of each table is never shown. For example, a table with 6 entries gives rows 1 to 5.
    /// Afterwards the chooser is hidden and the point list is shown.
    /// </summary>
    public void OnClickChoseKind(GameObject GO)
    {
        if (uigrid == null)
        {
            return;
        }
        if (GO != null)
        {
            // When GO is null, the kind already stored is kept, so the list is rebuilt for that
            // kind.
            m_iKind = int.Parse(GO.name);
        }

        int Num = CExchangeData.C_MoneyTabel[m_iKind].Length - 1;
        UIButton cbChild = null;
        UILabel Label = null;
        Transform Tf_Child = null;
        string Coin_Unit = "TWD";
        // Kind 1 uses TWD, 2 uses HKD, 3 and 4 use CNY, and 5 and 6 use USD. Any other kind keeps
        // the TWD default.
        switch (m_iKind)
        {
            case 1:
                Coin_Unit = "TWD";
                break;
            case 5:
            case 6:
                Coin_Unit = "USD";
                break;
            case 2:
                Coin_Unit = "HKD";
                break;
            case 3:
            case 4:
                Coin_Unit = "CNY";
                break;
        }

        for (int i = 1; i <= Num; ++i)
        {
            // Existing grid children are reused by position. Rows beyond them are cloned from the
            // row filled in the previous pass.
            if (uigrid.transform.childCount >= i)
            {
                cbChild = uigrid.transform.GetChild(i - 1).GetComponent<UIButton>();
            }
            else
            {
                cbChild = CDupFunc.CloneGameObject<UIButton>(cbChild.gameObject, new Vector3());
            }
            // Each row is named by its table index so that OnList1TagUp can parse the name back
            // into that index.
            cbChild.gameObject.name = i.ToString();
            Game.Utility.g_Func.CreateBtnClick(uigrid.gameObject, cbChild.gameObject.name, i.ToString(), this, "OnList1TagUp");

            Tf_Child = cbChild.transform.Find("Label_Point");
            Label = Tf_Child.GetComponent<UILabel>();
            Label.text = CExchangeData.C_GoldTabel[m_iKind][i].ToString();

            Tf_Child = cbChild.transform.Find("Label_Money");
            Label = Tf_Child.GetComponent<UILabel>();
            Label.text = CExchangeData.C_MoneyTabel[m_iKind][i].ToString() + " " + Coin_Unit;

            Tf_Child = cbChild.transform.Find("Sprite/Label_Bonus");
            Label = Tf_Child.GetComponent<UILabel>();
            Label.text = "加贈" + CExchangeData.C_BonusTabel[m_iKind][i].ToString() + "點";
            // A zero bonus hides the bonus badge by turning off the label's parent.
            if (CExchangeData.C_BonusTabel[m_iKind][i] == 0)
            {
                Game.Utility.g_Func.SetGOParentActive(Label.gameObject, false);
            }
            else
            {
                Game.Utility.g_Func.SetGOParentActive(Label.gameObject, true);
            }
        }
        // Asks NGUI to lay out the grid again, since rows may have been added.
        uigrid.repositionNow = true;

        Game.Utility.g_Func.SetGOActive(m_ChoseKind, false);
        Game.Utility.g_Func.SetGOActive(m_ChosePoint, true);
    }

    /// <summary>
    /// Shows only the chooser again and destroys grid children from the last one down to index 1.
    /// The first child is kept, and OnClickChoseKind reuses it as row 1. It also restores the
    /// scroll panel's clip offset and position, sets m_iKind to 0 and clears all four inputs.
    /// </summary>
    private void Reset()
    {
        Game.Utility.g_Func.SetGOActive(m_ChoseKind, true);
        Game.Utility.g_Func.SetGOActive(m_ChosePoint, false);
        Game.Utility.g_Func.SetGOActive(m_9Card, false);
        Game.Utility.g_Func.SetGOActive(m_MyCard, false);

        if (uigrid)
        {
            for (int Child = uigrid.transform.childCount - 1; Child > 0; --Child)
            {
                var Tf_Child = uigrid.transform.GetChild(Child);
                Game.Utility.g_Func.DestroyAndGC(Tf_Child.gameObject, false, false, false);
            }
        }
        if (ScrollViewPanel)
        {
            ScrollViewPanel.clipOffset = new Vector2(0, -126);
            ScrollViewPanel.transform.localPosition = new Vector3(0, 108);
        }
        m_iKind = 0;

        if (Input_Field)
            Input_Field.value = string.Empty;
        if (Input_Pass)
            Input_Pass.value = string.Empty;

        if (Input_Field2)
            Input_Field2.value = string.Empty;
        if (Input_Pass2)
            Input_Pass2.value = string.Empty;
    }

    /// <summary>
    /// The row name is parsed into iNumVal, which is 0 if parsing fails. Kind 1 starts the SDK
    /// coroutine, kind 2 does nothing, kinds 3 and 4 call the payment plugins, and kinds 5 and 6
    /// buy the store item InAppBillingShopName[iNumVal].
    /// </summary>
    public void OnList1TagUp(GameObject go)
    {
        int iNumVal = 0;
        int.TryParse(go.gameObject.name, out iNumVal);
        switch (m_iKind)
        {
            case 1://mycard
                DoSendMyCardSDKRefill(iNumVal);
                break;
            case 2:
                break;
            case 3:
                if (bIsEditor())
                {
                    return;
                }

                if (AlipayPlugin != null)
                {
                    AlipayPlugin.doAlipayBuyGold(
                        WL.InGamePlayer.ID.ToString(),
                        (WL.GameManager.ServerID / 100).ToString(),
                        WL.GameManager.ServerID.ToString(),
                        WL.InGamePlayer.Account,
                        CExchangeData.C_MoneyTabel[m_iKind][iNumVal].ToString(),
                        CExchangeData.C_GoldTabel[m_iKind][iNumVal].ToString() + " Gem");
                }
                break;
            case 4:
                if (bIsEditor())
                {
                    return;
                }

                if (WeixinPlugin != null)
                {
                    WeixinPlugin.doWeiXinBuyGold(
                        WL.InGamePlayer.ID.ToString(),
                        (WL.GameManager.ServerID / 100).ToString(),
                        WL.GameManager.ServerID.ToString(),
                        WL.InGamePlayer.Account,
                        (CExchangeData.C_MoneyTabel[m_iKind][iNumVal] * 100f).ToString(),
                        CExchangeData.C_GoldTabel[m_iKind][iNumVal].ToString() + " Gem");
                }
                break;
            case 5:
            case 6:
                if (bIsEditor())
                {
                    return;
                }
                GStoreKitManager.Instance.Buy(CExchangeData.InAppBillingShopName[iNumVal]);
                break;
        }
    }

    /// <summary>
    /// Builds a lowercase MD5 hash of gameType, user id, server group, server id and the verify
    /// string joined in that order. It then opens the payment page in a new browser window through
    /// ExternalEval and shows a note about pop-up blocking.
    /// </summary>
    private void DoMyCardRefillForm()
    {
        string gameType = "73";
        string userId = WL.InGamePlayer.ID.ToString();
        string serverId = (WL.GameManager.ServerID / 100).ToString();
        string flowId = WL.GameManager.ServerID.ToString();
        string verify = "YOUR_BILLING_VERIFY_KEY";

        string hash = TMD5.ToMD5(gameType + userId + serverId + flowId + verify).ToLower();

        string url = "http://billing.example/PaymentSelect.aspx?gameType=" + gameType + "&userId=" + userId + "&serverId=" + serverId + "&flow=" + flowId + "&hash=" + hash;

        // The URL is wrapped in double quotes inside a window.open call that targets _blank.
        string sJavaScriptCommand = ("window.open(" + '"' + url + '"' + "," + '"' + "_blank" + '"' + ");");
        Application.ExternalEval(sJavaScriptCommand);

        Game.Logic.UIHandle.AC_shortMsgForm.showMsg("若無儲值畫面，請確認您的瀏覽器沒有封鎖彈出視窗！", 1.0f);
    }

    /// <summary>
    /// Accepts tags from 1 to the money-table length minus one for the current kind. The amount is
    /// cast to int and given to BuyMyCard, which runs through CoroutineManager.
    /// </summary>
    private void DoSendMyCardSDKRefill(int iTag)
    {
        if (MyCard_SDK == null)
        {
            return;
        }

        if (iTag == 0 || iTag > CExchangeData.C_MoneyTabel[m_iKind].Length - 1)
        {
            return;
        }

        CoroutineManager.StartCoroutineEx(MyCard_SDK.BuyMyCard((int)CExchangeData.C_MoneyTabel[m_iKind][iTag]));
    }

    /// <summary>
    /// Swaps the kind chooser for the card-entry panel; Reset swaps them back.
    /// </summary>
    public void Open9Card(GameObject GO)
    {
        Game.Utility.g_Func.SetGOActive(m_ChoseKind, false);
        Game.Utility.g_Func.SetGOActive(m_9Card, true);
    }

    public void OpenMyCard(GameObject GO)
    {
        Game.Utility.g_Func.SetGOActive(m_ChoseKind, false);
        Game.Utility.g_Func.SetGOActive(m_MyCard, true);
    }

    private bool bIsEditor()
    {
        return false;
    }

    /// <summary>
    /// Needs a player with an account and both labels. The card number and password must each be 10
    /// to 16 characters long, or a message is shown and nothing is sent. It sends with code 3 and
    /// then closes, and closing also clears the inputs.
    /// </summary>
    private void OnClick9CardRefill()
    {
        if (!WL.InGamePlayer) return;

        if (!Label_Field || !Label_Pass) return;
        if (string.IsNullOrEmpty(WL.InGamePlayer.Account)) return;

        if (Label_Field.text.Length < 10 || Label_Field.text.Length > 16 || Label_Pass.text.Length < 10 || Label_Pass.text.Length > 16)
        {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("卡號或密碼長度錯誤", 1.0f);
            return;
        }

        WL.GameManager.SendCardAddMoney(WL.InGamePlayer.Account, 3, Label_Field.text, Label_Pass.text);

        Disappear();
    }

    /// <summary>
    /// Same checks as OnClick9CardRefill, but it reads the second panel's labels and sends with
    /// code 2.
    /// </summary>
    private void OnClickMyCardRefill()
    {
        if (!WL.InGamePlayer) return;

        if (!Label_Field2 || !Label_Pass2) return;
        if (string.IsNullOrEmpty(WL.InGamePlayer.Account)) return;

        if (Label_Field2.text.Length < 10 || Label_Field2.text.Length > 16 || Label_Pass2.text.Length < 10 || Label_Pass2.text.Length > 16)
        {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("卡號或密碼長度錯誤", 1.0f);
            return;
        }

        WL.GameManager.SendCardAddMoney(WL.InGamePlayer.Account, 2, Label_Field2.text, Label_Pass2.text);

        Disappear();
    }
}
