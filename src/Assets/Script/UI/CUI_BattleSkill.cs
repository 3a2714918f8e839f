/*
 * Shows the battle skill picker for either the player or an NPC. Appear stores the source ID, and
 * OnShowStateChange rebuilds the list. Each usable skill becomes a clone of a hidden template slot
 * placed in a scrolling grid. Skills the current weapon cannot use get a grey icon and only show a
 * message when clicked; coloured ones pass their ID to the fight UI. Three fixed slots mirror the
 * fight manager's memorised skills. Disappear destroys the clones and resets the source, and the
 * next Update resets the scroll position after a rebuild.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.Data;
using Game.Utility;
using Game.Type;
using Game.Logic;

public class CUI_BattleSkill : CBaseForm
{
    /// <summary>
    /// Distance the scroll content moves per arrow button press.
    /// </summary>
    private const float C_OneMoveRange = 20.0f;
    public static CUI_BattleSkill instance = UIHandle.BattleSkillForm;
    public override string MyObjName
    {
        get { return "Form_BattleSkill"; }
    }

    private UIButton m_Btn_Close = null;
    private UIButton m_Btn_X = null;
    private UIButton m_Btn_UP = null;
    private UIButton m_Btn_Down = null;

    private UIPanel m_Panel_Skills = null;            //技能們的Panel
    private UIScrollView m_Scroll_Skills = null;      //技能們的ScrollView
    private UIGrid m_Grid_Skill = null;               //技能們The Grid

    private GameObject m_Template_SkillSlot = null;    //樣板，技能的方塊
    /// <summary>
    /// Runtime clones of the template. ClearAll destroys only these, so the template and the
    /// memorised-skill slots are reused rather than destroyed.
    /// </summary>
    private List<GameObject> m_Slots = new List<GameObject>();
    
    private GameObject m_Panel_MemSkills = null;      //裝上的技能們
    /// <summary>
    /// Sized 4 but filled and read only at indices 1 to 3, matching the loops that sync memorised
    /// skills.
    /// </summary>
    private GameObject[] m_Panel_MemSLots = null;  

    /// <summary>
    /// Zero means no source is set, and OnShowStateChange builds nothing while it is zero.
    /// </summary>
    private int m_iShowSrcID = 0;
    /// <summary>
    /// Set after the grid is rebuilt, so that Update resets the scroll view once the form is
    /// visible.
    /// </summary>
    private bool m_bNeedReposition = false;
    
	public override void OnCreateDo()
	{
        if (FShowObj == null)
            return;
	    LinkObj();
	}
	
	public override void OnShowStateChange()
	{
        if (m_oShow == null)
            return;
        // A source ID equal to the in-game player's ID selects the player's list; any other
        // positive ID is treated as an NPC ID and narrowed to ushort.
        if(m_iShowSrcID > 0)
        {
            Cplayer oPlayer = WL.GameManager.HumManage.GetInGamePlayer();
            if (oPlayer == null)
                return;
            if (m_iShowSrcID == oPlayer.ID)
                ShowPlayerSkills();
            else
                ShowNPCSkill((ushort)m_iShowSrcID);
        }
    }

    public override void Disappear()
    {
        // Clearing happens before the base class hides the form, so a later Appear starts from an
        // empty grid and a zero source ID.
        ClearAll();
        base.Disappear();
    }

    public void Appear(int iSrcID)
    {
        // The source ID must be stored first, because OnShowStateChange reads it to choose between
        // player and NPC lists. The list is then built before the base Appear runs.
        m_iShowSrcID = iSrcID;
        OnShowStateChange();
        base.Appear();
    }

    void Update()
    {        
        if(Visible)
        {
            // The reset waits until Visible is true and then runs only once per rebuild, because
            // the flag is cleared right after.
            if (m_bNeedReposition && m_Scroll_Skills != null)
            {
                m_Scroll_Skills.ResetPosition();
                m_bNeedReposition = false;
            }
        }
    }

    /// <summary>
    /// Each child is looked up by name, and any that is missing leaves its field null. The scroll
    /// handlers and the show methods check their fields before use.
    /// </summary>
    private void LinkObj()
    {
        Transform tmpTF;
        tmpTF = m_oShow.transform.Find("Btn_UP");       //向上的按鈕
        if (tmpTF != null)
        {
            m_Btn_UP = tmpTF.gameObject.GetComponent<UIButton>();
            // The Up and Down buttons scroll the list, while Btn_X and Btn_Close both lead to
            // CloseUI.
            m_Btn_UP.onClick.Add(new EventDelegate(OnClickButtonUp));
        }

        tmpTF = m_oShow.transform.Find("Btn_Down");     //向下的按鈕
        if (tmpTF != null)
        {
            m_Btn_Down = tmpTF.gameObject.GetComponent<UIButton>();
            m_Btn_Down.onClick.Add(new EventDelegate(OnClickButtonDown));
        }

        tmpTF = m_oShow.transform.Find("Btn_X");           //右上角的紅色按鈕
        if (tmpTF != null)
        {
            m_Btn_X = tmpTF.gameObject.GetComponent<UIButton>();
            m_Btn_X.onClick.Add(new EventDelegate(CloseUI));
        }

        tmpTF = m_oShow.transform.Find("Btn_Close");     //右下面的關閉按鈕
        if (tmpTF != null)
        {
            m_Btn_Close = tmpTF.gameObject.GetComponent<UIButton>();
            m_Btn_Close.onClick.Add(new EventDelegate(CloseUI));
        }

        tmpTF = m_oShow.transform.Find("Panel_Skills");     //技能清單表
        if (tmpTF != null)
        {
            m_Scroll_Skills = tmpTF.gameObject.GetComponent<UIScrollView>();
            m_Panel_Skills = tmpTF.gameObject.GetComponent<UIPanel>();
            if (m_Panel_Skills != null)
            {
                tmpTF = m_Panel_Skills.transform.Find("Grid_Skill");   //技能格子
                if (tmpTF != null)
                {
                    m_Grid_Skill = tmpTF.gameObject.GetComponent<UIGrid>();
                    if (m_Grid_Skill != null)
                    {
                        tmpTF = m_Grid_Skill.transform.Find("Panel_SkillSlot");
                        if (tmpTF != null)
                        {
                            m_Template_SkillSlot = tmpTF.gameObject;
                            // The template stays hidden. Only clones made by CreatSkillSlot are
                            // shown.
                            g_Func.SetGOActive(m_Template_SkillSlot, false);
                        }
                    }
                }
            }
        }

        tmpTF = m_oShow.transform.Find("Panel_MemSkills");   //裝上的技能們表
        if (tmpTF != null)
        {
            m_Panel_MemSkills = tmpTF.gameObject;
            m_Panel_MemSLots = new GameObject[4];
            // Index 0 is left unset; slots are named Panel_SkillSlot1 to Panel_SkillSlot3.
            for (int i = 1; i <= 3; i++)
            {
                tmpTF = m_Panel_MemSkills.transform.Find("Panel_SkillSlot" + i);
                if (tmpTF != null)
                {
                    m_Panel_MemSLots[i] = tmpTF.gameObject;
                    g_Func.SetGOActive(m_Panel_MemSLots[i], false);
                }
            }
        }
    }

    private void ClearAll()
    {
        for(int i=0;i<m_Slots.Count;i++)
        {
            // A destroyed Unity object tests false, so entries already destroyed elsewhere are
            // skipped.
            if(m_Slots[i])
                g_Func.DestroyAndGC(m_Slots[i], false, false, false); 
        }
        m_Slots.Clear();
        m_iShowSrcID = 0;
    }

    void OnClickButtonUp()
    {
        if (m_Scroll_Skills == null)
            return;
        // Up moves the content by -20 on y and Down by +20. RestrictWithinBounds(true) then snaps
        // it back inside the panel's limits right away.
        m_Scroll_Skills.MoveRelative(new Vector3(0, -C_OneMoveRange, 0));
        m_Scroll_Skills.RestrictWithinBounds(true);
    }

    void OnClickButtonDown()
    {
        if (m_Scroll_Skills == null)
            return;
        m_Scroll_Skills.MoveRelative(new Vector3(0, C_OneMoveRange, 0));
        m_Scroll_Skills.RestrictWithinBounds(true);
    }
      
    private void ShowPlayerSkills()
    {
        // Without the template no slot can be cloned, so the list is left as it was.
        if (m_Template_SkillSlot == null)
            return;
        ClearAll();
        g_Func.SetGOActive(this.gameObject, true);
        // List order is kept: one CreatSkillSlot call per entry in SkillIDList. Entries that
        // CreatSkillSlot rejects leave no gap.
        for (int i = 0; i < WL.InGamePlayer.SkillIDList.Count; i++)
        {
            ushort skillID = WL.InGamePlayer.SkillIDList[i];

#region 特別例外，若是一般技能，給他該性別的第1個技能
            if (skillID == 15003)
            {
                skillID =
                    (ushort)DataMgrs.SkillData.FindRoleFirstSkill(
                    WL.InGamePlayer.Sex, WL.InGamePlayer.HeadStyle);
            }
#endregion
            CreatSkillSlot(skillID, 0);
        }
        // Reposition lays out the new clones now, while the scroll reset waits for Update.
        m_Grid_Skill.Reposition();
        m_bNeedReposition = true;
        SyncPlayerCommonSkill();
    }

    private void ShowNPCSkill(ushort wNPCID)
    {
        if (m_Template_SkillSlot == null)
            return;
        ClearAll();
        COneNpcData oNpcSkillData;
        // The NPC's skill IDs come from its data record, not from the player's list.
        oNpcSkillData = DataMgrs.NpcData.FindOne(wNPCID);   
        g_Func.SetGOActive(this.gameObject, true);
        for(int i=0;i<oNpcSkillData.Skill.Length;i++)
        {
            ushort skillID = oNpcSkillData.Skill[i];
            CreatSkillSlot(skillID, wNPCID);
        }
        m_Grid_Skill.Reposition();
        m_bNeedReposition = true;
        // Syncs the NPC's memorised skills through the fight manager's per-NPC lookup.
        SyncFNPCCommonSkill((ushort)wNPCID);
    }


    private void CreatSkillSlot(ushort wSkillID, ushort wNPCID)
    {
        COneSkillData skillData = DataMgrs.SkillData.FindOne(wSkillID); 
        // An ID of 0 from FindOne means the skill is not in the data, and no slot is made.
        if (skillData.ID == 0)
            return;

        if (skillData.FightWay == (byte)E_FightType.Defence)   //是防禦招式，跳過
            return;

        ushort weaponID = 0;
        // A wNPCID of 0 selects the player's Equip[3]. Any other value uses the Equips[3] of the
        // player's GoFightNpc; the value of wNPCID itself is not used here.
        if(wNPCID == 0)
            weaponID = WL.InGamePlayer.Equip[3].ID;
        else
            weaponID = WL.InGamePlayer.GoFightNpc.Equips[3].ID;

        COneItemData weaponData = DataMgrs.ItemData.GetOneItem(weaponID);
        // A slot is created only when the weapon kind is at most WPK_PK or equals WPK_OrgWP;
        // otherwise the skill is left out. Within that, CheckSpecSkill decides whether the icon is
        // coloured or grey.
        if (weaponData.Kind <= (byte)E_WeaponKind.WPK_PK || weaponData.Kind == (byte)E_WeaponKind.WPK_OrgWP)
        {
            GameObject obj = Instantiate(m_Template_SkillSlot) as GameObject;
            // Clones are placed under the template's parent (the grid) with the same scale, so
            // Reposition arranges them alongside.
            obj.transform.parent = m_Template_SkillSlot.transform.parent;
            obj.transform.localScale = m_Template_SkillSlot.transform.localScale;
            SetSkillSlot(obj, skillData, gGameRuleFunc.CheckSpecSkill((E_WeaponKind)weaponData.Kind, wSkillID));
            m_Slots.Add(obj);        
        }
    }

    /// <summary>
    /// Fills a clone or a memorised slot with one skill's icon, name, SP cost and click handler. It
    /// is called again on reused slots, which is why the button's old handlers are removed first.
    /// </summary>
    private void SetSkillSlot(GameObject SkillSlotObj, COneSkillData skillData, bool bIsColor)
    {
        if (SkillSlotObj == null)
            return;
        g_Func.SetGOActive(SkillSlotObj, true);
        // The object is renamed from the skill ID, for example Skill1201, which also sets its sort
        // order in the grid by name.
        SkillSlotObj.name = "Skill" + skillData.ID;
        UISprite iconSprite = g_Func.GetChildComponent<UISprite>(SkillSlotObj, "Icon_Skill");
        if (iconSprite.atlas == null)
            iconSprite.atlas = WL.GameManager.AtlasManager.GetAtlas_Skills();
        if (iconSprite != null)
            if (bIsColor)
                iconSprite.spriteName = "icon_sk" + skillData.GId + "s";
            else
                iconSprite.spriteName = "icon_sk" + skillData.GId + "s_g";
        UILabel skillNameLab = g_Func.GetChildComponent<UILabel>(SkillSlotObj, "Label_SkillName");
        if (skillNameLab != null)
        {
            skillNameLab.text = skillData.Name.ToString();
        }
        UILabel cspLab = g_Func.GetChildComponent<UILabel>(SkillSlotObj, "Label_SP");
        if (cspLab != null)
        {
            // The D format prints the integer cost followed by SP. For example, ReduceSP 8 shows
            // 8SP.
            cspLab.text = string.Format("{0:D}SP", skillData.ReduceSP);
        }
        
        UIButton button = SkillSlotObj.GetComponent<UIButton>();
        // A reused slot keeps its UIButton, so its onClick list is cleared to stop handlers from
        // earlier skills piling up.
        if (button == null)
            button = SkillSlotObj.AddComponent<UIButton>();
        else
            button.onClick.Clear();
        if (bIsColor)
        {
            // EventDelegate.Set replaces the list with a single handler. The lambda captures this
            // slot's skillData.
            EventDelegate.Set(button.onClick, () => { OnClickSkill(skillData.ID); });
        }
        else
        {
            // Grey slots only show the weapon warning and never reach the fight UI.
            button.onClick.Add(new EventDelegate(ShowNoUseSkill));
        }
    }

    /// <summary>
    /// 當點選了某技能以後會觸發的事件：點到的技能ID
    /// </summary>
    /// <param name="wSkillID"></param>
    private void OnClickSkill(ushort wSkillID)
    {
        // The picker closes only when the fight UI accepts the choice. If the choice is refused,
        // the picker stays open.
        if (CFightUI.Instance.SetCurrentFightChoose(wSkillID))
            Disappear();
    }

    /// <summary>
    /// 與後端同步現在裝備的三個共通技，在戰門中
    /// </summary>
    private void SyncPlayerCommonSkill()
    {
        // With no fight manager, the memorised-skill panel is neither shown nor changed.
        if (WL.GameManager == null || WL.GameManager.FightManage == null)
            return;
        if (m_Panel_MemSkills == null)
            return;
        g_Func.SetGOActive(m_Panel_MemSkills, true);

        // The weapon kind is read once and used to choose coloured or grey icons for all three
        // memorised skills.
        ushort wWPID = WL.InGamePlayer.Equip[(int)E_EquipsDef.EQUIP_WEAPON].ID;
        COneItemData weapondata = DataMgrs.ItemData.GetOneItem(wWPID);
        for (int i=1;i<=3;i++)
        {
            ushort wSkillID = WL.GameManager.FightManage.GetMemSkill(i);
            // A skill ID of 0 means that memorised position is empty, so its slot is hidden.
            if (wSkillID == 0)
                g_Func.SetGOActive(m_Panel_MemSLots[i], false);
            else
            {
#region 特別例外，若是一般技能，給他該性別的第1個技能
                if (wSkillID == 15003)
                {
                    wSkillID =
                        (ushort)DataMgrs.SkillData.FindRoleFirstSkill(
                        WL.InGamePlayer.Sex, WL.InGamePlayer.HeadStyle);
                }
#endregion
                COneSkillData skillData = DataMgrs.SkillData.FindOne(wSkillID);
                SetSkillSlot(m_Panel_MemSLots[i], skillData, gGameRuleFunc.CheckSpecSkill((E_WeaponKind)weapondata.Kind, wSkillID));
                g_Func.SetGOActive(m_Panel_MemSLots[i], true);
            }
        }
    }

    /// <summary>
    /// Mirrors SyncPlayerCommonSkill for an NPC, except that weapon kind is not checked and every
    /// memorised skill is shown coloured.
    /// </summary>
    private void SyncFNPCCommonSkill(ushort wNPCID)
    {
        if (WL.GameManager == null || WL.GameManager.FightManage == null)
            return;
        if (m_Panel_MemSkills == null)
            return;
        g_Func.SetGOActive(m_Panel_MemSkills, true);

        for (int i = 1; i <= 3; i++)
        {
            ushort wSkillID = WL.GameManager.FightManage.GetFNPCMemSkill(wNPCID, i);
            if (wSkillID == 0)
                g_Func.SetGOActive(m_Panel_MemSLots[i], false);
            else
            {
                COneSkillData skillData = DataMgrs.SkillData.FindOne(wSkillID);
                SetSkillSlot(m_Panel_MemSLots[i], skillData, true);
                g_Func.SetGOActive(m_Panel_MemSLots[i], true);
            }
        }
    }

    private void HideCommonSkill()
    {
        if (m_Panel_MemSkills == null)
            return;
        g_Func.SetGOActive(m_Panel_MemSkills, false);
    }

    private void ShowNoUseSkill()
    {
        // Shows the weapon-not-suitable message for 1.2 seconds.
        UIHandle.AC_shortMsgForm.showMsg("所持武器不適用此技能", 1.2f);
    }
    void CloseUI()
    {
        // Both close buttons return the fight UI to its choose panel before this form clears and
        // hides itself.
        CFightUI.Instance.OnlyShowChoosePanel();
        Disappear();
    }
}
