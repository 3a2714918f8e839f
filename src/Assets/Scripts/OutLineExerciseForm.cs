/*
 * Shows the result of offline or automatic training and lets the player collect it, keep going or
 * stop; the file also provides a short-message panel that ages out timed messages.
 * COutLineExerciseForm binds its buttons and labels once on creation, then refills them from
 * WL.GameManager.HangingNetManager each time it becomes visible. Confirm shows experience
 * messages, release sends a release request, and every button ends by closing the form.
 * CShortMsgForm runs each frame: it counts down and drops expired timed messages, recounts how
 * many to show (at most five), and rebuilds text and size only when either step changed something.
 */
using System;
using System.Collections.Generic;

using static Game.Logic.UIHandle;

using UnityEngine;
using Game.Utility;

/// <summary>
/// 離線掛機變更
/// </summary>
public class COutLineExerciseForm : CBaseForm
{

    // UI單位名稱------------------------------------------
    /// <summary>
    /// 領經驗值
    /// </summary>
    private const string C_Btn_Confirm = "Btn_Confirm";
    /// <summary>
    /// 繼續放置
    /// </summary>
    private const string C_Btn_Continue = "Btn_Continue";
    /// <summary>
    /// 停止修練
    /// </summary>
    private const string C_Btn_Release = "Btn_Release";
    /// <summary>
    /// 關閉視窗
    /// </summary>
    private const string C_Btn_close = "Btn_close";
	
    /// <summary>
    /// 修練時間
    /// </summary>
    private const string C_Label_Time = "Label_Time";
    /// <summary>
    /// 離線修練將達上限
    /// </summary>
    private const string C_Label_limit = "Label_limit";
    /// <summary>
    /// 消耗道具
    /// </summary>
    private const string C_Label_DecDoolNum = "Label_DecDoolNum";
    /// <summary>
    /// 修練經驗值
    /// </summary>
    private const string C_Label_PlayerExp = "Label_PlayerExp";
    /// <summary>
    /// 修練經驗值
    /// </summary>
    private const string C_Label_PetExp = "Label_PetExp";

    /// <summary>
    /// 480 minutes, eight hours; SetShowInfo treats an accumulated time at or above this as the
    /// limit, showing the limit label, hiding continue and centering release.
    /// </summary>
    private const ushort C_MaxMins = 8 * 60;


    // UI物件----------------------------------------------
    /// <summary>
    /// 修練時間
    /// </summary>
    private UILabel m_Label_Time;
    /// <summary>
    /// 離線修練將達上限
    /// </summary>
    private UILabel m_Label_limit;
    /// <summary>
    /// 消耗道具
    /// </summary>
    private UILabel m_Label_DecDoolNum;
    /// <summary>
    /// 修練經驗值
    /// </summary>
    private UILabel m_Label_PlayerExp;
    /// <summary>
    /// 修練經驗值
    /// </summary>
    private UILabel m_Label_PetExp;


    // 按鈕物件---------------------------------------------
    /// <summary>
    /// 領經驗值
    /// </summary>
    private UIButton m_Btn_Confirm;
    /// <summary>
    /// 繼續放置
    /// </summary>
    private UIButton m_Btn_Continue;
    /// <summary>
    /// 停止修練
    /// </summary>
    private UIButton m_Btn_Release;

    /// <summary>
    /// Saved in ExpForm from the designed layout so SetShowInfo can put the release button back
    /// after centering it for the limit case.
    /// </summary>
    private Vector3 m_v3ReleaseBtnPos = Vector3.zero;
    /// <summary>
    /// Saved in ExpForm; SetShowInfo places the consumption label either at this point or 11 units
    /// above it.
    /// </summary>
    private Vector3 m_Label_DecDoolNumPos = Vector3.zero;

    // ---------------------------------------------------------------
    public override void OnCreateDo()
    {
        if (FShowObj == null)
        {
            return;
        }
		
        ExpForm();
    }

