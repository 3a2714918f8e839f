/*
 * Displays one NPC fighter in the battle scene. SetNPCID reads the NPC's body picture, size,
 * scale, colour table and weapon from NpcData, then assigns or downloads the matching atlases and
 * names the unit. Poses and single animation steps are applied across the layered role sprites,
 * and each pose change re-aligns the body, the name label and, through CFightUI, the unit's HP bar
 * and info. The column and row given to SetPosition identify the unit to CFightUI for clicks,
 * hovering and those updates, so they should be set before poses are applied. Equipment atlases
 * downloaded for other players are recorded so ClearEquipAtlas can release them later.
 */
using Game;
using Game.Data;
using Game.Type;
using Game.Type.Role;
using Game.Utility;
using System.Collections.Generic;
using UnityEngine;
using static WL;

public class CFightRoleAction : CRoleAction
{
    public ushort NpcID
    {
        get { return m_wNpcID; }
        private set { m_wNpcID = value; }
    }
    public ushort BodyPicNum
    {
        get { return m_wBodyPicNum; }
        private set { m_wBodyPicNum = value; }
    }
    public string ColorTable
    {
        get { return m_strColorTable; }
        private set { m_strColorTable = value; }
    }
    public ushort WeaponNum
    {
        get { return m_wWeaponPicNum; }
        private set { m_wWeaponPicNum = value; }
    }
    public E_JmaPicSize JmaSize
    {
        get { return m_eJmaSize; }
        private set { m_eJmaSize = value; }
    }
    public bool IsHuge
    {
        get { return m_bIsHugeScale; }
        private set { m_bIsHugeScale = value; }
    }
    public int ShowDepth
    {
        // Falls back to 1000 when the role has no panel of its own.
        get { return MyPanel ? MyPanel.depth : 1000; }
    }
    private CFadeShadow FadeShadow
    {
        // Caches the CFadeShadow component on first access; if the object has none, the field
        // stays null and the lookup is repeated on every access.
        get
        {
            if (m_FadeShadow == null)
                m_FadeShadow = gameObject.GetComponent<CFadeShadow>();

            return m_FadeShadow;
        }
    }

    private const float C_DefaultRange = 570f;
    private const int C_NpcWeaponSprite = 6;
    private string m_strColorTable = string.Empty;
    private byte m_byCol;
    private byte m_byRow;
    private ushort m_wNpcID;
    private ushort m_wBodyPicNum;
    private ushort m_wWeaponPicNum;
    private E_JmaPicSize m_eJmaSize;
    private bool m_bIsHugeScale;

    private UIPanel m_ParentPanel = null;
    private CFadeShadow m_FadeShadow = null;

    /// <summary>
    /// File names of equipment atlases downloaded for players other than the local one;
    /// ClearEquipAtlas releases them.
    /// </summary>
    private List<string> m_DownloadAtlasName = new List<string>();
    private Vector3 m_OriShadowYPos = new Vector3(0, -36, 0);

    /// <summary>
    /// Order matters here: IsHuge must be known before the pose and body sprite are set, and the
    /// shadow's resting position is captured only at the end, after SetPose and SetBodyPic have
    /// run.
    /// </summary>
    public void SetNPCID(int iMasterID, ushort wNPCID)
    {
        NpcID = wNPCID;

        BodyPicNum = Game.Data.DataMgrs.NpcData.GetBodyPicNum(wNPCID);
        JmaSize = Game.Data.DataMgrs.NpcData.GetBodySizeKind(wNPCID);
        // Frame size follows the size kind: _128 gives 128, any other kind gives 256.
        FJmaWH = JmaSize == E_JmaPicSize._128 ? (ushort)128 : (ushort)256;
        IsHuge = Game.Data.DataMgrs.NpcData.GetVisibleKind(wNPCID);
        if (IsHuge)
            mSpriteAnimationGroup.NeedMakePixelPerfect = false;
        ColorTable = Game.Data.DataMgrs.NpcData.GetColorTable(wNPCID);
        WeaponNum = Game.Data.DataMgrs.NpcData.GetWeaponPicNum(wNPCID);

        SetPose(E_Pose.Prepare);

        UISprite bodyPic = RoleSprite[(int)E_RoleSprite.Body];
        bodyPic.atlas = GameManager.AtlasManager.GetAtlas_Npc(BodyPicNum, ColorTable);
        // A cached atlas is applied immediately through AfterAtlasDownloadDo; otherwise the
        // download is started and the atlas is filled in later.
        if (bodyPic.atlas == null)
        {
            CBaseRoleAction.DoAtlasDownload(bodyPic, BodyPicNum, ColorTable, E_PrefabUseType.FightAtlas, false);
        }
        else
        {
            AfterAtlasDownloadDo();
        }

        LoadWeaponPic();

        // A name from the master player's fighting NPC takes precedence over the NPC table name.
        CBasePlayer player = GameManager.HumManage.FindPlayer(iMasterID);
        if (player != null && player.GoFightNpc != null)
        {
            SetRoleName(player.GoFightNpc.Name, E_HumKind.FightUnit);
        }
        else
        {
            SetRoleName(Game.Data.DataMgrs.NpcData.GetName(wNPCID), E_HumKind.FightUnit);
        }
        m_OriShadowYPos = RoleSprite[(int)E_RoleSprite.Shadow].transform.localPosition;
    }

