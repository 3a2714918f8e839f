/*
 * Shows the saved map points tied to a tool item and lets the player record the current position
 * as the selected point, or travel to it. On creation it binds the button clicks and finds the
 * labels. Each time the form becomes visible it resets the selected point to 1 and fills the title
 * and point labels. The arrow buttons cycle m_byPointIdx from 1 up to the numeric value of
 * mGPSManager.mEGPSKind. Locate and deliver both send the manager's tool grid index followed by
 * that point index. The player and manager are fetched lazily, cached, and dropped when the form
 * closes.
 */
using System;
using UnityEngine;
using Game;
using Game.Utility;
using Utility = Game.Utility;
using Game.Logic;
using Game.Data;
using Game.Connect;

public class CUI_GPSForm : CBaseForm
{
    private const string C_Btn_Close = "Btn_Close"; // 按鈕：關閉
    private const string C_Btn_Deliver = "Btn_Deliver"; // 按鈕：傳送
    private const string C_Btn_Locate = "Btn_Locate"; // 按鈕：定位
    private const string C_Btn_Arrow_R = "Btn_Arrow_R"; // 按鈕：下一頁
    private const string C_Btn_Arrow_L = "Btn_Arrow_L"; // 按鈕：上一頁

    private const string C_Label_title = "Label_title"; // 標籤：標題
    private const string C_Label_location = "Label_location"; // 標籤：地點
    private const string C_Label_X_Point = "Label_X_Point"; // 標籤：座標 X
    private const string C_Label_Y_Point = "Label_Y_Point"; // 標籤：座標 Y

    private UILabel m_Label_title = null; // 標籤：標題
    private UILabel m_Label_location = null; // 標籤：地點
    private UILabel m_Label_X_Point = null; // 標籤：座標 X
    private UILabel m_Label_Y_Point = null; // 標籤：座標 Y

    private UIButton m_Btn_Arrow_L = null; // 按鈕：上一頁
    private UIButton m_Btn_Arrow_R = null; // 按鈕：下一頁

    private Cplayer        m_Player = null; // 玩家
    private CGPSManager m_GPSManager = null;

    /// <summary>
    /// Selected point index, starting at 1. The arrow buttons wrap it between 1 and
    /// (byte)mGPSManager.mEGPSKind, and OnAppearDo resets it to 1 each time the form appears.
    /// </summary>
    private byte m_byPointIdx = 1; // 目的地索引

    public override string MyObjName { get { return "Form_GPS"; } }
    /// <summary>
    /// Filled from WL.InGamePlayer on first use. DoDisappear nulls it, so the next opening reads
    /// the current player again.
    /// </summary>
    private Cplayer mPlayer
    {
        get
        {
            if (m_Player == null)
            {
                m_Player = WL.InGamePlayer;
            }
            return m_Player;
        }
    }
    /// <summary>
    /// Filled from WL.GameManager.GPSManager on first use and nulled by DoDisappear, like mPlayer.
    /// </summary>
    private CGPSManager mGPSManager
    {
        get
        {
            if (m_GPSManager == null)
            {
                m_GPSManager = WL.GameManager.GPSManager;
            }
            return m_GPSManager;
        }
    }

