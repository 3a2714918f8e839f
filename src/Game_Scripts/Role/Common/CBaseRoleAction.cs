/*
 * Draws an NGUI sprite character on the map, which can be a player, an NPC or a mount. The
 * character's sprite, shadow, emotion icon and name label are child objects found by name and
 * cached the first time they are asked for. A pose combined with an eight-way facing becomes an
 * atlas sprite-name prefix that drives a UISpriteAnimation; facings 5 to 7 are drawn by mirroring
 * the x scale. Walking runs a TweenPosition whose duration is distance divided by speed. On every
 * LateUpdate the panel depth is recomputed from the y position, and any emotion still running is
 * replayed or hidden. A static map, shared by all instances, records which sprite waits for which
 * downloaded atlas, and the static completion handler fills each waiting sprite and calls the
 * owner's follow-up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Const;
using Game.Logic;
using Game.Type;
using Game.Utility;
using UnityEngine;

public class CBaseRoleAction : MonoBehaviour
{
    /// <summary>
    /// Values start at 1 so a part can index C_ShowObjNameAry directly; Max equals Equip_Spec,
    /// which is 9.
    /// </summary>
    public enum E_PlayerShowPart
    {
        Shadow = 1,
        Body,
        Hair,
        Equip_Head,
        Equip_Body,
        Equip_Hand,
        Equip_Wrist,
        Equip_Boot,
        Equip_Spec,
        Max = Equip_Spec,
    }
    /// <summary>
    /// Indexed by (int)E_PlayerShowPart, so slot 0 is an unused filler and the array needs ten
    /// entries for Max (9) to be valid. The shadow sits directly under the role, and every other
    /// part sits under the body container.
    /// </summary>
    public static readonly string[] C_ShowObjNameAry =
    {
        string.Empty,
        /*(int)E_PlayerShowPart.Shadow*/      C_RoleShadowObjName,
        /*(int)E_PlayerShowPart.Body*/        "ShowBodyContainer/Body",
        /*(int)E_PlayerShowPart.Hair*/        "ShowBodyContainer/Hair",
        /*(int)E_PlayerShowPart.Equip_Head*/  "ShowBodyContainer/Equip_Head",
        /*(int)E_PlayerShowPart.Equip_Body*/  "ShowBodyContainer/Equip_Body",
        /*(int)E_PlayerShowPart.Equip_Hand*/  "ShowBodyContainer/Equip_Hand",
        /*(int)E_PlayerShowPart.Equip_Wrist*/ "ShowBodyContainer/Equip_Wrist",
        /*(int)E_PlayerShowPart.Equip_Boot*/  "ShowBodyContainer/Equip_Boot",
        /*(int)E_PlayerShowPart.Equip_Spec*/  "ShowBodyContainer/Equip_Spec"
    };

    /// <summary>
    /// Maps a facing of 0 to 7 to a frame offset of 0 to 4. Facings 5, 6 and 7 reuse the offsets of
    /// 3, 2 and 1 because SetShowDirection mirrors those facings. For example, facing 6 gives
    /// offset 2, the same as facing 2, and the image is flipped.
    /// </summary>
    private static readonly byte[] C_8Way = { 0, 1, 2, 3, 4, 3, 2, 1 };

    /// <summary>
    /// Frame rate used for both body and emotion animations.
    /// </summary>
    private const int C_DefaultFPS = 5;
    /// <summary>
    /// Fixed speed for FollowTargetWalkTo; the tween duration is distance divided by this value.
    /// </summary>
    private const float C_FollowMoveSpeed = 0.15f;
    public const string C_BodyShowContainerName = "ShowBodyContainer";
    public const string C_RoleShadowObjName = "Shadow";
    public const string C_EmotionObjName = "Emotion";

    public const string C_ShowTraffic = "ShowTraffic";
    /// <summary>
    /// Shared by every instance. The key is a sprite waiting for an atlas and the value is the
    /// atlas file name it asked for. A sprite holds at most one pending name, and a newer request
    /// overwrites it. An entry leaves the map when OnCompleteDownloadAtlas matches it or
    /// CancelDownload removes it.
    /// </summary>
    protected static Dictionary<UISprite, string> FDownloadingMap = new Dictionary<UISprite, string>();

    /// <summary>
    /// Static scratch values filled by each OnCompleteDownloadAtlas call; they keep the results of
    /// the most recent completed download.
    /// </summary>
    private static UIAtlas m_uiAtlas;
    private static int m_iPicNum = 0;
    private static string m_strPicNum;
    private static string m_strColor;
    private Transform m_trShowContainer = null;
    private Transform m_trShowTraffic = null;
    private float m_fMoveSpeed;
    private int m_iBaseOffSetY;
    /// <summary>
    /// Extra labels above the head, keyed by name. ModifyLabelPosOnHead stacks them above the name
    /// label in dictionary enumeration order.
    /// </summary>
    private Dictionary<string, UILabel> m_TextOnHead = new Dictionary<string, UILabel>();

    private Game.Type.E_Pose m_ePose = Game.Type.E_Pose.Stand;
    /// <summary>
    /// Current facing, from 0 to 7. GetFace yields 0 for up, 2 for left, 4 for down and 6 for
    /// right, so the start value of 4 faces down.
    /// </summary>
    private byte m_byFaceTo = 4;
    private byte m_Step = 1;

    protected UIPanel m_Panel;
    private TweenPosition m_SprTweenPos;
    private UISprite m_RoleBodySprite;
    private UISpriteAnimation m_BodySpriteAnim;
    private UISprite m_ShadowSprite;
    private UISprite m_EmotionPic;
    private UISpriteAnimation m_AnimEmotion;
    private UILabel m_LabelName;
    private int iFlyHight = 0;
    /// <summary>
    /// Highest name-label y reached so far. AdjRoleNamePos takes the larger of this and the newly
    /// computed height, so the label can move up but never down.
    /// </summary>
    private float fTempNamePos = 0;
    /// <summary>
    /// Width and height of the rectangle tested against the visible map area in DoUpdateNGUIDepth.
    /// </summary>
    protected int FJmaWH = 128;

    private bool m_bEmotionIsPlaying = false;
    /// <summary>
    /// Counts replays of the current emotion; UpdateCheckEmotionPlay stops after the count reaches
    /// 2.
    /// </summary>
    private byte m_byEmotionRepeatCount = 0;
    public bool bBathInHome = false;
    public bool bSitHome = false;
    /// <summary>
    /// Cached draw rectangle, rebuilt by DoUpdateDrawRC only when the local x or y differs from
    /// mfRolePosX or mfRolePosY.
    /// </summary>
    private Rect m_rcDraw = new Rect();
    private float mfRolePosX;
    private float mfRolePosY;
    /// <summary>
    /// When false, LateUpdate leaves the panel depth alone.
    /// </summary>
    public bool bUpdateDepth = true;
    protected Transform mMyTrans;
    /// <summary>
    /// Added to the depth computed from position, so a caller can lift or sink this role relative
    /// to others at the same y.
    /// </summary>
    public int iMovieDepthFix = 0;

    /// <summary>
    /// While set, the depth gains 600 plus the screen height, which puts the role above ground
    /// roles at any y on screen.
    /// </summary>
    private bool FFlyTrafficUsing = false;

    #region 強制換對照表/多幀Sprite方案 Begin
    public virtual bool IsFreshSpriteAni { get; set; }
    /// <summary>
    /// Scratch fields for GetOneSpriteToMakePixelPerfect.
    /// </summary>
    private List<UISpriteData> m_lisUISpriteData;
    private UISpriteData m_uiSpriteData;
    private string m_strOrgSprName;
    #endregion
    public float MoveSpeed
    {
        get { return m_fMoveSpeed; }
        // A value of zero is replaced by 0.7 so WalkTo never divides the distance by zero; other
        // values, negative ones included, are stored as given.
        set
        {
            m_fMoveSpeed = value;

            if (0 == m_fMoveSpeed)
                m_fMoveSpeed = 0.7f;
        }
    }
    public int BaseOffSetY
    {
        get { return m_iBaseOffSetY; }
        set { m_iBaseOffSetY = value; }
    }

    #region 因為交和打架會換局部點, 所以強制用同一個, Begin

    public virtual byte ForceStep { get; set; }

    #endregion

    #region // 換對照表 材料 Begin
    /// <summary>
    /// When this is not None, SetPose ignores the pose it is asked for and shows this one instead.
    /// </summary>
    private Game.Type.E_Pose m_eNowForcePose = Game.Type.E_Pose.None;
    #endregion

    public Game.Type.E_Pose NowForcePose
    {
        get { return m_eNowForcePose; }
        // Setting the same value does nothing, and None clears the override. Replacing one
        // non-None pose with another logs a warning in debug builds but still replaces it.
        set
        {
            if (m_eNowForcePose == value)
            {
                return;
            }
            if (value != Game.Type.E_Pose.None && m_eNowForcePose != Game.Type.E_Pose.None)
            {
                if (WL.IsDebug)
                    WL.DebugLog.AddWarningLog("已經有不同的ForcePose! 原:" + m_eNowForcePose.ToString()
                        + ", 新:" + value.ToString());
            }
            m_eNowForcePose = value;
        }
    }

    #region [方法]

    #region [Unity事件]

    protected virtual void Awake()
    {
        // Caches the transform that the lazy child lookups (RoleSprite, ShadowSprite, EmotionPic,
        // LabelName) search under. Those getters rely on Awake having run first.
        mMyTrans = transform;
        m_Panel = GetComponent<UIPanel>();
    }

    protected virtual void Start()
    {
        // Applies the initial pose so the sprite name and animation match the stored pose and
        // facing before the first frame.
        SetPose(m_ePose);
    }

    protected virtual void OnDestroy()
    {
        m_Panel = null;

        // Destroys the tween component, then drops cached references. Setting EmotionPic through
        // the property only clears its field.
        MakeSureTweenPosNOTExist();

        m_RoleBodySprite = null;
        m_BodySpriteAnim = null;
        m_ShadowSprite = null;
        EmotionPic = null;
        m_AnimEmotion = null;
        m_LabelName = null;
    }

    protected virtual void Update()
    {

    }

    protected virtual void LateUpdate()
    {
        // Runs after Update so the depth reflects this frame's final position.
        DoUpdateNGUIDepth();
        UpdateCheckEmotionPlay();
    }

    private void DoUpdateDrawRC()
    {
        if (!mMyTrans)
            mMyTrans = transform;
        // Exact float comparison: any change in x or y, however small, rebuilds the rectangle.
        if (mMyTrans.localPosition.x.Equals(mfRolePosX)
            && mMyTrans.localPosition.y.Equals(mfRolePosY))
            return;
        mfRolePosX = mMyTrans.localPosition.x;
        mfRolePosY = mMyTrans.localPosition.y;
        // The x origin is moved 64 to the left, centring the default 128-wide box on the role; y
        // starts at the role's position. A role at (200, -300) gets the rectangle (136, -300, 128,
        // 128).
        m_rcDraw = new Rect(mfRolePosX - 64f, mfRolePosY, FJmaWH, FJmaWH);
    }

    private void DoUpdateNGUIDepth()
    {
        if (!bUpdateDepth)
            return;
        if (!MyPanel)
            return;
        DoUpdateDrawRC();
        // Roles whose box does not overlap the visible map area keep their old depth, which saves
        // work off screen.
        if (!CMap.PlayerSeenRect.Overlaps(m_rcDraw))
            return;
        // Depth rises as y falls, so a role lower on the map draws over one higher up. The cast to
        // int truncates toward zero. With y = -300, BaseOffSetY = 10, no fix and no flying mount,
        // the depth is 310.
        int iDepth = -(int)mMyTrans.localPosition.y + BaseOffSetY + iMovieDepthFix
            + (FFlyTrafficUsing ? 600 + Screen.height : 0);
        // Bath is checked first, so when both flags are set only its 25 is added, not Sit's 30.
        if (bBathInHome)
        {
            iDepth += 25;
        }
        else if (bSitHome)
        {
            iDepth += 30;
        }
        // Writes the depth only when it differs from the panel's current value.
        if (MyPanel.depth != iDepth)
            MyPanel.depth = iDepth;
    }
    #endregion

    #region [幫助]
    public static void DoAtlasDownload(UISprite cSp, ushort wPicNum,
        string strColorTable, Game.Type.E_PrefabUseType eType, bool NeedCheckRam = true)
    {
        // wPicNum is unsigned, so this only rejects 0.
        if (wPicNum <= 0)
            return;
        string strName = string.Empty;
        Game.Utility.gGameRuleFunc
            .CombineNumAndColorToFileName(wPicNum, strColorTable, out strName);
        // The "Atlas_Role_" prefix is 11 characters long, which is why OnCompleteDownloadAtlas
        // reads the picture number starting at index 11.
        strName = "Atlas_Role_" + strName;
        // A first request for a RoleAtlas may be refused by the memory manager; it then returns
        // without adding an entry or starting a download. A sprite that is already pending gets
        // its name overwritten and a new download with no memory check.
        if (!FDownloadingMap.ContainsKey(cSp))
        {
            if (eType == Game.Type.E_PrefabUseType.RoleAtlas &&
                NeedCheckRam &&
                WL.GameManager.MemoryManager != null &&
                !WL.GameManager.MemoryManager.CanDownloadRoleAtlas())
                return;
            FDownloadingMap.Add(cSp, strName);
        }
        else
            FDownloadingMap[cSp] = strName;
        // The use kind is passed as an int; OnCompleteDownloadAtlas switches on cDown.UseKind to
        // pick the atlas lookup.
        WL.CallDownload(strName, "Role/", (int)eType);
    }

    public static void OnRoleChangeAtlasDo(int iUseKind, UISprite cSp)
    {
        // Runs after a sprite has received its atlas and notifies the component that owns it. Role
        // and fight sprites are found two levels up the hierarchy (sprite, container, role), while
        // NPC and trigger components sit one level up.
        Game.Type.E_PrefabUseType eType = (Game.Type.E_PrefabUseType)iUseKind;
        switch (eType)
        {
            case Game.Type.E_PrefabUseType.RoleAtlas:
                #region / 角色Atlas下載
                // Throws if the sprite has no parent or grandparent; OnCompleteDownloadAtlas calls
                // this inside its try block, which logs the exception.
                CRoleAction _roleAct = cSp.transform.parent.parent.GetComponent<CRoleAction>();
                if (_roleAct != null)
                {
                    if (!(_roleAct is CFightRoleAction))
                    {
                        // Turning right and then left again leaves the facing unchanged. Each turn
                        // goes through SetShowDirection and SetPose, so the sprite name and
                        // animation are rebuilt against the newly arrived atlas. From facing 7,
                        // the turns go to 0 and back to 7.
                        _roleAct.FaceTurnRight();
                        _roleAct.FaceTurnRight(false);
                        _roleAct.AdjRoleNamePos(cSp != null);
                        _roleAct.CheckSpecialAtlas(cSp);
                        _roleAct.AfterBodyOffAtlasChangeDo();
                        _roleAct.DoResetAndSyncPlay();
                    }
                }
                // A fight role skips the branch above and is handled here instead.
                CFightRoleAction _fightRoleAct = cSp.transform.parent.parent.gameObject.GetComponent<CFightRoleAction>();
                if(_fightRoleAct)
                {
                    _fightRoleAct.AfterAtlasDownloadDo();
                }
                #endregion
                break;
            case Game.Type.E_PrefabUseType.NpcAtlas:
            case Game.Type.E_PrefabUseType.NpcWeapon:
                #region / Npc Atlas下載
                CNpcAction _npcAct = cSp.transform.parent.GetComponent<CNpcAction>();
                if (_npcAct)
                {
                    _npcAct.OnAtlasChangeDo(cSp, eType);
                    _npcAct.OnDownloadCheckAndSetPoseAgain(eType);
                }
                CRoleTriggerCtrl _roleTriggerCtrl = cSp.transform.parent.GetComponent<CRoleTriggerCtrl>();
                if (_roleTriggerCtrl)
                {
                    _roleTriggerCtrl.OnChangeSpriteAtlasDo(cSp);
                }
                _roleAct = cSp.transform.parent.parent.GetComponent<CRoleAction>();
                if (_roleAct != null)
                {
                    if (!(_roleAct is CFightRoleAction))
                    {
                        _roleAct.FaceTurnRight();
                        _roleAct.FaceTurnRight(false);
                        _roleAct.AdjRoleNamePos(cSp != null);

                        _roleAct.CheckSpecialAtlas(cSp);
                        _roleAct.AfterBodyOffAtlasChangeDo();
                        _roleAct.DoResetAndSyncPlay();
                    }
                }
                CFightRoleAction _fightRoleActtmp = cSp.transform.parent.parent.gameObject.GetComponent<CFightRoleAction>();
                if (_fightRoleActtmp)
                {
                    _fightRoleActtmp.AfterAtlasDownloadDo();
                }
                #endregion
                break;
            case Game.Type.E_PrefabUseType.NpcHeadAtlas:
                #region / Npc Head Atlas下載
                // A head portrait shows this fixed sprite name and is resized to its native size.
                cSp.spriteName = "00-1";
                cSp.MakePixelPerfect();
                #endregion
                break;
            case Game.Type.E_PrefabUseType.FightAtlas:
                #region / 戰鬥角色Atlas下載
                _fightRoleAct =
                    cSp.transform.parent.parent.gameObject.GetComponent<CFightRoleAction>();
                if (_fightRoleAct)
                {
                    _fightRoleAct.AfterAtlasDownloadDo();
                }
                #endregion
                break;

            case Game.Type.E_PrefabUseType.TrafficAtlas:
                #region / 坐騎

                CRoleAction cRole = cSp.transform.parent.parent.gameObject
                        .GetComponent<CRoleAction>();

                //載下了坐騎的atlas
                if (cRole != null && cRole.SrcPlayerInfo.Traffic != null)
                {
                    CTrafficAction cTraAcr = cRole.SrcPlayerInfo.Traffic.FTrafficShow;
                    if (cTraAcr)
                    {
                        cTraAcr.ChangParent(cSp);
                        cTraAcr.FaceTurnRight();
                        cTraAcr.FaceTurnRight(false);
                    }
                }
                cSp.MakePixelPerfect();
                cSp.transform.localPosition = new Vector3(0, 0, 0);
                #endregion
                break;
            case Game.Type.E_PrefabUseType.TrafficDesignDraw:
                // The design form is updated only while it exists and is visible.
                if (UIHandle.TrafficDesignDrawingForm != null)
                {
                    if (UIHandle.TrafficDesignDrawingForm.GetVisible())
                    {
                        UIHandle.TrafficDesignDrawingForm.AfterRoleAtlasDownloadDo(cSp);
                    }
                }
                break;
        }
    }

    public static void OnCompleteDownloadAtlas(Game.Download.COneDownloadRec cDown)
    {
        // Completion handler for every atlas download started through DoAtlasDownload.
        if (FDownloadingMap == null)
            return;
        string strName = string.Empty;
        try
        {
            if (cDown == null)
            {
                return;
            }
            strName = cDown.DownloadFileName;
            m_iPicNum = 0;
            // Reads the four characters after the "Atlas_Role_" prefix as the picture number. If
            // they do not parse, it stays 0. A name shorter than 15 characters throws here, and
            // the catch below logs the error.
            m_strPicNum = strName.Substring(11, 4);
            int.TryParse(m_strPicNum, out m_iPicNum);
            // The last 36 characters are taken as the color table. For a 50-character name that is
            // characters 14 to 49; a name of 36 characters or fewer gets an empty color.
            if (strName.Length > 36)
                m_strColor = strName.Substring(strName.Length - 36);
            else
                m_strColor = string.Empty;
            switch ((Game.Type.E_PrefabUseType)cDown.UseKind)
            {
                #region ATLAS_USE
                // A role atlas falls back from the role lookup to the equipment lookup and then to
                // the NPC lookup, keeping the first non-null result.
                case Game.Type.E_PrefabUseType.RoleAtlas:
                    m_uiAtlas = WL.GameManager.AtlasManager
                        .GetAtlas_Role(m_iPicNum);

                    if (m_uiAtlas == null)
                    {
                        m_uiAtlas = WL.GameManager.AtlasManager
                            .GetAtlas_Equip(m_iPicNum, m_strColor);
                    }

                    if (m_uiAtlas == null)
                    {
                        m_uiAtlas = WL.GameManager.AtlasManager
                            .GetAtlas_Npc(m_iPicNum, m_strColor);
                    }
                    break;
                case Game.Type.E_PrefabUseType.NpcAtlas:
                case Game.Type.E_PrefabUseType.NpcHeadAtlas:
                    m_uiAtlas = WL.GameManager.AtlasManager
                        .GetAtlas_Npc(m_iPicNum, m_strColor);
                    break;
                case Game.Type.E_PrefabUseType.NpcWeapon:
                    m_uiAtlas = WL.GameManager.AtlasManager
                        .GetAtlas_Equip(m_iPicNum, m_strColor);
                    break;
                case Game.Type.E_PrefabUseType.FightAtlas:
                    m_uiAtlas = WL.GameManager.AtlasManager
                        .GetAtlas_Npc(m_iPicNum, m_strColor);
                    if (m_uiAtlas == null)
                    {
                        m_uiAtlas = WL.GameManager.AtlasManager
                            .GetAtlas_Equip(m_iPicNum, m_strColor);
                    }
                    break;
                case Game.Type.E_PrefabUseType.TrafficAtlas:
                    m_uiAtlas = WL.GameManager.AtlasManager
                        .GetAtlas_Role(m_iPicNum);
                    break;
                case Game.Type.E_PrefabUseType.MiniMapObj:
                    m_uiAtlas = WL.GameManager.AtlasManager
                        .GetAtlas_Npc(m_iPicNum, m_strColor);
                    break;
                case Game.Type.E_PrefabUseType.TrafficDesignDraw:
                    m_uiAtlas = WL.GameManager.AtlasManager
                        .GetAtlas_Role(m_iPicNum);
                    break;
                #endregion
                default:
                    m_uiAtlas = null;
                    break;
            }

            // If no atlas was found, every pending entry stays in the map.
            if (m_uiAtlas != null)
            {
                List<UISprite> cChecked = new List<UISprite>();

                // Every sprite whose requested name equals the downloaded file name gets the
                // atlas, so several roles waiting for the same file are served by one download.
                foreach (KeyValuePair<UISprite, string> _pair in FDownloadingMap)
                {
                    string _name = _pair.Value;
                    if (string.Equals(_name, cDown.DownloadFileName))
                    {
                        UISprite _sprite = _pair.Key;
                        if (_sprite != null)
                        {
                            _sprite.atlas = m_uiAtlas;
                            _sprite.MakePixelPerfect();
                            OnRoleChangeAtlasDo(cDown.UseKind, _sprite);
                        }
                        // Destroyed sprites compare equal to null under Unity. They are skipped
                        // for assignment but still collected, so their stale entries are removed
                        // too.
                        if (!cChecked.Contains(_sprite))
                        {
                            cChecked.Add(_sprite);
                        }
                    }
                }
                // Removal waits until after the enumeration because changing a Dictionary during
                // foreach throws. If a follow-up call throws, the loop ends and the sprites
                // already handled stay in the map.
                if (cChecked.Count > 0)
                {
                    for (int i = 0; i < cChecked.Count; i++)
                    {
                        FDownloadingMap.Remove(cChecked[i]);
                    }
                }

                // The minimap is also given the file name and atlas, so it can update any of its
                // own objects.
                if (UIHandle.UI_MiniMapForm != null)
                    UIHandle.UI_MiniMapForm.ShowMNpcObjOnMiniMap(cDown.DownloadFileName, m_uiAtlas);
            }
        }
        catch (Exception ex)
        {
             WL.DebugLog.AddErrLog("CBaseRoleAction.OnCompleteDownloadAtlas " + strName + " ERR: " + ex.ToString()
                + "trace: " + ex.StackTrace);
        }
    }

    public static void CancelDownload(UISprite sprite)
    {
        if (sprite == null)
            return;
        // Only stops this sprite from being updated when the file arrives; nothing here stops the
        // download itself.
        if (FDownloadingMap.ContainsKey(sprite))
            FDownloadingMap.Remove(sprite);
    }

    protected static void CommSetSpriteAnim(UISpriteAnimation cSprAni, Game.Type.E_Pose ePose, byte byDirection)
    {
        // Sprite names follow the pattern "NN-frame", so the prefix is the two-digit action code
        // plus a dash.
        cSprAni.namePrefix = GetActionPicName(ePose, byDirection) + "-";
        cSprAni.framesPerSecond = C_DefaultFPS;
        // Lie plays once; every other pose loops.
        cSprAni.loop = ePose != Game.Type.E_Pose.Lie;
        cSprAni.ResetToBeginning();
        cSprAni.Play();
    }

    private static void SetEmotionAnim(int iEmotion, UISpriteAnimation cSprAni, bool bLoop = false)
    {
        // The prefix is "E" plus the emotion number with no padding, so emotion 112 becomes
        // "E112".
        cSprAni.namePrefix = string.Format("E{0:D}", iEmotion);
        cSprAni.framesPerSecond = C_DefaultFPS;
        cSprAni.loop = bLoop;
        cSprAni.ResetToBeginning();
        cSprAni.Play();
    }

    protected static string GetActionPicName(Game.Type.E_Pose eAction, byte byDirection)
    {
        string strRet;
        // The six directional poses add the folded facing offset to the pose value, and all other
        // poses ignore the facing. For a pose whose value is 8 at facing 6, the offset is 2 and
        // the name is "10". byDirection must be 0 to 7, or the C_8Way index throws.
        switch (eAction)
        {
            case Game.Type.E_Pose.Riding:
            case Game.Type.E_Pose.Walk:
            case Game.Type.E_Pose.Stand:
            case Game.Type.E_Pose.Sit:
            case Game.Type.E_Pose.Wave:
            case Game.Type.E_Pose.Bath:
                strRet = string.Format("{0:D2}", (byte)eAction + C_8Way[byDirection]);
                break;

            default:
                strRet = string.Format("{0:D2}", (byte)eAction);
                break;
        }
        return strRet;
    }

    protected static byte GetRj(Game.Type.E_Pose eAction, byte byDirection)
    {
        byte byRet;
        // Directional poses add the raw facing of 0 to 7, not the folded offset. Other poses add 1
        // when facing is above 4, the mirrored side, so facing 6 gives the pose value plus 1. Bath
        // is absent from this list and takes the default branch.
        switch (eAction)
        {
            case Game.Type.E_Pose.Riding:
            case Game.Type.E_Pose.Walk:
            case Game.Type.E_Pose.Stand:
            case Game.Type.E_Pose.Sit:
            case Game.Type.E_Pose.Wave:
                byRet = (byte)((byte)eAction + byDirection);
                break;

            default:
                if (byDirection > 4)
                {
                    byRet = (byte)((byte)eAction + 1);
                }
                else
                {
                    byRet = (byte)eAction;
                }
                break;
        }
        return byRet;
    }

    /// <summary>
    /// dll到img的byRj轉譯
    /// </summary>
    /// <param name="byRj"></param>
    /// <returns></returns>
    public static Game.Type.E_Pose GetPose(byte byRj)
    {
        // Each range maps back to a pose: the directional poses cover eight values and the others
        // cover two. The ranges do not overlap, so the test order does not matter. Values not
        // covered, such as anything above 73, return Stand; for example, 20 gives Riding.
        Game.Type.E_Pose ePose = Game.Type.E_Pose.Stand;
        if (byRj >= 0 && byRj <= 7)
        {
            ePose = Game.Type.E_Pose.Walk;
        }
        else if (byRj >= 8 && byRj <= 15)
        {
            ePose = Game.Type.E_Pose.Stand;
        }
        else if (byRj >= 16 && byRj <= 17)
        {
            ePose = Game.Type.E_Pose.Prepare;
        }
        else if (byRj >= 18 && byRj <= 25)
        {
            ePose = Game.Type.E_Pose.Riding;
        }
        else if (byRj >= 26 && byRj <= 27)
        {
            ePose = Game.Type.E_Pose.Lie;
        }
        else if (byRj >= 28 && byRj <= 29)
        {
            //防禦-其實沒用
            ePose = Game.Type.E_Pose.Defend;
        }
        else if (byRj >= 30 && byRj <= 31)
        {
            //受擊
            ePose = Game.Type.E_Pose.Hit;
        }
        else if (byRj >= 36 && byRj <= 37)
        {
            //跳
            ePose = Game.Type.E_Pose.Jump;
        }
        else if (byRj >= 34 && byRj <= 35)
        {
            //只軟
            ePose = Game.Type.E_Pose.Short;
        }
        else if (byRj >= 32 && byRj <= 33)
        {
            //正常硬
            ePose = Game.Type.E_Pose.Long;
        }
        else if (byRj >= 38 && byRj <= 39)
        {
            //軟-特殊武器(杖)
            ePose = Game.Type.E_Pose.ShortSpec;
        }
        else if (byRj >= 40 && byRj <= 41)
        {
            //硬-特殊武器(杖)
            ePose = Game.Type.E_Pose.LongSpec;
        }
        else if (byRj >= 42 && byRj <= 43)
        {
            //施法-特殊武器(杖)
            ePose = Game.Type.E_Pose.Magic;
        }
        else if (byRj >= 44 && byRj <= 45)
        {
            //射箭
            ePose = Game.Type.E_Pose.Archery;
        }
        else if (byRj >= 46 && byRj <= 53)
        {
            //打坐
            ePose = Game.Type.E_Pose.Sit;
        }
        else if (byRj >= 54 && byRj <= 61)
        {
            //招手
            ePose = Game.Type.E_Pose.Wave;
        }
        else if (byRj >= 66 && byRj <= 73)
        {
            //洗澡
            ePose = Game.Type.E_Pose.Bath;
        }
        else if (byRj >= 62 && byRj <= 63)
        {
            //貨物_跑推車
            ePose = Game.Type.E_Pose.shoot;
        }
        else if (byRj >= 64 && byRj <= 65)
        {
            //跑步
            ePose = Game.Type.E_Pose.Run;
        }
        return ePose;
    }
    #endregion

    #region [屬性]

    #region 玩家ShowBody動態 01

    public Transform FShowContainer
    {
        get
        {
            // A missing child is not cached, so a later access searches again.
            if (m_trShowContainer == null)
                m_trShowContainer = transform
                    .FindChild(C_BodyShowContainerName);
            return m_trShowContainer;
        }
    }

    /// <summary>
    /// 遊行坐騎GameObject
    /// </summary>
    public Transform FShowTraffic
    {
        get
        {
            // Looked up by name and cached once found; null while no such child exists.
            if (m_trShowTraffic == null)
            {
                m_trShowTraffic = transform.FindChild(C_ShowTraffic);
            }
            return m_trShowTraffic;
        }
    }
    #endregion

    /// <summary>/// 距離人物身上的字. /// </summary>
    public Dictionary<string, UILabel> TextOnHead
    {
        // Returns the live dictionary, so callers can change it directly.
        get { return m_TextOnHead; }
    }

    protected Rect CurrDrawRC
    {
        get { return m_rcDraw; }
    }

    public ArrayList ListExceptName
    {
        get
        {
            return m_ListExceptName;
        }
        set
        {
            m_ListExceptName = value;
        }
    }

    /// <summary>
    /// Filled by HideAllSprite and cleared by UnHideAllHidedSprite.
    /// </summary>
    private ArrayList m_ListExceptName = new ArrayList();

    /// <summary>/// 父用來排序的Panel. /// </summary>
    protected virtual UIPanel MyPanel
    {
        // Depth sorting in DoUpdateNGUIDepth and CurrDepth reads and writes this panel. Subclasses
        // can override it to point to another panel.
        get
        {
            return m_Panel;
        }
        set
        {
            m_Panel = value;
        }
    }

    public int CurrDepth
    {
        get { return MyPanel ? MyPanel.depth : 0; }
        protected set { if (MyPanel != null) MyPanel.depth = value; }
    }

    protected virtual UISprite RoleSprite
    {
        get
        {
            // The first lookup blanks the Body child's sprite name and atlas, so it shows nothing
            // until an atlas is assigned.
            if (m_RoleBodySprite == null)
            {
                Transform _BodyTrans = mMyTrans.FindChild("Body");
                if (_BodyTrans != null)
                {
                    m_RoleBodySprite = _BodyTrans.GetComponent<UISprite>();
                    if (m_RoleBodySprite != null)
                    {
                        m_RoleBodySprite.spriteName = string.Empty;
                        m_RoleBodySprite.atlas = null;
                    }
                }
            }
            return m_RoleBodySprite;
        }
        set
        {
            m_RoleBodySprite = value;
        }
    }

    protected UISpriteAnimation SpriteAnim
    {
        get
        {
            // A UISpriteAnimation is added to the body sprite when it has none, so this returns
            // null only when there is no body sprite.
            if (!m_BodySpriteAnim && RoleSprite != null)
            {
                m_BodySpriteAnim = RoleSprite.gameObject.GetComponent<UISpriteAnimation>();
                if (m_BodySpriteAnim == null)
                {
                    m_BodySpriteAnim = RoleSprite.gameObject.AddComponent<UISpriteAnimation>();
                    m_BodySpriteAnim.framesPerSecond = C_DefaultFPS;
                }
            }
            return m_BodySpriteAnim;
        }
        set
        {
            m_BodySpriteAnim = value;
        }
    }

    protected UISprite ShadowSprite
    {
        get
        {
            if (m_ShadowSprite == null)
            {
                Transform _trShadowObj = mMyTrans.FindChild(C_RoleShadowObjName);
                if (_trShadowObj != null)
                {
                    m_ShadowSprite = _trShadowObj.GetComponent<UISprite>();
                }
            }
            return m_ShadowSprite;
        }
        set
        {
            m_ShadowSprite = value;
        }
    }

    private UISprite EmotionPic
    {
        get
        {
            // If no child named Emotion exists, this creates one under the role. The new child
            // starts inactive, takes the emotion atlas loaded from Resources, and uses widget
            // depth 12.
            if (m_EmotionPic == null)
            {
                Transform _trEmotionObj = mMyTrans.FindChild(C_EmotionObjName);
                if (_trEmotionObj != null)
                {
                    m_EmotionPic = _trEmotionObj.GetComponent<UISprite>();
                }
                else
                {
                    GameObject _objEmotion = new GameObject();
                    _trEmotionObj = _objEmotion.transform;
                    _trEmotionObj.parent = mMyTrans;
                    _trEmotionObj.localPosition = Vector3.zero;
                    _trEmotionObj.localScale = Vector3.one;
                    _objEmotion.SetActive(false);
                    _objEmotion.name = C_EmotionObjName;
                    m_EmotionPic = _objEmotion.AddComponent<UISprite>();
                    m_EmotionPic.atlas = Resources.Load("Atlas/Emotions/Atlas_Emotion", typeof(UIAtlas)) as UIAtlas;
                    m_EmotionPic.depth = 12;
                    m_EmotionPic.MakePixelPerfect();
                }
            }
            return m_EmotionPic;
        }
        set
        {
            m_EmotionPic = value;
        }
    }

    private UISpriteAnimation AnimEmotion
    {
        get
        {
            // Adds an animation component to the emotion object when it has none.
            if (m_AnimEmotion == null &&
                EmotionPic != null)
            {
                m_AnimEmotion = g_Func.GetComponent<UISpriteAnimation>(EmotionPic.gameObject);
                if (m_AnimEmotion == null)
                {
                    m_AnimEmotion = EmotionPic.gameObject
                        .AddComponent<UISpriteAnimation>();
                }
            }
            return m_AnimEmotion;
        }
    }

    public TweenPosition SprTweenPos
    {
        get
        {
            // Every read looks up the component and adds a TweenPosition if none exists, so even
            // StopMove can create one. IsWalking reads the field instead and creates nothing.
            m_SprTweenPos = GetComponent<TweenPosition>();
            if (m_SprTweenPos == null)
            {
                m_SprTweenPos = gameObject.AddComponent<TweenPosition>();
            }
            return m_SprTweenPos;
        }
        set
        {
            m_SprTweenPos = value;
        }
    }

    public bool IsWalking
    {
        get { return (m_SprTweenPos != null) && (m_SprTweenPos.enabled); }
    }

    public Game.Type.E_Pose CurrPose
    {
        get
        {
            return m_ePose;
        }
        protected set
        {
            m_ePose = value;
        }
    }

    protected byte CurrStep
    {
        get
        {
            return m_Step;
        }
        set
        {
            m_Step = value;
        }
    }

    protected UILabel LabelName
    {
        get
        {
            // On first discovery the head texts are given the name label's x scale.
            if (m_LabelName == null)
            {
                Transform _trLabel = mMyTrans.FindChild("Label");
                if (_trLabel != null)
                {
                    m_LabelName = _trLabel.GetComponent<UILabel>();
                    if (m_LabelName != null)
                    {
                        ModifyOnHeadMsgDirection();
                    }
                }
            }
            return m_LabelName;
        }
        set
        {
            m_LabelName = value;
        }
    }

    #endregion

    public void MakeSureTweenPosNOTExist()
    {
        // Destroys the component and clears the field; the next access to SprTweenPos adds a fresh
        // one.
        if (m_SprTweenPos != null)
        {
            g_Func.DestroyAndGC(m_SprTweenPos, false, false, false);
        }
        m_SprTweenPos = null;
    }

    public void WalkTo_MapPt(float fMapX, float fMapY)
    {
        // Map y grows downward, so it is negated to match SetPosition. TransformVector applies the
        // parent's rotation and scale but not its position.
        if (!mMyTrans.parent)
            return;
        if (fMapY > 0)
            fMapY = -fMapY;
        WalkTo(mMyTrans.parent.TransformVector(new Vector3(fMapX, fMapY)));
    }

    public virtual void WalkTo(Vector3 vPos)
    {
        if (mMyTrans == null)
            return;
        if (SprTweenPos == null)
            return;
        // The tween runs between world positions, matching the worldSpace flag that
        // SetOnWalkFinished sets.
        Direction = GetFace(mMyTrans.position, vPos);
        // Duration is distance divided by MoveSpeed: a distance of 1.4 at speed 0.7 takes 2
        // seconds.
        SprTweenPos.duration = GetDistance(mMyTrans.position, vPos) / MoveSpeed;
        SprTweenPos.from = mMyTrans.position;
        SprTweenPos.to = vPos;
        SprTweenPos.ResetToBeginning();
        SprTweenPos.enabled = true;
        Direction = GetFace(mMyTrans.position, vPos);
        // The pose is set only when it is not already Walk, so the walk animation keeps running
        // when a new target arrives mid-walk.
        if (m_ePose != Game.Type.E_Pose.Walk)
        {
            SetPose(Game.Type.E_Pose.Walk);
        }
        // The root's x scale is forced positive; the mirroring set by Direction is kept on the
        // body container.
        mMyTrans.localScale = new Vector2(Mathf.Abs(mMyTrans.localScale.x), mMyTrans.localScale.y);
    }

    public virtual void FollowTargetWalkTo(Vector3 vPos)
    {
        if (mMyTrans == null)
            return;
        if (SprTweenPos == null)
            return;
        Direction = GetFace(mMyTrans.position, vPos);
        // Same as WalkTo, but at the fixed follow speed: a distance of 1.4 takes 1.4 / 0.15, about
        // 9.3 seconds.
        SprTweenPos.duration = GetDistance(mMyTrans.position, vPos) / C_FollowMoveSpeed;
        SprTweenPos.from = mMyTrans.position;
        SprTweenPos.to = vPos;
        SprTweenPos.ResetToBeginning();
        SprTweenPos.enabled = true;
        Direction = GetFace(mMyTrans.position, vPos);
        if (m_ePose != Game.Type.E_Pose.Walk)
        {
            SetPose(Game.Type.E_Pose.Walk);
        }
        mMyTrans.localScale = new Vector2(Mathf.Abs(mMyTrans.localScale.x), mMyTrans.localScale.y);
    }

    public virtual void StopMove()
    {
        // Only halts the tween; the pose stays as it was until something such as FinishDo sets it.
        if (SprTweenPos != null)
            SprTweenPos.enabled = false;
    }

    public void SetOnWalkFinished(MonoBehaviour target, string methodName)
    {
        // The callback is bound by method name on the target. The tween is left disabled until
        // WalkTo enables it.
        SprTweenPos.SetOnFinished(new EventDelegate(target, methodName));
        SprTweenPos.worldSpace = true;
        SprTweenPos.enabled = false;
    }

    protected virtual void FinishDo()
    {
        // Puts the role back in the standing pose.
        SetPose(Game.Type.E_Pose.Stand);
    }

    private float GetDistance(Vector3 vStart, Vector3 vEnd)
    {
        // Planar distance that ignores z: from (0, 0) to (3, 4) it is 5.
        return Mathf.Pow(Mathf.Pow(vEnd.x - vStart.x, 2)
            + Mathf.Pow(vEnd.y - vStart.y, 2), 1.0f/2);
    }

    /// <summary>
    /// 求指定起點(如玩家)座標到指定終點(如滑鼠點下之處)的方向．
    /// </summary>
    /// <param name="vStart">起點</param>
    /// <param name="vEnd">終點</param>
    protected byte GetFace(Vector3 vStart, Vector3 vEnd)
    {
        // Subtracting 90 makes 0 degrees point up, with angles growing counter-clockwise. Adding
        // 360 keeps the value positive, adding 22 centres each 45-degree sector, and dividing by
        // 45 truncates to 0 to 7. Up gives 0, left 2, down 4 and right 6. Identical points give
        // atan2(0,0) = 0, which yields 6.
        float _fDegree = (Mathf.Atan2(vEnd.y - vStart.y, vEnd.x - vStart.x) / Mathf.PI) * 180 - 90;
        return (byte)((_fDegree + 360 + 22) % 360 / 45);
    }

    public virtual void FaceTurnRight(bool bRight = true)
    {
        // Byte wrap-around is absorbed by SetShowDirection's modulo: facing 0 turned left becomes
        // 255, then (8 + 255) % 8 = 7.
        Direction = bRight ? (byte)(Direction + 1) : (byte)(Direction - 1);
        SetPose(m_ePose);
    }

    public virtual void SetPose(Game.Type.E_Pose ePose)
    {
        if (NowForcePose != Game.Type.E_Pose.None)
        {
            // A forced pose replaces the requested pose entirely, including in the name stored
            // below.
            ePose = NowForcePose;
        }

        string strActPicName = GetActionPicName(ePose, Direction) + "-";

        // Non-walk poses show frame 1 right away; Walk leaves the frame choice to the animation.
        if (ePose != Game.Type.E_Pose.Walk)
        {
            RoleSprite.spriteName = strActPicName + "1";
        }

        if (SpriteAnim)
        {
            // The animation restarts only when an atlas is present and the prefix changed, which
            // compares with the same "NN-" form CommSetSpriteAnim writes. Repeating the same pose
            // therefore does not restart it. An empty frame list is rebuilt first so the new
            // prefix can match frames.
            if (RoleSprite.atlas != null && SpriteAnim.namePrefix != strActPicName)
            {
                if (SpriteAnim.frames == 0)
                    SpriteAnim.RebuildSpriteList();
                CommSetSpriteAnim(SpriteAnim, ePose, Direction);
            }
            if (IsFreshSpriteAni)
            {
                CommSetSpriteAnim(SpriteAnim, ePose, Direction);
            }
        }
        // The refresh flag applies to one call only.
        IsFreshSpriteAni = false;

        m_ePose = ePose;
        // Recomputes the name height from the current body frame.
        AdjRoleNamePos(m_RoleBodySprite);
    }

    public virtual void SetShowDirection(int iVal, Transform trTarget = null)
    {
        try
        {
            byte byOldFaceTo = m_byFaceTo;
            // The modulo folds values of -8 to 255 into the range 0 to 7; -1 becomes 7 and 9
            // becomes 1.
            m_byFaceTo = (byte)((8 + iVal) % 8);
            if (trTarget == null)
            {
                trTarget = FShowContainer;
            }
            if (trTarget == null)
            {
                trTarget = mMyTrans;
            }
            // The x scale is reset positive, then negated for facings 5 to 7, which mirrors the
            // left-side art produced by C_8Way.
            trTarget.localScale = new Vector2(Mathf.Abs(trTarget.localScale.x), trTarget.localScale.y);
            if (m_byFaceTo > 4)
            {
                trTarget.localScale = new Vector2(trTarget.localScale.x * -1, trTarget.localScale.y);
            }
            // The name label is a child of the root, so giving it the same negative x as its
            // flipped parent cancels the mirror and the name reads normally.
            if (LabelName != null && trTarget == mMyTrans)
            {
                DoSetNameLabelScale(trTarget.localScale);
            }
            // The sprite name depends on direction, so the pose is reapplied only when the facing
            // actually changed.
            if (byOldFaceTo != m_byFaceTo)
            {
                SetPose(CurrPose);
            }
        }
        catch (Exception ex)
        {
            WL.DebugLog.AddErrLog(this, ex);
        }
    }

    public virtual byte Direction
    {
        get
        {
            // Normalizes stored values above 8 before returning them.
            if (m_byFaceTo > 8)
            {
                m_byFaceTo = (byte)((8 + m_byFaceTo) % 8);
            }
            return m_byFaceTo;
        }
        set
        {
            SetShowDirection(value);
        }
    }

    public virtual void SetShadowActive(bool bShow = true)
    {
        if (ShadowSprite == null)
            return;
        ShadowSprite.MakePixelPerfect();
        Game.Utility.g_Func.SetGOActive(ShadowSprite.gameObject, bShow);
    }


    public virtual void SetPosition(float fMapX, float fMapY)
    {
        // Map y grows downward, so it is stored negated as local y; z is set to 0.
        mMyTrans.localPosition = new Vector3(fMapX, -fMapY);
    }

    #region 設定角色名字相關
    public virtual void SetRoleName(string StrName, Game.Type.Role.E_HumKind eKind)
    {
        if (LabelName)
        {
            LabelName.text = StrName;
        }
        // NGUI color tags: yellow for Player and cyan for Players; other kinds keep the plain
        // name.
        if (eKind == Game.Type.Role.E_HumKind.Player)
        {
            LabelName.text = "[FFFF00FF]" + LabelName.text;
        }
        else if (eKind == Game.Type.Role.E_HumKind.Players)
        {
            LabelName.text = "[00FFFFFF]" + LabelName.text;
        }
        LabelName.MakePixelPerfect();
        if (LabelName.transform.parent != null)
        {
            // Copying the parent's x scale gives the label the same sign as a mirrored parent,
            // which keeps the text readable.
            DoSetNameLabelScale(new Vector3(LabelName.transform.parent.localScale.x
                , LabelName.transform.localScale.y
                , LabelName.transform.localScale.z
                ));
        }
    }

    public virtual void AdjRoleNamePos(UISprite uiSprite, bool bIsAdjPos = false)
    {
        if (LabelName == null)
            return;
        if (uiSprite == null)
            return;
        float fTargetPosY = 0f;
        UISpriteData _GetAtlasSprite = uiSprite.GetAtlasSprite();
        if (_GetAtlasSprite == null)
            return;
        // Full cell height includes the padding. A frame 100 high with 18 top and 10 bottom
        // padding gives 128, so the last branch applies: 100 × scale 1 + 0 + 10 - 21 = 89.
        int _highPic = _GetAtlasSprite.height + _GetAtlasSprite.paddingTop + _GetAtlasSprite.paddingBottom;

        bool _bIsHuge = false;
        if (this is CNpcAction)
            _bIsHuge = ((CNpcAction)this).IsHuge;
        // Only a huge NPC with a 256-tall cell sits 10 above its frame; other cells taller than
        // 128 sit 76 below the frame top, and cells of 128 or less sit 21 below it.
        if (_highPic == 256 && _bIsHuge)
        {
            fTargetPosY = _GetAtlasSprite.height * uiSprite.transform.localScale.y + iFlyHight + _GetAtlasSprite.paddingBottom + 10 > fTempNamePos
                ? _GetAtlasSprite.height * uiSprite.transform.localScale.y + iFlyHight + _GetAtlasSprite.paddingBottom + 10 : fTempNamePos;
        }
        else if (_highPic > 128)
        {
            fTargetPosY = _GetAtlasSprite.height * uiSprite.transform.localScale.y + iFlyHight + _GetAtlasSprite.paddingBottom - 76 > fTempNamePos
                ? _GetAtlasSprite.height * uiSprite.transform.localScale.y + iFlyHight + _GetAtlasSprite.paddingBottom - 76 : fTempNamePos;
        }
        else
        {
            fTargetPosY = _GetAtlasSprite.height * uiSprite.transform.localScale.y + iFlyHight + _GetAtlasSprite.paddingBottom - 21 > fTempNamePos
                ? _GetAtlasSprite.height * uiSprite.transform.localScale.y + iFlyHight + _GetAtlasSprite.paddingBottom - 21 : fTempNamePos;
        }

        fTempNamePos = fTargetPosY;

        // Nothing changes when the label is already at that height; otherwise the head texts are
        // restacked above it.
        if (fTargetPosY == LabelName.transform.localPosition.y)
        {
            return;
        }


        LabelName.transform.localPosition = new Vector3(LabelName.transform.localPosition.x
            , fTargetPosY, LabelName.transform.localPosition.z);

        ModifyLabelPosOnHead();
    }

    public virtual void SetNameShow(bool bVis)
    {
        if (LabelName == null)
            return;
        Game.Utility.g_Func.SetGOActive(LabelName.gameObject, bVis);
    }
    #endregion


    public void SetFlyTrafficDepth()
    {
        // Read by DoUpdateNGUIDepth on the next LateUpdate.
        FFlyTrafficUsing = true;
    }

    public void DisFlyTrafficDepth()
    {
        FFlyTrafficUsing = false;
    }

    public UILabel AddOneTextOnHead(string strLabelName, GameObject tParent
        , bool bCreateObj = false)
    {
        UILabel tLabel = null;
        GameObject tGo = null;

        if (string.IsNullOrEmpty(strLabelName))
        {
            return tLabel;
        }
        if (TextOnHead == null)
        {
            return tLabel;
        }
        // A live cached label is returned as is; a destroyed one is purged and looked up again.
        if (TextOnHead.TryGetValue(strLabelName, out tLabel))
        {
            if (tLabel == null)
            {
                TextOnHead.Remove(strLabelName);
            }
            else
            {
                return tLabel;
            }
        }

        if (tParent == null)
        {
            return tLabel;
        }

        // A label found as an existing child is returned without being added to TextOnHead.
        tLabel = g_Func.GetChildComponent<UILabel>(tParent, strLabelName);

        if (!tLabel)
        {
            // Otherwise a prefab named strLabelName is instantiated under the parent. It is
            // registered under the new object's name, which may differ from the requested key.
            tGo = WL.InstanceGameObject(strLabelName, tParent);
            if (tGo)
            {
                tLabel = tGo.GetComponent<UILabel>();
                TextOnHead.Add(tLabel.name, tLabel);
            }
        }

        // The fallback is a plain UILabel, which is not registered either.
        if (tLabel == null && bCreateObj)
        {
            tLabel = NGUITools.AddChild<UILabel>(tParent);
        }

        ModifyOnHeadMsgDirection();

        return tLabel;
    }

    public void DelOneTextOnHead(string strLabelName)
    {
        if (string.IsNullOrEmpty(strLabelName))
        {
            return;
        }
        if (TextOnHead == null)
        {
            return;
        }

        // Only stops tracking the label; its GameObject is left in place.
        TextOnHead.Remove(strLabelName);

        ModifyOnHeadMsgDirection();

    }
    public UILabel GetLabelOnHead(string strName)
    {
        UILabel tLabel = null;

        if (string.IsNullOrEmpty(strName))
        {
            return tLabel;
        }
        if (TextOnHead == null)
        {
            return tLabel;
        }
        TextOnHead.TryGetValue(strName, out tLabel);

        return tLabel;
    }

    private void DoSetNameLabelScale(Vector3 v3Scale)
    {
        if (!LabelName)
            return;

        // Head texts are then given the same x scale so they mirror together.
        LabelName.transform.localScale = v3Scale;

        ModifyOnHeadMsgDirection();
    }

    private void ModifyOnHeadMsgDirection()
    {
        if (!LabelName)
            return;
        if (TextOnHead.Count <= 0)
        {
            return;
        }
        UILabel tLabel = null;

        // Inactive, empty or destroyed labels are skipped and keep their scale until the next
        // pass.
        foreach (var tPair in TextOnHead)
        {
            tLabel = tPair.Value;
            if (tLabel == null)
            {
                continue;
            }
            if (!tLabel.gameObject.activeSelf)
            {
                continue;
            }
            if (string.IsNullOrEmpty(tLabel.text))
            {
                continue;
            }

            if (tLabel.transform.localScale.x != LabelName.transform.localScale.x)
            {
                tLabel.transform.localScale = new Vector3(
                    LabelName.transform.localScale.x
                    , tLabel.transform.localScale.y
                    , tLabel.transform.localScale.z);
            }
        }
    }

    public void ModifyLabelPosOnHead()
    {
        if (LabelName == null)
        {
            return;
        }
        if (TextOnHead.Count <= 0)
        {
            return;
        }
        UILabel tLabel = null;
        UILabel lastLabel = null;
        int iFontSize = 0;

        // Stacking starts from the name label and moves up one visible label at a time.
        lastLabel = LabelName;

        foreach (var tPair in TextOnHead)
        {
            tLabel = tPair.Value;
            if (tLabel == null)
            {
                continue;
            }
            if (!tLabel.gameObject.activeSelf)
            {
                continue;
            }
            if (string.IsNullOrEmpty(tLabel.text))
            {
                continue;
            }
            iFontSize = tLabel.fontSize;

            // The step is the font size plus a fifth of it, with integer division. Size 24 gives
            // 24 + 2 × 2 = 28, so with the name at y 89 the first text sits at 117, and a size-20
            // text above it sits at 141. Skipped labels take no space.
            tLabel.transform.localPosition = new Vector3(lastLabel.transform.localPosition.x
                , lastLabel.transform.localPosition.y + (iFontSize + iFontSize / 10 * 2)
                , lastLabel.transform.localPosition.z);

            tLabel.transform.localScale = new Vector3(
                    LabelName.transform.localScale.x
                    , tLabel.transform.localScale.y
                    , tLabel.transform.localScale.z);

            lastLabel = tLabel;
        }
    }

    private void UpdateCheckEmotionPlay()
    {
        if (!m_bEmotionIsPlaying)
            return;
        if (AnimEmotion == null)
            return;
        if (EmotionPic == null)
            return;
        if (AnimEmotion.isPlaying)
            return;
        // The count goes 0, 1, 2, so an emotion plays three times in all before it is hidden.
        if (m_byEmotionRepeatCount < 2)
        {
            ++m_byEmotionRepeatCount;
            AnimEmotion.ResetToBeginning();
            AnimEmotion.Play();
            return;
        }
        m_bEmotionIsPlaying = false;
        m_byEmotionRepeatCount = 0;
        SetEmotionActive(false);
    }

    public void SetEmotion(int iEmotion)
    {
        if (EmotionPic != null && AnimEmotion != null)
        {
            m_byEmotionRepeatCount = 0;
            SetEmotionPos(iEmotion);
            SetEmotionAnim(iEmotion, AnimEmotion);
            // An emotion with no frames in the atlas stays hidden and is not tracked.
            SetEmotionActive(AnimEmotion.frames > 0);
            m_bEmotionIsPlaying = AnimEmotion.isPlaying;
            m_byEmotionRepeatCount = 0; /// 因為Active會觸發OnEnbale導致設為1, 所以再設一次
        }
    }

    private void SetEmotionPos(int iEmotion)
    {
        // Default offset, used when there is no name label. Otherwise the icon sits at the label's
        // height.
        float fTargetX = 28f;
        float fTargetPosY = 87f;
        if (iEmotion >= 117
            && iEmotion <= 119)
        {
            fTargetX = 0f;
        }
        if (LabelName != null)
        {
            fTargetPosY = LabelName.transform.localPosition.y;
        }
        // For emotions 112, 113 and 116 the x is halved and the icon drops 20. With the label at
        // 89, emotion 112 is placed at (14, 69).
        if (iEmotion == 112
            || iEmotion == 113
            || iEmotion == 116)
        {
            fTargetX = fTargetX / 2;
            fTargetPosY -= 20f;
        }

        EmotionPic.transform.localPosition = new Vector3(
                    fTargetX
                    , fTargetPosY
                    , EmotionPic.transform.localPosition.z);
    }

    public void SetEmotionActive(bool bActive)
    {
        if (EmotionPic != null)
        {
            Game.Utility.g_Func.SetGOActive(EmotionPic.gameObject, bActive);
        }
    }

    public virtual void GetOneSpriteToMakePixelPerfect()
    {
        if (RoleSprite == null)
            return;

        if (RoleSprite.atlas == null)
            return;

        // A current name that exists in the atlas is sized directly.
        m_uiSpriteData = RoleSprite.GetAtlasSprite();

        if (m_uiSpriteData != null)
        {
            RoleSprite.MakePixelPerfect();
            return;
        }

        m_strOrgSprName = RoleSprite.spriteName;

        m_lisUISpriteData = RoleSprite.atlas.spriteList;

        if (m_lisUISpriteData.Count == 0)
            return;


        // Otherwise the widget takes its size from the first sprite in the atlas, then gets its
        // original name back. An empty atlas leaves the size unchanged.
        m_uiSpriteData = m_lisUISpriteData[0];

        RoleSprite.spriteName = m_uiSpriteData.name;

        RoleSprite.MakePixelPerfect();

        RoleSprite.spriteName = m_strOrgSprName;
    }

    public bool CheckCanChangePose(Game.Type.E_Pose ePose, byte byDirection)
    {
        bool bCanChange = false;

        // True only when frame 1 of that pose and direction exists in the current atlas.
        string strActPicName = GetActionPicName(ePose, byDirection) + "-" + "1";

        if (RoleSprite == null || RoleSprite.atlas == null ||
            RoleSprite.atlas.GetSprite(strActPicName) == null)
        {
            return bCanChange;
        }
        bCanChange = true;
        return bCanChange;
    }

    /// <summary>
    /// Only sprites hidden by HideAllSprite are restored, so sprites that were already hidden stay
    /// hidden.
    /// </summary>
    private List<UISprite> FHideSpriteList = new List<UISprite>();

    ///<summary>
    /// 隱藏除大括號對象的NGUI圖檔.
    /// </summary>
    public void HideAllSprite(string[] aryExceptName)
    {
        if (MyPanel == null)
        {
            return;
        }
        // The search includes inactive children, but only active ones are hidden and recorded.
        UISprite[] arySprite = MyPanel.GetComponentsInChildren<UISprite>(true);
        if (arySprite.Length <= 0)
        {
            return;
        }

        ListExceptName.Clear();
        FHideSpriteList.Clear();
        // The exception names must not be null and are matched exactly against GameObject names;
        // the array replaces the previous list.
        ListExceptName = new ArrayList(aryExceptName);

        for (int i = 0; i < arySprite.Length; i++)
        {
            if (arySprite[i] == null)
            {
                continue;
            }
            if (ListExceptName.Contains(arySprite[i].gameObject.name))
            {
                continue;
            }
            if (!arySprite[i].gameObject.activeSelf)
            {
                continue;
            }
            FHideSpriteList.Add(arySprite[i]);
            Game.Utility.g_Func.SetGOActive(arySprite[i].gameObject, false);

        }
    }

    public void UnHideAllHidedSprite()
    {
        if (FHideSpriteList == null || FHideSpriteList.Count <= 0)
        {
            return;
        }

        // Destroyed sprites and sprites that are already active are skipped; both lists are
        // cleared afterward.
        for (int _idx = FHideSpriteList.Count - 1; _idx >= 0; _idx--)
        {
            if (FHideSpriteList[_idx] == null)
            {
                continue;
            }
            if (FHideSpriteList[_idx].gameObject.activeSelf)
            {
                continue;
            }
            Game.Utility.g_Func.SetGOActive(FHideSpriteList[_idx].gameObject, true);
        }
        FHideSpriteList.Clear();
        ListExceptName.Clear();
    }

    public void SetShadowKind(bool bIsBig)
    {
        // Throws if the role has no Shadow child.
        if (bIsBig)
        {
            ShadowSprite.transform.localScale = gRoleConst.C_V3Scale_BigShadow;
            ShadowSprite.transform.localPosition = gRoleConst.C_V3Pos_BigShadow;
        }
        else
        {
            ShadowSprite.transform.localScale = Vector3.one;
            ShadowSprite.transform.localPosition = gRoleConst.C_V3Pos_Orig;
        }
    }
    #endregion
}