    private void LoadWeaponPic()
    {
        // A weapon number of 0 means the NPC has no weapon picture.
        if (WeaponNum <= 0)
            return;

        // Slot 6 of RoleSprite holds the NPC weapon; the sprite is shown only when its atlas is
        // already cached.
        UISprite weaponSprite = RoleSprite[C_NpcWeaponSprite];
        if (weaponSprite)
        {
            weaponSprite.atlas = GameManager.AtlasManager.GetAtlas_Equip(WeaponNum, string.Empty);
            if (weaponSprite.atlas)
            {
                g_Func.SetGOActive(weaponSprite.gameObject, true);
                weaponSprite.MakePixelPerfect();
            }
            else if (!weaponSprite.atlas)
            {
                CBaseRoleAction.DoAtlasDownload(weaponSprite, WeaponNum, "444444444444444444444444444444444444", 
                    E_PrefabUseType.FightAtlas, false);
            }
        }
    }

    public void SetWeaponID(ushort weaponID)
    {
        // The NPC's BodyKind is passed as the sex argument, which selects the equipment picture
        // and colour table in SetEquip.
        COneNpcData data = Game.Data.DataMgrs.NpcData.FindOne(NpcID);
        SetEquip(data.BodyKind, weaponID);
    }

    public int GetHPBarHeight()
    {
        if (LabelName == null)
            return 0;

        // Example: a name label at local y 80 puts the HP bar at 70; GetInfoHeight would return
        // 60.
        return (int)(LabelName.transform.localPosition.y - 10f);
    }

    public int GetInfoHeight()
    {
        if (LabelName == null)
            return 0;

        return (int)(LabelName.transform.localPosition.y - 20f);
    }

    public override void SetPose(E_Pose ePose)
    {
        COneNpcData data = Game.Data.DataMgrs.NpcData.FindOne(NpcID);
        // Monsters and function NPCs are always drawn standing, facing direction 3, whatever pose
        // is requested.
        if (data.NpcKind == (int)COneNpcData.E_NpcKind.Monster ||
            data.NpcKind == (int)COneNpcData.E_NpcKind.Function)
        {
            Direction = 3; // 怪物不动
            ePose = E_Pose.Stand;
        }
        mSpriteAnimationGroup.Play();
        bool bNeedSyncPlay = false;
        string strPoseDirection = CBaseRoleAction.GetActionPicName(ePose, Direction);
        string strFrame1Name = strPoseDirection + "-1";
        // Layers in the Decorative1..Weapon range are updated only if their atlas contains the
        // pose's first frame, so missing layers are skipped.
        for (int i = (int)E_RoleSprite.Decorative1; i <= (int)E_RoleSprite.Weapon; ++i)
        {
            if (RoleSprite[i] == null || RoleSprite[i].atlas == null || RoleSprite[i].atlas.GetSprite(strFrame1Name) == null)
                continue;

            RoleSprite[i].spriteName = strFrame1Name;
            // The animation is reset only when a layer's prefix changed, so repeating the current
            // pose does not restart it; the sync keeps every layer on the same frame.
            if (SpriteAnim[i].namePrefix != (strPoseDirection + '-'))
            {
                CBaseRoleAction.CommSetSpriteAnim(SpriteAnim[i], ePose, Direction);

                bNeedSyncPlay = true;
            }
        }
        CurrPose = ePose;
        if (bNeedSyncPlay)
            DoResetAndSyncPlay();

        SetBodyPic();
        // The fighter is found by the stored column and row, so it defaults to 0,0 until
        // SetPosition is called.
        CFightUnit tempUnit = CFightUI.Instance.GetFighter(m_byCol, m_byRow);
        if (tempUnit)
        {
            tempUnit.SetHPPosition();
            tempUnit.SetInfoPos();
        }
        if (FadeShadow != null)
            FadeShadow.CurrentPose = ePose;
    }