    public override string MyObjName
    {
        get
        {
            return "Form_OutLineExercise";
        }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    private void ExpForm()
    {
        if (FShowObj == null)
        {
            return;
        }

        UIButton msgBtn = null;

        //綁定--------------------------------
        m_Btn_Confirm = g_Func.GetChildComponent<UIButton>(FShowObj, C_Btn_Confirm);
        // Each click list is cleared before its handler is added so a second binding does not fire
        // the handler twice; EventDelegate finds the handler by its method name, so renaming
        // DoConfirm, DoDisappear or DoRelease breaks the click without a compile error.
        if (m_Btn_Confirm)
        {
            m_Btn_Confirm.onClick.Clear();
            m_Btn_Confirm.onClick.Add(new EventDelegate(this, "DoConfirm"));
        }

        m_Btn_Continue = g_Func.GetChildComponent<UIButton>(FShowObj, C_Btn_Continue);
        if (m_Btn_Continue)
        {
            m_Btn_Continue.onClick.Clear();
            m_Btn_Continue.onClick.Add(new EventDelegate(this, "DoDisappear"));
            // Continue and release start hidden; SetShowInfo decides which buttons show for the
            // form kind.
            g_Func.SetGOActive(m_Btn_Continue, false);
        }

        m_Btn_Release = g_Func.GetChildComponent<UIButton>(FShowObj, C_Btn_Release);
        if (m_Btn_Release)
        {
            m_v3ReleaseBtnPos = m_Btn_Release.transform.localPosition;
            m_Btn_Release.onClick.Clear();
            m_Btn_Release.onClick.Add(new EventDelegate(this, "DoRelease"));
            g_Func.SetGOActive(m_Btn_Release, false);
        }

        // The close button is not kept in a field because nothing toggles it later; it closes the
        // form just like continue.
        msgBtn = g_Func.GetChildComponent<UIButton>(FShowObj, C_Btn_close);
        if (msgBtn)
        {
            msgBtn.onClick.Clear();
            msgBtn.onClick.Add(new EventDelegate(this, "DoDisappear"));
        }

        m_Label_Time = g_Func.GetChildComponent<UILabel>(FShowObj, C_Label_Time);
        // Labels start empty so no stale text shows before SetShowInfo fills them.
        g_Func.SetLabelShow(m_Label_Time, string.Empty);

        m_Label_limit = g_Func.GetChildComponent<UILabel>(FShowObj, C_Label_limit);
        if (m_Label_limit)
        {
            g_Func.SetGOActive(m_Label_limit.gameObject, false);
        }

        m_Label_DecDoolNum = g_Func.GetChildComponent<UILabel>(FShowObj, C_Label_DecDoolNum);
        if (m_Label_DecDoolNum)
        {
            g_Func.SetGOActive(m_Label_DecDoolNum.gameObject, true);
            g_Func.SetLabelShow(m_Label_DecDoolNum, string.Empty);
            m_Label_DecDoolNumPos = m_Label_DecDoolNum.transform.localPosition;
        }

        m_Label_PlayerExp = g_Func.GetChildComponent<UILabel>(FShowObj, C_Label_PlayerExp);
        g_Func.SetLabelShow(m_Label_PlayerExp, string.Empty);

        m_Label_PetExp = g_Func.GetChildComponent<UILabel>(FShowObj, C_Label_PetExp);
        g_Func.SetLabelShow(m_Label_PetExp, string.Empty);
    }

    /// <summary>
    /// OnShow的狀態改變時會觸發本事件
    /// </summary>
    public override void OnShowStateChange()
    {
        if (FShowObj == null)
        {
            return;
        }

        // Data is refreshed only when the form turns visible; hiding changes nothing.
        if (Visible)
        {
            SetShowInfo();
        }

        else
        {
        }
    }

    public void DoDisappear()
    {
        Disappear();
    }

    /// <summary>
    /// The messages are queued before the form closes.
    /// </summary>
    private void DoConfirm()
    {
        //獲得經驗值
        ShowGetExpMsg();

        DoDisappear();
    }

    private void DoRelease()
    {
        // The release request goes out only when both managers exist, but the form closes either
        // way.
        if (WL.GameManager != null && WL.GameManager.HangingNetManager != null)
        {
            WL.GameManager.HangingNetManager.C_GSSendReleaseHangingNet();
        }

        DoDisappear();
    }

    public void SetShowInfo()
    {
        if (FShowObj == null)
        {
            return;
        }
        if (WL.GameManager == null)
        {
            return;
        }
        if (WL.GameManager.HangingNetManager == null)
        {
            return;
        }
        if (WL.GameManager.AdvertisementManager == null)
        {
            return;
        }

        // Because of the guards above, a missing manager or player leaves every label as it was.
        Cplayer Player = WL.InGamePlayer;
        if (Player == null)
        {
            return;
        }

        bool bMRLimit = false;
        bool Pay = false;

        byte maxDiffLv = WL.GameManager.HangingNetManager.mbyMaxDiffLV;
        int DecDoolNum = WL.GameManager.HangingNetManager.miDecDoolNum;
        string dragName = Game.Data.DataMgrs.ItemData.GetName(34442);//木人樁
        // mwMins is split into hours and minutes, e.g. 135 gives 2 and 15, shown zero-padded as 02
        // and 15.
        int iHour = Mathf.FloorToInt(WL.GameManager.HangingNetManager.mwMins / 60);
        int iMin = Mathf.FloorToInt(WL.GameManager.HangingNetManager.mwMins % 60);
        UInt16 mwMins2 = WL.GameManager.HangingNetManager.mwMins2;

        if (m_Label_Time)
        {
            // Form kind 2 is the offline variant: it takes the offline heading here and shows only
            // the confirm button below, while any other kind shows continue and release instead.
            if (WL.GameManager.HangingNetManager.mbyFormKind == 2)
            {
                g_Func.SetLabelShow(m_Label_Time, string.Format("[000000]離線掛積累計[0000FF]{0:D2}時{1:D2}分", iHour, iMin));
            }
            else
            {
                g_Func.SetLabelShow(m_Label_Time, string.Format("[000000]自動練功累計[0000FF]{0:D2}時{1:D2}分", iHour, iMin));
            }
        }

        bMRLimit = (WL.GameManager.HangingNetManager.mwMins >= C_MaxMins);
        if (m_Label_limit)
        {
            g_Func.SetGOActive(m_Label_limit.gameObject, bMRLimit);
        }

        if (WL.GameManager.HangingNetManager.mbyFormKind == 2)
        {
            g_Func.SetGOActive(m_Btn_Confirm, true);
            g_Func.SetGOActive(m_Btn_Continue, false);
            g_Func.SetGOActive(m_Btn_Release, false);
        }
        else 
        {
            g_Func.SetGOActive(m_Btn_Confirm, false);
            g_Func.SetGOActive(m_Btn_Continue, true);

            if (m_Btn_Release)
            {
                // Release is first put back at its saved position, because an earlier call may
                // have centered it for the limit case.
                m_Btn_Release.transform.localPosition = m_v3ReleaseBtnPos;
                g_Func.SetGOActive(m_Btn_Release, true);
            }
        }

        // At the limit, continue is hidden even if it was just shown, and release moves to x = 0
        // while keeping its saved y and z.
        if (bMRLimit == true)
        {
            g_Func.SetGOActive(m_Btn_Continue, false);
            if (m_Btn_Release )
            {
                m_Btn_Release.transform.localPosition = new Vector3(0f, m_v3ReleaseBtnPos.y, m_v3ReleaseBtnPos.z);
            }
        }


        Pay = WL.GameManager.AdvertisementManager.IsPayedMoney();
        if (m_Label_PlayerExp)
        {
            // Experience is shown when the offline form is paid for or when the manager flag
            // allows it; otherwise the label states the level-difference rule using mbyMaxDiffLV.
            if ((WL.GameManager.HangingNetManager.mbyFormKind == 2 && Pay == true) || WL.GameManager.HangingNetManager.mbPlayerCanAddHangNetExp)
            {
                g_Func.SetLabelShow(m_Label_PlayerExp, string.Format("[0000FF]{0:S}[000000]累計獲得經驗值共[0000FF]{1:D} Exp", Player.Name, WL.GameManager.HangingNetManager.miExp));
            }
            else 
            {
                g_Func.SetLabelShow(m_Label_PlayerExp, string.Format("[0000FF]{0:S}[000000]超過或低於木人樁等級{1:D}，無法獲得經驗值", Player.Name, maxDiffLv));
            }
        }
        // The companion label is filled only when Player.GoFightNpc is set; otherwise it keeps its
        // previous text.
        if (m_Label_PetExp && Player.GoFightNpc != null)
        {
            if ((WL.GameManager.HangingNetManager.mbyFormKind == 2 && Pay == true) || WL.GameManager.HangingNetManager.mbNpcCanAddHangNetExp)
            {
                g_Func.SetLabelShow(m_Label_PetExp, string.Format("[0000FF]{0:S}[000000]累計獲得經驗值共[0000FF]{1:D} Exp", Player.GoFightNpc.Name, WL.GameManager.HangingNetManager.miNpcExp));
            }
            else 
            {
                g_Func.SetLabelShow(m_Label_PetExp, string.Format("[0000FF]{0:S}[000000]超過或低於木人樁等級{1:D}，無法獲得經驗值", Player.GoFightNpc.Name, maxDiffLv));
            }
        }

        // Consumption text is written only for form kind 2; for any other kind the label is just
        // emptied.
        if (m_Label_DecDoolNum != null)
        {
            g_Func.SetLabelShow(m_Label_DecDoolNum, string.Empty);
            if (WL.GameManager.HangingNetManager.mbyFormKind == 2)
            {
                // DecDoolNum picks the message: 0 shows the minutes taken off (mwMins2), a
                // positive value shows how many items were used, and a negative value means too
                // few items.
                if (DecDoolNum == 0) 
                {
                    g_Func.SetLabelShow(m_Label_DecDoolNum, string.Format("{0:S}減少{1:D}分鐘", dragName, mwMins2));
                }
                else if (DecDoolNum > 0)
                {
                    g_Func.SetLabelShow(m_Label_DecDoolNum, string.Format("本次消耗{0:D}個{1:S}" , DecDoolNum, dragName));
                }
                else 
                {
                    // On shortage, the time and experience labels are emptied and the limit label
                    // is reused for the shortage text, while the last line below replaces the text
                    // just set on this label.
                    g_Func.SetLabelShow(m_Label_DecDoolNum, string.Format("{0:S}不足", dragName));
                    g_Func.SetLabelShow(m_Label_Time, string.Empty);
                    g_Func.SetLabelShow(m_Label_PlayerExp, string.Empty);
                    g_Func.SetLabelShow(m_Label_PetExp, string.Empty);
                    if (m_Label_limit)
                    {
                        g_Func.SetGOActive(m_Label_limit.gameObject, true);
                        g_Func.SetLabelShow(m_Label_limit, string.Format("{0:S}不足", dragName));
                    }
                    
                    g_Func.SetLabelShow(m_Label_DecDoolNum, "無法獲得離線掛機經驗值");
                }

                //設定道具消耗文字
                if (DecDoolNum < 0)
                {
                    // On shortage the label moves to the local origin; at the limit it sits at its
                    // saved position; otherwise it moves 11 units up, so a saved y of -40 becomes
                    // -29.
                    m_Label_DecDoolNum.transform.localPosition = Vector3.zero;
                }
                else 
                {
                    if (bMRLimit)
                    {
                        m_Label_DecDoolNum.transform.localPosition = m_Label_DecDoolNumPos;
                    }
                    else 
                    {
                        Vector3 v3 = m_Label_DecDoolNumPos;
                        v3.y += 11;
                        m_Label_DecDoolNum.transform.localPosition = v3;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 顯示給經驗值訊息
    /// </summary>
    private void ShowGetExpMsg()
    {
        Cplayer Player = WL.InGamePlayer;
        if (Player == null)
        {
            return;
        }

        int iExp = 0;
        // Unlike SetShowInfo, payment alone unlocks these messages whatever the form kind; each
        // message shows only for a positive amount, first the player's and then the companion's.
        bool Pay = WL.GameManager.AdvertisementManager.IsPayedMoney();

        if (Pay == true || WL.GameManager.HangingNetManager.mbPlayerCanAddHangNetExp)
        {
            iExp = WL.GameManager.HangingNetManager.miExp;
            if (iExp > 0)
            {
                AC_shortMsgForm.showMsg(string.Format("{0:S}獲得{1:D} EXP", Player.Name, iExp), 1f);
            }
        }

        if (Player.GoFightNpc != null)
        {
            if (Pay == true || WL.GameManager.HangingNetManager.mbNpcCanAddHangNetExp)
            {
                iExp = WL.GameManager.HangingNetManager.miNpcExp;
                if (iExp > 0)
                {
                    AC_shortMsgForm.showMsg(string.Format("{0:S}獲得{1:D} EXP", Player.GoFightNpc.Name, iExp), 1f);
                }
            }
        }


    }


}

namespace Game.Show.UI
{
    using Game.Logic;
    using static Game.Logic.UIHandle;

    using UnityEngine;

    //訊息更新相關-------------------------------------------------
    public class CShortMsgForm : TSe_TalkMsgFormPlus
    {
        // UIHandle 的 視窗.Instance : 即視窗本身
        public CShortMsgForm Instance { get { return this; } }
        /// <summary>
        /// Upper bound on timed messages shown at once; LinkAllObjs also uses it as the label's
        /// maximum line count.
        /// </summary>
        private const int C_MaxOnceShortMsgNum = 5;

        //上方快訊相關------------------------------------
        /// <summary>
        /// 預設的顯示位置
        /// </summary>
        private Vector3 mDftPos = new Vector3(0.0f, 80.0f, 0.0f);

        /// <summary>
        /// 視窗的背景大小
        /// </summary>
        private Vector2 mDftBgSize = new Vector2(250, 120);

        /// <summary>
        /// 訊息文字的大小
        /// </summary>
        private Vector2 mDftLabSize = new Vector2(264, 48);

        /// <summary>
        /// 視窗的預設位置
        /// </summary>
        protected override Vector3 C_DefaultPos
        {
            get { return mDftPos; }
        }

        /// <summary>
        /// 訊息文字背景大小
        /// </summary>
        protected override Vector2 C_DefaultSize
        {
            get { return mDftBgSize; }
        }
        /// <summary>
        /// 訊息文字大小
        /// </summary>
        protected override Vector2 C_DefaultLabelSize
        {
            get { return mDftLabSize; }
        }

        /// <summary>
        /// Width of the longest shown message, recomputed by DoUpdateShowMsgLabel on each rebuild.
        /// </summary>
        private int FNowMsgMaxLen = 0;

		/// <summary>
		/// Reused scratch list of FAllMsgList indices to remove in one UpdateCheckRemove pass.
		/// </summary>
		private List<int> FNeedRemoveIdx = new List<int>();

        /// <summary>
        /// Number of timed messages now shown; UpdateCheckRemove lowers it by the removals and
        /// UpdateCheckShowNew resets it to the capped count.
        /// </summary>
        private int m_iNowShowMsgNum = 0;

        protected int NowShowMsgNum
        {
            get { return m_iNowShowMsgNum; }
            private set { m_iNowShowMsgNum = value; }
        }

        //---------------------------------------------------
        protected override void LinkAllObjs()
        {
            if (!m_oShow)
            {
                return;
            }

            //這個視窗是不是用點的可以找到下層的東西呢?一般說明視窗是用下層的東西點(位置在較上層的Panel上)

            mbShowOnTopOnTouch = false;

            // The flag above is set before the base linking runs, and the settings below come
            // after it, so they overwrite whatever the base linking set.
            base.LinkAllObjs();

            m_oShow.name = "AC_ShorMsgForm";

            UIPanel cPanel = FShowObj.GetComponent<UIPanel>();
            if (cPanel != null)
            {
                // Depth 21000 draws this panel above NGUI panels with a lower depth.
                cPanel.depth = 21000;
            }

            //修改一下主要顯示位置
            if (FBackground != null)
            {
                // Background and text are centered on the form's origin, so size changes in
                // DoUpdateFormSize grow evenly on both sides.
                FBackground.pivot = UIWidget.Pivot.Center;
                FBackground.transform.localPosition = Vector3.zero;
            }
            if (FMainTxtLabel != null)
            {
                FMainTxtLabel.pivot = UIWidget.Pivot.Center;
                FMainTxtLabel.transform.localPosition = Vector3.zero;
                FMainTxtLabel.maxLineCount = C_MaxOnceShortMsgNum;
            }

            if (FIcon_ToNext != null)
            {
                // A bottom pivot lets DoUpdateFormSize place the icon by the background's lower
                // edge.
                FIcon_ToNext.pivot = UIWidget.Pivot.Bottom;
            }

            //反而要移除原本的
            if (FTrigger != null)
            {
                // The base click handlers are replaced, so a click removes the first shown timed
                // message through OnClickMsgForm.
                FTrigger.onClick.Clear();
                FTrigger.onClick.Add(new EventDelegate(OnClickMsgForm));
            }

            //讓屬性永遠指向背景
            if (FCollider != null && !FCollider.enabled)
            {
                // A disabled collider is enabled with the default background size;
                // DoUpdateFormSize later fits it to the real background.
                FCollider.size = C_DefaultSize;
                FCollider.enabled = true;
            }
        }

        public override void OnShowStateChange()
        {
            base.OnShowStateChange();

            //先更新一下大小
            DoUpdateFormSize();
        }

        //---------------------------------------------------
        private void Update()
        {
            if (!m_oShow)
            {
                return;
            }

            // Runs every frame while the form object exists, passing false so that only elapsed
            // time removes messages.
            DoTimerMsgUpdate(false);
        }

        private void DoTimerMsgUpdate(bool bRemFirst)
        {
            //更新視窗顯示
            if ((UpdateCheckRemove(bRemFirst) + UpdateCheckShowNew()) > 0)
            {
                // Both checks run because + does not short-circuit, with removal first so the
                // recount sees the shortened list; text and size are rebuilt only when either
                // check reports a change.
                DoUpdateShowMsgLabel();
                DoUpdateFormSize();
            }
        }

        //檢查要不要關閉顯示---
        /// <summary>
        /// 檢查要不要關閉一些訊息不顯示,回傳移除的數量
        /// </summary>
        /// <param name="bRemoveFirst"></param>
        private int UpdateCheckRemove(bool bRemoveFirst)
        {
            if (!m_oShow)
            {
                return 0;
            }

            if (FAllMsgList.Count <= 0)
            {
                return 0;
            }

            if (NowShowMsgNum <= 0)
            {
                return 0;
            }

            FNeedRemoveIdx.Clear();
            int idx = 0;

            for (int i = 0; i < FAllMsgList.Count; i++)
            {
                if (FAllMsgList[i] == null)
                {
                    continue;
                }

                if (FAllMsgList[i].IsTimerMsg == false)
                {
                    continue;
                }

                // idx counts timed messages only, so null and untimed entries neither age nor take
                // a display slot.
                idx++;

                // With bRemoveFirst, the first timed message expires at once without aging;
                // otherwise only the first NowShowMsgNum timed messages age by Time.deltaTime, so
                // queued ones keep their full time.
                if (bRemoveFirst == true && idx == 1)
                {
                    FAllMsgList[i].FAppearTime = 0.0f;
                    FNeedRemoveIdx.Add(i);
                }
                else 
                {
                    if (idx > NowShowMsgNum)
                    {
                        break;
                    }

                    if (FAllMsgList[i].DecAppearTime(Time.deltaTime) <= 0.0f)
                    {
                        FNeedRemoveIdx.Add(i);
                    }
                }
            }

            if (FNeedRemoveIdx.Count > 0)
            {
                // Removing from the highest index down keeps the lower stored indices valid; marks
                // at 1 and 4 remove 4 and then 1.
                for (int i = FNeedRemoveIdx.Count - 1; i >= 0; i--)
                {
                    FAllMsgList.RemoveAt(FNeedRemoveIdx[i]);
                }
            }
            NowShowMsgNum -= FNeedRemoveIdx.Count;

            return FNeedRemoveIdx.Count;
        }

        /// <summary>
        /// 檢查要不要有新的顯示
        /// 回傳顯示數量的變化
        /// </summary>
        private int UpdateCheckShowNew()
        {
            if (!m_oShow)
            {
                return 0;
            }

            if (FAllMsgList.Count <= 0)
            {
                return 0;
            }

            int iShowNum = 0;

            for (int i = 0; i < FAllMsgList.Count; i++)
            {
                if (FAllMsgList[i] == null)
                {
                    continue;
                }

                if (FAllMsgList[i].IsTimerMsg == false)
                {
                    continue;
                }

                //計數
                iShowNum++;

                // Counting stops at five, so seven timed messages give an iShowNum of 5.
                if (iShowNum >= C_MaxOnceShortMsgNum)
                {
                    break;
                }
            }

            if (iShowNum != NowShowMsgNum)
            {
                // The return is the size of the change, not its sign: going from 3 to 5 and from 5
                // to 3 both return 2, which is enough for DoTimerMsgUpdate to rebuild.
                int iAns = Mathf.Abs(iShowNum - NowShowMsgNum);
                NowShowMsgNum = iShowNum;
                return iAns;
            }

            return 0;
        }

        /// <summary>
        /// 更改顯示的訊息,並顯示
        /// </summary>
        private void DoUpdateShowMsgLabel()
        {
            if (!m_oShow)
            {
                return;
            }

            // With nothing left to show, the form hides instead of rebuilding.
            if (NowShowMsgNum <= 0 && Visible == true)
            {
                Disappear();
                return;
            }

            //重設
            FMainTxtLabel.text = string.Empty;
            FNowMsgMaxLen = 0;
            int iShowNum = 0;

            //刪掉最後一行的'\n'
            for (int i = 0; i < NowShowMsgNum; i++)
            {
                // The loop walks list positions below NowShowMsgNum and skips null and untimed
                // entries. It puts a newline before every message after the first, so no trailing
                // newline remains, and it stops once NowShowMsgNum messages are added.
                if (i >= FAllMsgList.Count)
                {
                    break;
                }

                if (FAllMsgList[i] == null)
                {
                    continue;
                }

                if (FAllMsgList[i].IsTimerMsg == false)
                {
                    continue;
                }

                //增加顯示訊息
                if (iShowNum > 0)
                {
                    FMainTxtLabel.text += '\n';
                }

                // The x part of GetStringMaxLineAndLen is kept as the widest message length.
                Vector2 _v2 = TSe_TalkMsgFormPlus.GetStringMaxLineAndLen(FAllMsgList[i].MsgStr);
                if (_v2.x > FNowMsgMaxLen)
                {
                    FNowMsgMaxLen = (int)_v2.x;
                }

                FMainTxtLabel.text += FAllMsgList[i].MsgStr;
                iShowNum++;

                if (iShowNum >= NowShowMsgNum)
                {
                    break;
                }
            }

            // Notify the label about the text change
            FMainTxtLabel.UpdateNGUIText();

			// The form appears only when it is hidden and has something to show, so a visible form
			// is not shown again.
			if (NowShowMsgNum > 0 && Visible == false)
			{
            	Appear();
			}
        }

        /// <summary>
        /// 實際更改視窗的大小
        /// </summary>
        private void DoUpdateFormSize()
        {
            if (!FBackground || !FMainTxtLabel)
            {
                return;
            }

            //計算訊息最多有幾行
            Vector2 _v2 = TSe_TalkMsgFormPlus.GetStringMaxLineAndLen(FMainTxtLabel.text);

            //開始調整大小，寬度如果在預設範圍內的話自動圖片與文字會依據寬度一致
            FMainTxtLabel.MakePixelPerfect();

            //訊息框背景的大小，如果超過設定值則使用訊息框實際的寬度
            FBackground.width = Mathf.Max((int)(C_DefaultSize.x), FMainTxtLabel.width + (TSe_TalkMsgFormPlus.S_BgPicClip.borderWidth / 2));
            // The width above is at least 250, or else the label width plus half the border width.
            // The label height is the line count times 24 but at least 120, while the background
            // follows the line count plus the border; 3 lines give a label 120 high and a
            // background of 72 plus borderHeight.
            FMainTxtLabel.height = Mathf.Max((int)(C_DefaultSize.y), (int)(_v2.y * 24));
            FBackground.height = (int)(_v2.y * 24 + TSe_TalkMsgFormPlus.S_BgPicClip.borderHeight);

            if (FCollider != null)
            {
                // The collider follows the background, so the clickable area matches what is
                // drawn.
                FCollider.size = new Vector3(FBackground.width, FBackground.height);
            }

            if (FIcon_ToNext != null)
            {
                // The next-message icon goes to the background's bottom edge: a height of 100 puts
                // it at y = -50, which matches the Bottom pivot set in LinkAllObjs.
                FIcon_ToNext.transform.localPosition = new Vector3(0, 0 - (FBackground.height / 2));
            }
        }

        //---------------------------------------------------
        /// <summary>
        /// 被點到就節省一格來讓別的顯示
        /// </summary>
        private void OnClickMsgForm()
        {
            // A click expires the first shown timed message and rebuilds at once.
            DoTimerMsgUpdate(true);
        }

        /// <summary>
        /// 當訊息過多的時候要減少原本訊息的時間來淘汰訊息
        /// </summary>
        private void HandleTimerMsgTooMuch()
        {
            // If one more message would exceed five shown, the first shown timed message is
            // expired at once to free a slot.
            if (NowShowMsgNum + 1 > C_MaxOnceShortMsgNum)
            {
                DoTimerMsgUpdate(true);
            }
        }

        //---------------------------------------------------
        /// <summary>
        /// 自己先準備好
        /// </summary>
        public void BeforeLoadLevelDo()
        {
            if (FShowObj != null)
            {
                // The form object is moved under the game manager's transform; AfterLoadLevelDo is
                // the step that moves it back under WL.FormRoot.
                FShowObj.transform.parent = (WL.GameManager).transform;
            }
        }

        /// <summary>
        /// 場景確定已載入
        /// </summary>
        public void AfterLoadLevelDo()
        {
            if (FShowObj != null && WL.FormRoot != null)
            {
                FShowObj.transform.parent = (WL.FormRoot).transform;
            }
        }

        public void showMsg(string strMsg, float fAppearTime = 1.0f)
        {
            // The text is passed to WL.GameManager.FlyMsgManager.AddMsg; this method itself adds
            // nothing to FAllMsgList.
            WL.GameManager.FlyMsgManager.AddMsg(strMsg);
        }

        /// <summary>
        /// Counts how many shown timed messages contain a newline, walking the same first
        /// NowShowMsgNum list positions as DoUpdateShowMsgLabel.
        /// </summary>
        private int GetChangeLineSymbolNum()
        {
            int iShowNum = 0;

            for (int i = 0; i < NowShowMsgNum; i++)
            {
                if (i >= FAllMsgList.Count)
                {
                    break;
                }

                if (FAllMsgList[i] == null)
                {
                    continue;
                }

                if (FAllMsgList[i].IsTimerMsg == false)
                {
                    continue;
                }

                //有出現換欄就居加
                if (FAllMsgList[i].MsgStr.Contains("\n"))
                {
                    iShowNum++;
                }
            }

            return iShowNum;
        }
    }
}
