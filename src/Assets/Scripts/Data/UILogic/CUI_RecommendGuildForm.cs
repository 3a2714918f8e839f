/*
 * Shows a scrolling list of recommended organizations that the player can apply to join. When the
 * form becomes visible it sends a request carrying the player's ID and sets IsUpdateOrgInfo.
 * UpdateList later fills rows from a 1-based array and then clears that flag. It clones a hidden
 * template row once per index and reuses the clones held in dic_gObjOneInfo. Each row's apply
 * button calls ClickApplyBtn with that row's own index, button and wait label, and UpdateApplyInfo
 * turns the answer code into a short message. Hiding the form only deactivates the rows, while
 * Disappear and OnDestroy destroy them through DoReset.
 */
using System.Collections.Generic;
using Game.Connect;
using Game.Type;
using Game.Utility;
using UnityEngine;
using Game.Const;
using Game.Data;
using Game.Logic;
using static Game.Logic.UIHandle;

public class CUI_RecommendGuildForm : CBaseForm
{
    /// <summary>
    /// 更新UI
    /// </summary>
    private bool m_bIsUpdateUI = false;
    /// <summary>
    /// Set when the form is shown and consumed once by Update, which re-enables the grid only after
    /// the form object is active; DoReset clears it.
    /// </summary>
    public bool IsUpdateUI
    {
        get { return m_bIsUpdateUI; }
        set {m_bIsUpdateUI = value; }
    }

    /// <summary>
    /// Hidden template row found under Grid_Info; SetOneInfo clones it, so every row starts with
    /// this object's children and its inactive state.
    /// </summary>
    private GameObject gObj_OneInfo;

    private UIButton m_Btn_X;

    private UIScrollView m_ScrollPanel;
    private UIGrid m_Grid_ActList;
    /// <summary>
    /// These point at the template's parts, except m_Btn_Apply and m_Label_WaitAns, which
    /// SetOneInfo overwrites with the parts of the row it created last.
    /// </summary>
    private UIButton m_Btn_Apply;
    private UILabel m_Lable_OrgName;
    private UILabel m_Lable_OrgMemberCount;
    private UILabel m_Lable_OrgLv;
    private UILabel m_Lable_ChiefName;
    private UILabel m_Label_WaitAns;

    /// <summary>
    /// 更新組織資訊
    /// </summary>
    private bool m_bIsUpdateOrgInfo = false;
    /// <summary>
    /// True from the moment a list request is sent until UpdateList finishes; while it is true
    /// Update does nothing, so layout waits for the data.
    /// </summary>
    public bool IsUpdateOrgInfo
    {
        get { return m_bIsUpdateOrgInfo; }
        set { m_bIsUpdateOrgInfo = value; }
    }
    
    /// <summary>
    /// Row clones keyed by the 1-based list index, so filling the same index again updates the
    /// existing row instead of cloning another one.
    /// </summary>
    private Dictionary<byte, GameObject> dic_gObjOneInfo = new Dictionary<byte, GameObject>();

    #region 輔助變數

    /// <summary>
    /// Scratch fields shared across methods; their values only mean something within the call that
    /// last set them.
    /// </summary>
    EventDelegate eventDelegate_Apply;

    GameObject gObj_Temp;

    Transform tf;
    Transform tf_OneGrid;

    UILabel uiLabel_Temp;
    #endregion


    public override string MyObjName
    {
        get
        {
            return "Form_RecommendGuild";
        }
    }

    /// <summary>
    /// Runs each frame but acts at most once per showing. It acts only when the list data has
    /// arrived, IsUpdateUI is still set and the shown object is active. It then clears IsUpdateUI
    /// and re-enables the grid so the rows are laid out again.
    /// </summary>
    private void Update()
    {
        #region 更新顯示(表單建立當下)
        
        if(IsUpdateOrgInfo)
        {
            return;
        }
        
        if (!IsUpdateUI)
        {
            return;
        }

        if (m_oShow == null)
        {
            return;
        }

        if (!m_oShow.activeSelf)
        {
            return;
        }

        IsUpdateUI = false;

        // 重新更新佈局
        if (m_Grid_ActList != null)
        {
            m_Grid_ActList.enabled = true;
        }
        #endregion
    }