    public void SetPoseStep(int iStep)
    {
        for (int i = (int)E_RoleSprite.Decorative1; i <= (int)E_RoleSprite.Weapon; ++i)
        {
            // Example: a pose and direction name "X" with step 3 gives frame "X-3".
            string strFrameName = CBaseRoleAction.GetActionPicName(CurrPose, Direction) + "-" + iStep;
            if (RoleSprite[i] == null || RoleSprite[i].atlas == null || RoleSprite[i].atlas.GetSprite(strFrameName) == null)
                continue;

            RoleSprite[i].spriteName = strFrameName;
            // The prefix is pinned to the full frame name and the group is paused, freezing the
            // step; the next SetPose sees a different prefix and rebuilds the animation.
            if (SpriteAnim[i].namePrefix != strFrameName)
                SpriteAnim[i].namePrefix = strFrameName;
        }
        mSpriteAnimationGroup.Pause();
        if (FadeShadow != null)
            FadeShadow.CurrentStep = iStep;
    }

    public void SetPosition(byte byCol, byte byRow)
    {
        m_byCol = byCol;
        m_byRow = byRow;
    }

    protected override void Start()
    {
        base.Start();

        // Depth is derived from the parent's z position, so it is set once the object is in place.
        SetDepth();
        if (mSpriteAnimationGroup != null)
            mSpriteAnimationGroup.NeedAlwaysShown = true;
    }

    void Update()
    {
        // Runs every frame so the collider follows the asynchronously loaded sprites.
        DoUpdateAsyncCollider();
    }

    void OnClick()
    {
        if (CFightUI.Instance != null)
        {
            CFightUI.Instance.SetTarget(m_byCol, m_byRow);
        }
    }

    public void SetDepth()
    {
        if (MyPanel != null)
            MyPanel.depth = (int)(transform.parent.localPosition.z * -1 + 10);
        if (m_ParentPanel == null)
            m_ParentPanel = transform.parent.gameObject.GetComponent<UIPanel>();
        // The parent panel copies the same depth so both draw at the same layer.
        if (m_ParentPanel != null && MyPanel != null)
            m_ParentPanel.depth = MyPanel.depth;
    }

    public void AfterAtlasDownloadDo()
    {
        FaceTurnRight(m_byCol > 2);
        FaceTurnRight(m_byCol <= 2);
        // Re-applying the current pose sets the freshly loaded frames on every layer.
        SetPose(CurrPose);
        CFightUnit tempUnit = CFightUI.Instance.GetFighter(m_byCol, m_byRow);
        if (tempUnit)
        {
            tempUnit.SetHPPosition();
            tempUnit.SetInfoPos();
        }
        DoResetAndSyncPlay();
    }

    public override void FaceTurnRight(bool bRight = true)
    {
        // Facing right mirrors the object with an x scale of -1; left uses 1.
        float fScale = 1f;
        if (bRight)
            fScale = -1f;

        gameObject.transform.localScale = new Vector3(fScale, 1, 1);
        if (LabelName != null)
            LabelName.transform.localScale = transform.localScale;
        if (FadeShadow != null)
            FadeShadow.CurrentFaceTurnRight = bRight;
    }

    private void SetBodyPic()
    {
        UISprite bodySprite = RoleSprite[(int)E_RoleSprite.Body];
        bodySprite.MakePixelPerfect();
        if (IsHuge)
        {
            bodySprite.transform.localScale = new Vector3(2, 2, 1);
        }
        else
        {
            bodySprite.transform.localScale = new Vector3(1, 1, 1);
        }
        //调整图片的位置对齐
        int iPosOffset = 0;
        if (JmaSize == E_JmaPicSize._128)
        {
            if (IsHuge)
                iPosOffset = -100;
        }
        else if (JmaSize == E_JmaPicSize._256)
        {
            iPosOffset = IsHuge ? -200 : -100;
        }
        if(iPosOffset != 0)
        {
            bodySprite.transform.localPosition = new Vector3(bodySprite.transform.localPosition.x, (float)iPosOffset, bodySprite.transform.localPosition.z);
        }

        AdjRoleNamePos(bodySprite);
    }

    public override void SetRoleName(string StrName, E_HumKind eKind)
    {
        base.SetRoleName(StrName, eKind);

        // The name is re-aligned against the body sprite after the base class sets it.
        AdjRoleNamePos(RoleSprite[(int)E_RoleSprite.Body]);
    }