    /// <summary>
    /// Each click delegate names a method of this form by string, so renaming DoLocate, DoDeliver,
    /// DoPrePage or DoNextPage breaks its binding. onClick.Clear() runs before each Add so a button
    /// never holds more than one handler. All four labels start empty until the form appears.
    /// </summary>
    public override void OnCreateDo()
    {
        if (FShowObj == null)
        {
            return;
        }

        UIButton TheButton = null;

        TheButton = Utility.g_Func.GetChildComponent<UIButton>(FShowObj, C_Btn_Close); // 按鈕：關閉
        if (TheButton != null)
        {
            TheButton.onClick.Clear();
            TheButton.onClick.Add(new EventDelegate(this, "DoDisappear"));
        }

        TheButton = Utility.g_Func.GetChildComponent<UIButton>(FShowObj, C_Btn_Locate); // 按鈕：定位
        if (TheButton != null)
        {
            TheButton.onClick.Clear();
            TheButton.onClick.Add(new EventDelegate(this, "DoLocate"));
        }

        TheButton = Utility.g_Func.GetChildComponent<UIButton>(FShowObj, C_Btn_Deliver); // 按鈕：傳送
        if (TheButton != null)
        {
            TheButton.onClick.Clear();
            TheButton.onClick.Add(new EventDelegate(this, "DoDeliver"));
        }

        m_Btn_Arrow_L = Utility.g_Func.GetChildComponent<UIButton>(FShowObj, C_Btn_Arrow_L); // 按鈕：上一頁
        if (m_Btn_Arrow_L != null)
        {
            m_Btn_Arrow_L.onClick.Clear();
            m_Btn_Arrow_L.onClick.Add(new EventDelegate(this, "DoPrePage"));
        }

        m_Btn_Arrow_R = Utility.g_Func.GetChildComponent<UIButton>(FShowObj, C_Btn_Arrow_R); // 按鈕：下一頁
        if (m_Btn_Arrow_R != null)
        {
            m_Btn_Arrow_R.onClick.Clear();
            m_Btn_Arrow_R.onClick.Add(new EventDelegate(this, "DoNextPage"));
        }

        m_Label_title = Utility.g_Func.GetChildComponent<UILabel>(FShowObj, C_Label_title); // 標籤：標題
        Utility.g_Func.SetLabelShow(m_Label_title, string.Empty);

        m_Label_location = Utility.g_Func.GetChildComponent<UILabel>(FShowObj, C_Label_location); // 標籤：地點
        Utility.g_Func.SetLabelShow(m_Label_location, string.Empty);

        m_Label_X_Point = Utility.g_Func.GetChildComponent<UILabel>(FShowObj, C_Label_X_Point); // 標籤：座標 X
        Utility.g_Func.SetLabelShow(m_Label_X_Point, string.Empty);

        m_Label_Y_Point = Utility.g_Func.GetChildComponent<UILabel>(FShowObj, C_Label_Y_Point); // 標籤：座標 Y
        Utility.g_Func.SetLabelShow(m_Label_Y_Point, string.Empty);
    }

    /// <summary>
    /// Only the change to visible does any work; closing goes through DoDisappear.
    /// </summary>
    public override void OnShowStateChange()
    {
        if (FShowObj == null)
        {
            return;
        }

        if (Visible)
        {
            OnAppearDo();
        }
    }

    /// <summary>
    /// The index is reset before the labels are filled, so point 1 is shown each time the form
    /// opens.
    /// </summary>
    private void OnAppearDo()
    {
        m_byPointIdx = 1;
        SetAndShowFormInfo();
        SetArrowBtnActive();
    }

    /// <summary>
    /// Clears the manager and drops both cached references before hiding the form.
    /// </summary>
    private void DoDisappear()
    {
        if (mGPSManager != null)
        {
            mGPSManager.Clear();
        }

        m_Player = null;
        m_GPSManager = null;

        Disappear();
    }

    /// <summary>
    /// The checks run in order and stop at the first failure with its own message: in battle, two
    /// kinds of restricted scene, then riding a vehicle. Only when all of them pass does a
    /// confirmation dialog open, which runs SendLocate on confirm and DoNotThing on cancel.
    /// </summary>
    private void DoLocate()
    {
        if (mPlayer == null)
        {
            return;
        }

        if (mPlayer.War_Style != Config.ConstDefine.W_Style.Static)
        {
            UIHandle.AC_shortMsgForm.showMsg("戰鬥中無法使用", 1.0f);
            return;
        }
        if (Utility.gGameRuleFunc.IsSpecTransRestrainScene(mPlayer.SceneNum))
        {
            UIHandle.AC_shortMsgForm.showMsg("此處無法定位", 1.0f);
            return;
        }
        if (Utility.gGameRuleFunc.IsCantTransMoveScene(mPlayer.SceneNum)) // 無法傳送地點處理
        {
            UIHandle.AC_shortMsgForm.showMsg("此處無法定位", 1.0f);
            return;
        }
        if (mPlayer.isTrafficTool != Cplayer.T_TrafficType.T_Walk)
        {
            UIHandle.AC_shortMsgForm.showMsg("交通工具使用中，無法定位", 1.0f);
            return;
        }

        UIHandle.WarningMsgForm.showMsg(SendLocate, DoNotThing, "是否確定將定位點記錄在此處？");
    }