    private void OnDestroy()
    {
        DoReset();
    }

    /// <summary>
    /// Hides the form and then destroys every row, so the next showing rebuilds the rows from new
    /// data.
    /// </summary>
    public override void Disappear()
    {
        base.Disappear();
        DoReset();
    }

    /// <summary>
    /// 表現初始化，動態載入元件identity取得
    /// </summary>
    public override void OnCreateDo()
    {
        if (m_oShow == null)
        {
            return;
        }

        // The close button runs Disappear, which also destroys all rows through DoReset.
        tf = m_oShow.transform.FindChild("Btn_X_Close");
        if (tf != null)
        {
            m_Btn_X = tf.GetComponent<UIButton>();
            if (m_Btn_X != null)
            {
                m_Btn_X.onClick.Add(new EventDelegate(this, "Disappear"));
            }
        }

        // 滑動表格
        tf = m_oShow.transform.FindChild("List");
        if (tf != null)
        {
            m_ScrollPanel = tf.GetComponent<UIScrollView>();

            tf = tf.transform.FindChild("Grid_Info");
            if (tf != null)
            {
                m_Grid_ActList = tf.GetComponent<UIGrid>();

                // The template's labels are kept so each new row can be prefilled before it is
                // cloned; its wait label is hidden first, so every clone starts with the wait text
                // hidden.
                tf_OneGrid = tf.transform.FindChild("OneInfo");
                if (tf_OneGrid != null)
                {
                    gObj_OneInfo = tf_OneGrid.gameObject;

                    tf = gObj_OneInfo.transform.FindChild("Label_OrgName");
                    if (tf != null)
                    {
                        m_Lable_OrgName = tf.GetComponent<UILabel>();
                    }

                    tf = gObj_OneInfo.transform.FindChild("Label_OrgMemberCount");
                    if (tf != null)
                    {
                        m_Lable_OrgMemberCount = tf.GetComponent<UILabel>();
                    }

                    tf = gObj_OneInfo.transform.FindChild("Label_OrgLv");
                    if (tf != null)
                    {
                        m_Lable_OrgLv = tf.GetComponent<UILabel>();
                    }

                    tf = gObj_OneInfo.transform.FindChild("Label_ChiefName");
                    if (tf != null)
                    {
                        m_Lable_ChiefName = tf.GetComponent<UILabel>();
                    }

                    tf = gObj_OneInfo.transform.FindChild("Label_WaitAns");
                    if (tf != null)
                    {
                        m_Label_WaitAns = tf.GetComponent<UILabel>();
                        Game.Utility.g_Func.SetGOActive(tf.gameObject, false);
                    }

                    // 隱藏佈局範本
                    Game.Utility.g_Func.SetGOActive(gObj_OneInfo, false);
                }
            }
        }


        // Scrolls the list back to its start and re-enables the grid once the parts are found.
        ResetPos();
    }

    /// <summary>
    /// On show, org info is marked pending before the request goes out, so Update cannot lay out
    /// rows before UpdateList runs; a layout refresh is then queued. On hide, the rows are
    /// deactivated but kept.
    /// </summary>
    public override void OnShowStateChange()
    {
        if (m_oShow != null)
        {
            if (Visible)
            {
                IsUpdateOrgInfo = true;
                WL.GameManager.FConnect.SedMessage(39, 55, CBaseConnect.IntToChar(WL.InGamePlayer.ID));

                IsUpdateUI = true;
            }
            else
            {
                CloseUI();
            }
        }
    }