    public void ShowName(bool bShow)
    {
        if (LabelName != null)
            g_Func.SetGOActive(LabelName.gameObject, bShow);
    }

    public void ChangeSpriteColor(Color spriteColor)
    {
        // Tints every existing layer in the Decorative1..Weapon range.
        for (int i = (int)E_RoleSprite.Decorative1; i <= (int)E_RoleSprite.Weapon; ++i)
        {
            if (RoleSprite[i] != null)
                RoleSprite[i].color = spriteColor;
        }
    }

    public void AdjShadowYPos(float yShift)
    {
        // Negative shifts are clamped to 0, so the shadow only moves down; with the default
        // resting y of -36 a shift of 12 gives -48.
        if (yShift < 0f)
            yShift = 0;

        UISprite shadowSprite = RoleSprite[(int)E_RoleSprite.Shadow];
        if (shadowSprite == null)
            return;

        shadowSprite.transform.localPosition = 
            new Vector3(m_OriShadowYPos.x, m_OriShadowYPos.y - yShift, m_OriShadowYPos.z);
    }

    public void ResetShadow()
    {
        UISprite shadowSprite = RoleSprite[(int)E_RoleSprite.Shadow];
        if (shadowSprite == null)
            return;

        // Restores the resting position captured at the end of SetNPCID.
        shadowSprite.transform.localPosition = m_OriShadowYPos;
    }

    public override void SetEquip(byte sex, ushort wItemID)
    {
        COneItemData item = DataMgrs.ItemData.GetOneItem(wItemID);
        // An item ID of 0 means no item was found, so nothing is equipped.
        if (item.ID == 0)
            return;

        ushort EquipPic = DataMgrs.ItemData.GetEquipPic(sex, wItemID);
        if (EquipPic == 1000)	//no equip
            return;

        // The sprite slot is the difference between Max and Weapon plus the item's FitType; the
        // weapon colour step below runs only when that sum equals Weapon.
        int iPart = (int)E_RoleSprite.Max - (int)E_RoleSprite.Weapon + item.FitType;
        UISprite tempSprite = RoleSprite[iPart];
        if (tempSprite != null)
        {
            string sColorTable = DataMgrs.ItemData.GetEquipColorTable(wItemID, sex);
            tempSprite.atlas = GameManager.AtlasManager.GetAtlas_Equip(EquipPic, sColorTable);
            if (tempSprite.atlas == null)
            {
                CBaseRoleAction.DoAtlasDownload(tempSprite, EquipPic, sColorTable, E_PrefabUseType.RoleAtlas,
                    !(m_cPlayerSource != null && m_cPlayerSource.ID == InGamePlayer.ID));
                if (!(m_cPlayerSource != null && m_cPlayerSource.ID == InGamePlayer.ID))
                {
                    // 别人的没打包，得加载之前先删掉
                    string strAtlasName = string.Empty;
                    Game.Utility.gGameRuleFunc.CombineNumAndColorToFileName(EquipPic, sColorTable, out strAtlasName);
                    if (!m_DownloadAtlasName.Contains(strAtlasName))
                        m_DownloadAtlasName.Add(strAtlasName);
                }
            }

            // The sprite is renamed to the item ID.
            tempSprite.name = wItemID.ToString();
            tempSprite.MakePixelPerfect();

            if (iPart == (int)E_RoleSprite.Weapon)
            {
                SetSpecEquipChangeColor(tempSprite);
            }
        }
    }

    // bNeedClear:如果当前工会战还在显示，就不需要clear，关闭的时候再clear
    public void ClearEquipAtlas(bool bNeedClear)
    {
        if (bNeedClear && WL.GameManager.AtlasManager != null)
        {
            // Atlases are released only when asked to and when the atlas manager exists; the name
            // list is emptied in every case.
            for (int i = 0; i < m_DownloadAtlasName.Count; ++i)
            {
                WL.GameManager.AtlasManager.ClearEquipAtlas(m_DownloadAtlasName[i]);
            }
        }
        m_DownloadAtlasName.Clear();
    }

    void OnSelect()
    {
        if (CFightUI.Instance != null)
        {
            CFightUI.Instance.HoverFightUnit(m_byCol, m_byRow);
        }
    }

    void OnDragOver()
    {
        if (CFightUI.Instance != null)
        {
            CFightUI.Instance.HoverFightUnit(m_byCol, m_byRow);
        }
    }

    void OnDragOut()
    {
    }
}
