/*
 * Builds a two-tab panel where the local player picks a body pose or a facial emotion for their
 * own character. OnCreateDo places the form, puts the two tab toggles in one group and binds each
 * numbered action or mood button to DoSelectAction or DoSelectEmotion, passing the button's
 * number. Tab changes call DoSelectActionPage or DoSelectEmotionPage, which show the matching
 * panel and swap that tab's light and dark labels. A chosen pose is applied to the player's role,
 * copied to GoFightNpc's shown object when there is one, and then sent with C_GSSendChangePose. A
 * chosen emotion is offset by 100, shown on the role and sent over FConnect.
 */
using UnityEngine;
using System;
using Game.Type;
using Game.Utility;
using Game.Connect;

public class CUI_EmotionActionForm : CBaseForm
{
    /// <summary>
    /// Found under FShowObj; C_background_down is then looked up under this node, and SetFormPos
    /// uses its height.
    /// </summary>
    private const string C_background = "GameObject/background";
    private const string C_background_down = "background_down";

    private const string C_Btn_Close = "GameObject/Btn_Close";
    /// <summary>
    /// Parent node holding both tab toggles; if it is missing, no tab is bound.
    /// </summary>
    private const string C_parent_SelectList = "GameObject/parent_SelectList";
    private const string C_Tog_ActionSelect = "Tog_ActionSelect";
    private const string C_Tog_ActionSelect_parent_PageName_Light = "parent_PageName_Light";
    private const string C_Tog_ActionSelect_parent_PageName_Dark = "parent_PageName_Dark";
    private const string C_Tog_EmotionSelect = "Tog_EmotionSelect";
    private const string C_Tog_EmotionSelect_parent_PageName_Light = "parent_PageName_Light";
    private const string C_Tog_EmotionSelect_parent_PageName_Dark = "parent_PageName_Dark";


    private UIToggle m_Tog_ActionSelect;
    private Transform m_Tog_ActionSelect_parent_PageName_Light;
    private Transform m_Tog_ActionSelect_parent_PageName_Dark;
    private UIToggle m_Tog_EmotionSelect;
    private Transform m_Tog_EmotionSelect_parent_PageName_Light;
    private Transform m_Tog_EmotionSelect_parent_PageName_Dark;

    //動作
    private const string C_Action = "GameObject/Action";
    /// <summary>
    /// {0:D} on a byte writes the plain number with no padding, so button 3 is looked up as
    /// Btn_Action_3.
    /// </summary>
    private const string C_Prefix_Btn_Action = "Btn_Action_{0:D}";                                              //Btn_Action_XX _(1)開始
    private UIPanel m_Action;
    //表情
    private const string C_Emotion = "GameObject/Emotion";
    private const string C_Prefix_Btn_mood = "Btn_mood_{0:D}";                                                  //Btn_mood_XX _(1)開始
    private UIPanel m_Emotion;

    /// <summary>
    /// Indexed by the action button number. Index 0 is never bound to a button. Buttons 1 to 15 map
    /// in order from Walk to Run, and 16 to 24 map to None, which makes DoSelectAction return
    /// without doing anything.
    /// </summary>
    private readonly Game.Type.E_Pose[] C_ActionBun_To_RJ = new Game.Type.E_Pose[]
                                                                  {
                                                                     E_Pose.None,
		                                                             E_Pose.Walk,
		                                                             E_Pose.Stand,
		                                                             E_Pose.Prepare,
		                                                             E_Pose.Lie,
		                                                             E_Pose.Defend,
		                                                             E_Pose.Hit,
		                                                             E_Pose.Long,
		                                                             E_Pose.Short,
		                                                             E_Pose.Jump,
		                                                             E_Pose.ShortSpec,
		                                                             E_Pose.LongSpec,
		                                                             E_Pose.Magic,
		                                                             E_Pose.Sit,
		                                                             E_Pose.Wave,
		                                                             E_Pose.Run,
		                                                             E_Pose.None,
		                                                             E_Pose.None,
		                                                             E_Pose.None,
		                                                             E_Pose.None,
		                                                             E_Pose.None,
		                                                             E_Pose.None,
		                                                             E_Pose.None,
		                                                             E_Pose.None,
		                                                             E_Pose.None
                                                                };