    /// <summary>
    /// 設置單筆推薦組織的明細、功能性
    /// </summary>
    private void SetOneInfo(byte byIdx, string strOrgName, int iOrgMemberCount, byte byOrgLv, string strChiefName)
    {
        // All four template labels must exist; if any is missing the call changes nothing, even
        // for a row that already exists.
        if (m_Lable_OrgName == null)
        {
            return;
        }

        if (m_Lable_OrgMemberCount == null)
        {
            return;
        }

        if (m_Lable_OrgLv == null)
        {
            return;
        }

        if (m_Lable_ChiefName == null)
        {
            return;
        }

        // 檢查這欄是否已經存在
        if (dic_gObjOneInfo.ContainsKey(byIdx))
        {
            // Existing row: its own labels are found by name and overwritten, leaving its button
            // and wait label as they were, so a pending application stays shown.
            if (dic_gObjOneInfo.TryGetValue(byIdx, out gObj_Temp))
            {
                tf = gObj_Temp.transform.FindChild("Label_OrgName");
                if (tf != null)
                {
                    uiLabel_Temp = tf.GetComponent<UILabel>();
                    if (uiLabel_Temp != null)
                    {
                        uiLabel_Temp.text = strOrgName;
                    }
                }

                tf = gObj_Temp.transform.FindChild("Label_OrgMemberCount");
                if (tf != null)
                {
                    uiLabel_Temp = tf.GetComponent<UILabel>();
                    if (uiLabel_Temp != null)
                    {
                        uiLabel_Temp.text = iOrgMemberCount.ToString();
                    }
                }

                tf = gObj_Temp.transform.FindChild("Label_OrgLv");
                if (tf != null)
                {
                    uiLabel_Temp = tf.GetComponent<UILabel>();
                    if (uiLabel_Temp != null)
                    {
                        uiLabel_Temp.text = byOrgLv.ToString();
                    }
                }

                tf = gObj_Temp.transform.FindChild("Label_ChiefName");
                if (tf != null)
                {
                    uiLabel_Temp = tf.GetComponent<UILabel>();
                    if (uiLabel_Temp != null)
                    {
                        uiLabel_Temp.text = strChiefName;
                    }
                }
            }
        }
        else
        {
            
            // New row: the values go into the template labels first, because the clone copies
            // their text.
            m_Lable_OrgName.text = strOrgName;
            m_Lable_OrgMemberCount.text = iOrgMemberCount.ToString();
            m_Lable_OrgLv.text = byOrgLv.ToString();
            m_Lable_ChiefName.text = strChiefName;

            // 產生佈局
            gObj_Temp = NGUITools.AddChild(gObj_OneInfo.transform.parent.gameObject, gObj_OneInfo);
            // The clone is a sibling of the template under the grid. Its button and wait label are
            // stored in a new delegate, so each row's click reaches ClickApplyBtn with that row's
            // own parts even after the shared fields move on to later rows.
            if (gObj_Temp != null)
            {
                tf = gObj_Temp.transform.FindChild("Btn_ApplyFor");
                if (tf != null)
                {
                    m_Btn_Apply = tf.GetComponent<UIButton>();
                }

                tf = gObj_Temp.transform.FindChild("Label_WaitAns");
                if (tf != null)
                {
                    m_Label_WaitAns = tf.GetComponent<UILabel>();
                }

                // 產生功能性
                eventDelegate_Apply = new EventDelegate(this, "ClickApplyBtn");
                // The three parameter slots follow ClickApplyBtn's signature: index, button, wait
                // label.
                eventDelegate_Apply.parameters[0].value = byIdx;
                eventDelegate_Apply.parameters[1].value = m_Btn_Apply;
                eventDelegate_Apply.parameters[2].value = m_Label_WaitAns;
                
                // Clearing first removes any handler the clone brought from the template, so only
                // this row's delegate remains.
                m_Btn_Apply.onClick.Clear();
                m_Btn_Apply.onClick.Add(eventDelegate_Apply);

                dic_gObjOneInfo.Add(byIdx, gObj_Temp);
            }
            
        }

        // 顯示
        Game.Utility.g_Func.SetGOActive(gObj_Temp, true);
    }

