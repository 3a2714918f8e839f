/*
 * Runs a guild-creation dialog. OnCreateDo finds the name label and three buttons under the shown
 * object and wires them up: confirm goes to OnClickDetermine, and both cancel and the X button go
 * to OnClickClose. Confirm checks the name's length and wording, sends it to the server and
 * toggles the form. Hiding the form lets server event requests go out again.
 */
using UnityEngine;
using Game.Utility;
using static Game.Logic.UIHandle;


public class CUI_CreateGuildForm : CBaseForm 
{
    // UIHandle 的 視窗.Instance : 即視窗本身
    public CUI_CreateGuildForm Instance { get { return this; } }
    #region 建構
    
    public CUI_CreateGuildForm()
    {
    }
    
    #endregion
		
	public override string MyObjName
	{
        get { return "Form_createguild"; }
	}
	
    #region function

	private UILabel	    m_Label_GuildName   = null;
    private UIButton	m_Btn_Determine 	= null;
    private UIButton	m_Btn_Cancel  		= null;
    private UIButton    m_Btn_XClose        = null;
	
    // Use this for initialization
    void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
	}
	
    public override void OnCreateDo()
    {   
        // With no shown object nothing is wired. Any child that is not found leaves its field null
        // and that control gets no handler.
        if (m_oShow == null)
        {
            return;
        }
        
        Transform mThanf = m_oShow.transform.FindChild("Label_ENTERNAME");        
        if (mThanf != null)
        {
            m_Label_GuildName = mThanf.gameObject.GetComponent<UILabel>() as UILabel;
            if (m_Label_GuildName != null)
            {
                // The name field starts empty each time the form is built.
                m_Label_GuildName.text = string.Empty;
            }
        }
        // -----------
        
        mThanf = m_oShow.transform.FindChild("Btn_determine");
        if (mThanf != null)
        {
            m_Btn_Determine = mThanf.gameObject.GetComponent<UIButton>() as UIButton;
            if (m_Btn_Determine!=null)
            {
                EventDelegate.Add(m_Btn_Determine.onClick, OnClickDetermine);
            }
        }
        //------
        
        mThanf = m_oShow.transform.FindChild("Btn_cancel");
        if (mThanf != null)
        {
            m_Btn_Cancel = mThanf.gameObject.GetComponent<UIButton>() as UIButton;
            if (m_Btn_Cancel!=null)
            {
                EventDelegate.Add(m_Btn_Cancel.onClick, OnClickClose);
            }
        }
        //------
        
        mThanf = m_oShow.transform.FindChild("Btn_Close");
        if (mThanf != null)
        {
            m_Btn_XClose = mThanf.gameObject.GetComponent<UIButton>() as UIButton;
            if (m_Btn_XClose!=null)
            {
                EventDelegate.Add(m_Btn_XClose.onClick, OnClickClose);
            }
        }
        //------
    }
    
    public override void OnShowStateChange()
	{
        // Only hiding does anything here: it sets IsCanAskServerEvent back to true. Showing leaves
        // the flag alone.
        if (!Visible)
        {
            WL.GameManager.EventManage.IsCanAskServerEvent = true;
        }
	}

    void OnClickDetermine()
    {
        if (m_Label_GuildName == null)
        {
            return;
        }
        
        // Length is measured by GTransWordsFunc.GetLength, not string.Length. Above 14 the message
        // shows for 2 seconds and the form stays open.
        if (GTransWordsFunc.GetLength(m_Label_GuildName.text) > 14)
        {
            AC_shortMsgForm.showMsg("名稱超過限制字數",2f);
            return;
        }
        
        if (!gGameRuleFunc.IsValidStr(m_Label_GuildName.text))
        {
            AC_shortMsgForm.showMsg("請勿使用不合法的字眼", 2f);
            return;
        }
        
        // The name is converted by ToLocalStr before it is sent with the two message bytes.
        WL.GameManager.FConnect.SedMessage((byte)39,(byte)1, 
            GTransWordsFunc.ToLocalStr(m_Label_GuildName.text)); // 創建公會
        
        // Unlike OnClickClose, this path toggles the form without clearing the label.
        TriggerAppear();
    }
    
    void OnClickClose()
    {
        if (m_Label_GuildName != null)
        {
            m_Label_GuildName.text = string.Empty;
        }
        
        TriggerAppear();
    }
	
    #endregion
}