    public CUI_EmotionActionForm()
    {

    }

    public override string MyObjName
    {
        get { return "Form_Action"; }
    }

    public override void OnCreateDo()
    {
        // Nothing is bound or moved until the shown object exists.
        if (FShowObj == null) return;
        SetFormPos();

        Transform goChild = null;
        EventDelegate cbOnClick = null;

        UIButton cbChild;
        byte byCha;

        goChild = Game.Utility.g_Func.GetChildComponent<Transform>(FShowObj, C_parent_SelectList);                           //動作表情選項卡

        if (goChild != null)
        {
            m_Tog_ActionSelect = Game.Utility.g_Func.GetChildComponent<UIToggle>(goChild.gameObject, C_Tog_ActionSelect);
            if (m_Tog_ActionSelect)
            {
                // Clearing before adding keeps a repeated OnCreateDo from leaving two handlers on
                // the same toggle.
                m_Tog_ActionSelect.onChange.Clear();
                cbOnClick = new EventDelegate(this, "DoSelectActionPage");
                // The handler is found by name, and parameters[0] fills its UIToggle argument with
                // this toggle, which the handler then compares against m_Tog_ActionSelect.
                cbOnClick.parameters[0].value = m_Tog_ActionSelect;
                m_Tog_ActionSelect.onChange.Add(cbOnClick);
                // The action tab starts on and the emotion tab off. Group 107 is shared by both
                // toggles, so NGUI allows only one of them to be on at a time.
                m_Tog_ActionSelect.value = true;
                m_Tog_ActionSelect.group = 107;
                m_Tog_ActionSelect_parent_PageName_Light = Game.Utility.g_Func.GetChildComponent<Transform>(m_Tog_ActionSelect.gameObject, C_Tog_ActionSelect_parent_PageName_Light);  //"parent_PageName_Light"
                m_Tog_ActionSelect_parent_PageName_Dark = Game.Utility.g_Func.GetChildComponent<Transform>(m_Tog_ActionSelect.gameObject, C_Tog_ActionSelect_parent_PageName_Dark);     //"parent_PageName_Dark";
            }

            m_Tog_EmotionSelect = Game.Utility.g_Func.GetChildComponent<UIToggle>(goChild.gameObject, C_Tog_EmotionSelect);
            if (m_Tog_EmotionSelect)
            {
                m_Tog_EmotionSelect.onChange.Clear();
                cbOnClick = new EventDelegate(this, "DoSelectEmotionPage");
                cbOnClick.parameters[0].value = m_Tog_EmotionSelect;
                m_Tog_EmotionSelect.onChange.Add(cbOnClick);
                m_Tog_EmotionSelect.value = false;
                m_Tog_EmotionSelect.group = 107;
                m_Tog_EmotionSelect_parent_PageName_Light = Game.Utility.g_Func.GetChildComponent<Transform>(m_Tog_EmotionSelect.gameObject, C_Tog_EmotionSelect_parent_PageName_Light); //"parent_PageName_Light";
                m_Tog_EmotionSelect_parent_PageName_Dark = Game.Utility.g_Func.GetChildComponent<Transform>(m_Tog_EmotionSelect.gameObject, C_Tog_EmotionSelect_parent_PageName_Dark);   //"parent_PageName_Dark";
            }
        }



        // The close button calls DoDisappear, which hides the form.
        cbChild = Game.Utility.g_Func.GetChildComponent<UIButton>(FShowObj, C_Btn_Close);
        if (cbChild)
        {
            cbChild.onClick.Clear();
            cbChild.onClick.Add(new EventDelegate(this, "DoDisappear"));
        }



        //動作選項卡
        m_Action = Game.Utility.g_Func.GetChildComponent<UIPanel>(FShowObj, C_Action);
        if (m_Action != null)
        {
            // The byte counter is both the button-name suffix and the value the handler receives.
            // Numbers whose button is not found are skipped.
            for (byCha = 1; byCha <= 24; byCha++)                    //_(1)開始
            {
                cbChild = Game.Utility.g_Func.GetChildComponent<UIButton>(m_Action.gameObject, string.Format(C_Prefix_Btn_Action, byCha));
                if (cbChild)
                {
                    cbChild.onClick.Clear();
                    cbOnClick = new EventDelegate(this, "DoSelectAction");
                    // The byte is boxed into the delegate parameter, so each button keeps its own
                    // number while byCha goes on changing.
                    cbOnClick.parameters[0].value = byCha;
                    cbChild.onClick.Add(cbOnClick);
                }
            }
        }

        //表情選項卡
        m_Emotion = Game.Utility.g_Func.GetChildComponent<UIPanel>(FShowObj, C_Emotion);
        if (m_Emotion != null)
        {
            // Same 1 to 24 numbering as the action buttons; DoSelectEmotion checks this range
            // again.
            for (byCha = 1; byCha <= 24; byCha++)                    //_(1)開始
            {
                cbChild = Game.Utility.g_Func.GetChildComponent<UIButton>(m_Emotion.gameObject, string.Format(C_Prefix_Btn_mood, byCha));
                if (cbChild)
                {
                    cbChild.onClick.Clear();
                    cbOnClick = new EventDelegate(this, "DoSelectEmotion");
                    cbOnClick.parameters[0].value = byCha;
                    cbChild.onClick.Add(cbOnClick);
                }
            }
        }
    }