    /// <summary>
    /// The payload is two chars: the tool grid index, then the selected point index. For example,
    /// grid 5 and point 2 give ByteToChar(5) + ByteToChar(2), sent with the SendLocation subtype.
    /// </summary>
    private void SendLocate()
    {
        if (mGPSManager == null)
        {
            return;
        }

        string TheSendString = Game.Connect.CBaseConnect.ByteToChar(mGPSManager.mbyToolGridIdx) +
                               Game.Connect.CBaseConnect.ByteToChar(m_byPointIdx);
        WL.GameManager.FConnect.SedMessage((byte)Protocol.CG_GPS.Type, (byte)Protocol.CG_GPS.SendLocation, TheSendString);
    }

    /// <summary>
    /// Passed as the cancel action of the confirmation dialog, so cancelling sends nothing.
    /// </summary>
    private void DoNotThing()
    {
        // nothing
    }

    /// <summary>
    /// Runs the same battle, scene and vehicle checks as DoLocate, plus checks for a running event,
    /// stalls, fishing, auto-gathering and being in a team. Unlike locate, it sends at once without
    /// asking for confirmation, then closes the form.
    /// </summary>
    private void DoDeliver()
    {
        if (mPlayer == null)
        {
            return;
        }

        if (mPlayer.War_Style != Config.ConstDefine.W_Style.Static)
        {
            UIHandle.AC_shortMsgForm.showMsg("戰鬥中無法使用", 1.0f);
            return;
        }
        if (Utility.gGameRuleFunc.IsSpecTransRestrainScene(mPlayer.SceneNum))
        {
            UIHandle.AC_shortMsgForm.showMsg("此處無法傳送", 1.0f);
            return;
        }
        if (Utility.gGameRuleFunc.IsCantTransMoveScene(mPlayer.SceneNum)) // 無法傳送地點處理
        {
            UIHandle.AC_shortMsgForm.showMsg("此處無法傳送", 1.0f);
            return;
        }
        if (WL.GameManager.EventManage.DoingEvent)
        {
            UIHandle.AC_shortMsgForm.showMsg("執行事件中，無法傳送", 1.0f);
            return;
        }
        if (mPlayer.isStallUtensil || mPlayer.isVender || mPlayer.isStallPet)
        {
            UIHandle.AC_shortMsgForm.showMsg("擺攤中，無法傳送", 1.0f);
            return;
        }
        if (mPlayer.isTrafficTool != Cplayer.T_TrafficType.T_Walk)
        {
            UIHandle.AC_shortMsgForm.showMsg("交通工具使用中，無法傳送", 1.0f);
            return;
        }
        if(mPlayer.isDoFishing)
        {
            UIHandle.AC_shortMsgForm.showMsg("釣魚中，無法傳送", 1.0f);
            return;
        }
        if (mPlayer.isAutoGather) //  自動採集中
        {
            UIHandle.AC_shortMsgForm.showMsg("自動採集中，無法傳送", 1.0f);
            return;
        }
        if (mPlayer.TeamStatus != Config.ConstDefine.Team_Status.TS_none)
        {
            UIHandle.AC_shortMsgForm.showMsg("組隊中，無法傳送", 1.0f);
            return;
        }
        
        // Uses the same two-char payload as SendLocate, but with the SendDeliver subtype. It is
        // built before DoDisappear, which calls mGPSManager.Clear() and drops the cached manager.
        string TheSendString = Game.Connect.CBaseConnect.ByteToChar(mGPSManager.mbyToolGridIdx) +
                               Game.Connect.CBaseConnect.ByteToChar(m_byPointIdx);
        WL.GameManager.FConnect.SedMessage((byte)Protocol.CG_GPS.Type, 
            (byte)Protocol.CG_GPS.SendDeliver, TheSendString);
        DoDisappear();
    }