    /// <summary>
    /// Index 0 is never a row, so it is ignored. Hiding the button before the request leaves no
    /// button to click a second time on the same row. SendApplyJoinOrg receives the row index, not
    /// a name from the list.
    /// </summary>
    private void ClickApplyBtn(byte byIdx, UIButton btn_Apply, UILabel uiLabel_Wait)
    {
        if(byIdx == 0)
        {
            return;
        }

        if(btn_Apply == null)
        {
            return;
        }

        if(uiLabel_Wait == null)
        {
            return;
        }

        // 申請加入
        g_Func.SetGOActive(btn_Apply, false);
        g_Func.SetGOActive(uiLabel_Wait, true);
        WL.GameManager.OrganManager.SendApplyJoinOrg(byIdx);
    }

    /// <summary>
    /// The list is read from index 1 through iCount, so it must hold at least iCount + 1 entries
    /// and entry 0 is skipped; for iCount 3, rows 1, 2 and 3 are filled. With iCount 0 no row
    /// changes, but the flag is still cleared and the grid re-enabled.
    /// </summary>
    public void UpdateList(int iCount, TNJ_SuggestOrg[] tNJ_SuggestOrgList)
    {
        for (byte i = 1; i <= iCount; ++i)
        {
            SetOneInfo(i, tNJ_SuggestOrgList[i].OrgName, tNJ_SuggestOrgList[i].OrgMemberCount, tNJ_SuggestOrgList[i].OrgLv, tNJ_SuggestOrgList[i].ChiefName);
        }

        IsUpdateOrgInfo = false;
        if (m_Grid_ActList != null)
        {
            m_Grid_ActList.enabled = true;
        }
    }

    /// <summary>
    /// byIdx 0 is ignored, and an answer code not listed here shows nothing. Success shows
    /// "application sent", and both the member-limit and the applicant-limit answers show that the
    /// organization's applicants are full.
    /// </summary>
    public void UpdateApplyInfo(byte byIdx, byte byKind)
    {
        if(byIdx == 0)
        {
            return;
        }

        switch((E_ApplyAddOrgAns)byKind)
        {
            case E_ApplyAddOrgAns.E_ApplyAddOrg_Succes:
                AC_shortMsgForm.showMsg("已送出申請", 1.5f);
                break;
            case E_ApplyAddOrgAns.E_ApplyAddOrg_MemberMax:
                AC_shortMsgForm.showMsg("該組織申請人數已滿", 1.5f);
                break;
            case E_ApplyAddOrgAns.E_ApplyAddOrg_ApplyMax:
                AC_shortMsgForm.showMsg("該組織申請人數已滿", 1.5f);
                break;
        }
        return;
    }
    private void ResetPos()
    {
        // 表格歸零
        if (m_ScrollPanel != null)
        {
            m_ScrollPanel.ResetPosition();
        }

        // 重新更新佈局
        if (m_Grid_ActList != null)
        {
            m_Grid_ActList.enabled = true;
        }
    }

    /// <summary>
    /// Walks keys 1 through the row count. UpdateList adds rows with consecutive keys from 1, so
    /// this reaches each of them and deactivates it, keeping it for reuse.
    /// </summary>
    private void CloseUI()
    {
        // 關表單先隱藏表格，防止進入使用閒置狀況
        for (byte i = 1; i <= dic_gObjOneInfo.Count; ++i)
        {
            if (dic_gObjOneInfo.ContainsKey(i))
            {
                if (dic_gObjOneInfo.TryGetValue(i, out gObj_Temp))
                {
                    if (gObj_Temp != null)
                    {
                        Game.Utility.g_Func.SetGOActive(gObj_Temp, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 重置表單
    /// </summary>
    public void DoReset()
    {
        // Destroys every row clone but not the template, which is never in the dictionary. It then
        // clears both flags so a later showing starts from an empty list.
        g_Func.DoDestoryDictObj(dic_gObjOneInfo.Values);
        dic_gObjOneInfo.Clear();
        IsUpdateUI = false;
        IsUpdateOrgInfo = false;
    }
}