    /// <summary>
    /// Sets x to 0 and y to minus half of the UI root's activeHeight, then adds half the height of
    /// background_down. For example, activeHeight 720 and a sprite 200 high give -360 + 100 = -260.
    /// If there is no UIPanel or root, y starts at -150 instead.
    /// </summary>
    void SetFormPos()
    {
        if (FShowObj == null) return;

        float fx = 0;
 
        float fy = -150f;
        UIPanel cp = Game.Utility.g_Func.GetComponent<UIPanel>(FShowObj);
        if (cp != null && cp.root != null)
        {
            fy = -cp.root.activeHeight / 2f;
        }

        UIWidget cw;
        UISprite cs = null;
        Transform ct = Game.Utility.g_Func.GetChildComponent<Transform>(FShowObj, C_background);

        if (ct != null)
        {
            cs = Game.Utility.g_Func.GetChildComponent<UISprite>(ct.gameObject, C_background_down);
            if (cs != null)
            {
                cw = Game.Utility.g_Func.GetComponent<UIWidget>(cs.gameObject);
                if (cw != null)
                {
                    fy += cw.localSize.y / 2;
                }
            }
        }

        // Only x and y change; the form keeps its current z.
        FShowObj.transform.localPosition = new Vector3(fx, fy, FShowObj.transform.localPosition.z);
    }

    public override void OnShowStateChange()
    {
        if (FShowObj == null) return;
        if (Visible)
        {
        }
        else
        {

        }
    }

    public void DoDisappear()
    {
        this.Disappear();
    }

    /// <summary>
    /// Runs on each change of the action tab. The panel and the light label follow the toggle's
    /// value, and the dark label takes the opposite, so the dark label shows only while the tab is
    /// off.
    /// </summary>
    private void DoSelectActionPage(UIToggle uiToggle)
    {
        if (uiToggle == null) return;

        // Ignores calls carrying any toggle other than the action tab.
        if (uiToggle != m_Tog_ActionSelect) return;


        if (m_Action != null)
        {
            Game.Utility.g_Func.SetGOActive(m_Action.gameObject, uiToggle.value);
        }
        if (m_Tog_ActionSelect_parent_PageName_Light != null)
        {
            Game.Utility.g_Func.SetGOActive(m_Tog_ActionSelect_parent_PageName_Light.gameObject, uiToggle.value);
        }
        if (m_Tog_ActionSelect_parent_PageName_Dark != null)
        {
            Game.Utility.g_Func.SetGOActive(m_Tog_ActionSelect_parent_PageName_Dark.gameObject, !uiToggle.value);
        }
    }