    private void DoPrePage()
    {
        if (mGPSManager == null)
        {
            return;
        }

        // From point 1 the decrement gives 0, so the check wraps to the last point. For example,
        // if the kind's numeric value is 3, the index goes 1 → 0 → 3.
        m_byPointIdx--;
        if(m_byPointIdx <= 0)
        {
            m_byPointIdx = (byte)mGPSManager.mEGPSKind;
        }

        SetAndShowGoalInfo(m_byPointIdx);
    }

    private void DoNextPage()
    {
        if (mGPSManager == null)
        {
            return;
        }

        // With a kind value of 3, the index goes 3 → 4, which is above the limit, so it wraps to
        // 1.
        m_byPointIdx++;
        if(m_byPointIdx > (byte)mGPSManager.mEGPSKind)
        {
            m_byPointIdx = 1;
        }

        SetAndShowGoalInfo(m_byPointIdx);
    }

    public bool GetVisible()
    {
        return Visible;
    }

    public void SetAndShowFormInfo()
    {
        SetAndShowItemName();
        SetAndShowGoalInfo(m_byPointIdx);
    }

    /// <summary>
    /// Both arrows are hidden when the kind is Slot_1 and shown for any other kind.
    /// </summary>
    private void SetArrowBtnActive()
    {
        if (mGPSManager == null)
        {
            return;
        }

        bool bActive = true;
        if (mGPSManager.mEGPSKind == CGPSManager.E_GPSKind.Slot_1)
        {
            bActive = false;
        }

        Utility.g_Func.SetGOActive(m_Btn_Arrow_L, bActive);
        Utility.g_Func.SetGOActive(m_Btn_Arrow_R, bActive);
    }

    /// <summary>
    /// Puts the name of the item in mPlayer.Thing at the manager's tool grid index into the title.
    /// An index of 0 or above 50 leaves the title unchanged, as does an item lookup that returns ID
    /// 0.
    /// </summary>
    private void SetAndShowItemName()
    {
        if (mGPSManager == null)
        {
            return;
        }

        if (mPlayer == null)
        {
            return;
        }

        byte TheIdx = mGPSManager.mbyToolGridIdx;
        UInt16 TheItemID = 0;
        if (TheIdx == 0 || TheIdx > 50)
        {
            return;
        }

        TheItemID = mPlayer.Thing[TheIdx].ID;

        Game.Data.COneItemData TheItem = DataMgrs.ItemData.GetOneItem(TheItemID);
        if (TheItem.ID == 0)
        {
            return;
        }

        Utility.g_Func.SetLabelShow(m_Label_title, TheItem.Name.ToString());
    }

    /// <summary>
    /// The three labels are cleared first, so a point with SceneNum 0 shows blank instead of the
    /// previous page's values. When the point has a scene, X and Y are shown as integers using the
    /// D format.
    /// </summary>
    public void SetAndShowGoalInfo(byte byPointIdx)
    {
        if (mGPSManager == null)
        {
            return;
        }

        if (mPlayer == null)
        {
            return;
        }

        Utility.g_Func.SetLabelShow(m_Label_location, string.Empty);
        Utility.g_Func.SetLabelShow(m_Label_X_Point, string.Empty);
        Utility.g_Func.SetLabelShow(m_Label_Y_Point, string.Empty);

        CGPSManager.rMapPoint TheMapPoint = mGPSManager.GetMapPoint(byPointIdx);

        if (TheMapPoint.SceneNum > 0)
        {
            Utility.g_Func.SetLabelShow(m_Label_location, DataMgrs.SceneData.GetName(TheMapPoint.SceneNum));
            Utility.g_Func.SetLabelShow(m_Label_X_Point, string.Format("X：{0:D}", TheMapPoint.MapX));
            Utility.g_Func.SetLabelShow(m_Label_Y_Point, string.Format("Y：{0:D}", TheMapPoint.MapY));
        }
    }
}