    private void DoSelectEmotionPage(UIToggle uiToggle)
    {
        if (uiToggle == null) return;

        // Ignores calls carrying any toggle other than the emotion tab.
        if (uiToggle != m_Tog_EmotionSelect) return;


        if (m_Emotion != null)
        {
            Game.Utility.g_Func.SetGOActive(m_Emotion.gameObject, uiToggle.value);
        }
        if (m_Tog_EmotionSelect_parent_PageName_Light != null)
        {
            Game.Utility.g_Func.SetGOActive(m_Tog_EmotionSelect_parent_PageName_Light.gameObject, uiToggle.value);
        }
        if (m_Tog_EmotionSelect_parent_PageName_Dark != null)
        {
            Game.Utility.g_Func.SetGOActive(m_Tog_EmotionSelect_parent_PageName_Dark.gameObject, !uiToggle.value);
        }
    }

    /// <summary>
    /// byAction is the button number bound in OnCreateDo. The method returns silently if the number
    /// is outside the table, if there is no player or role, if the pose is None or already current,
    /// or if mbUseHangingNet, auto-gather, isDoFishing or a false Arrive blocks it.
    /// </summary>
    void DoSelectAction(byte byAction)
    {
        if (byAction >= C_ActionBun_To_RJ.Length) return;
        Cplayer mainRole = WL.InGamePlayer;
        if (mainRole == null) return;
        if (mainRole.Role == null) return;


        Game.Type.E_Pose Action = C_ActionBun_To_RJ[byAction];

        if (Action == E_Pose.None) return;

        if (mainRole.Role.CurrPose == Action) return;
        if (mainRole.mbUseHangingNet) return;

        if (WL.GameManager.AutoGatherManage.mbIsAutoGather) return;


        if (mainRole.isDoFishing) return;



        if (mainRole.Arrive == false) return;

        // If the role cannot take the chosen pose, Stand is used instead, and the later steps
        // apply and send Stand. For example, a disallowed Sit ends up as Stand.
        if (mainRole.Role.CheckCanChangePose(Action, 0) == false)
        {
            Action = E_Pose.Stand;
        }

        mainRole.Role.SetPose(Action);
        // After the pose change, the role's current facing is applied again.
        mainRole.Role.SetShowDirection((int)mainRole.Role.Direction, null);

        // GoFightNpc's shown object copies the pose with its own Stand fallback and takes the
        // player's facing. Only the player's pose is sent.
        if (mainRole.GoFightNpc != null && mainRole.GoFightNpc.CurrentShowObj != null)
        {
            E_Pose npcAction = Action;
            if (mainRole.GoFightNpc.CurrentShowObj.CheckCanChangePose(npcAction, 0) == false)
            {
                npcAction = E_Pose.Stand;
            }
            mainRole.GoFightNpc.CurrentShowObj.SetPose(npcAction);
            mainRole.GoFightNpc.CurrentShowObj.SetShowDirection((int)mainRole.Role.Direction, null);
        }

        // Sent after the local change, carrying the final pose, which may be the Stand
        // replacement.
        mainRole.C_GSSendChangePose(Action);


    }

    /// <summary>
    /// Button numbers 1 to 24 become emotion ids 101 to 124. For example, Btn_mood_5 gives 105,
    /// which is shown on the role and sent as one char in message (32, 1).
    /// </summary>
    void DoSelectEmotion(byte byEmotion)
    {
        Cplayer mainRole = WL.InGamePlayer;
        if (mainRole == null) return;
        if (mainRole.Role == null) return;

        // This check keeps the +100 inside 101 to 124, well within a byte.
        if (byEmotion == 0 || byEmotion > 24) return;

        byEmotion += 100;
        mainRole.Role.SetEmotion(byEmotion);

        WL.GameManager.FConnect.SedMessage((byte)32, (byte)1, CBaseConnect.ByteToChar(byEmotion));
    }

}
