/*
 * Shows a vehicle under a player's role: body and optional cover sprites sit in a shared child
 * container, and the rider's body is offset to match the vehicle. DoInitSet must run first. It
 * finds or creates that container, loads or downloads the atlases, sets the player's speed and
 * forced pose, and hooks the player's walk callbacks to drive the vehicle's pose and direction.
 * Speed, pose and direction are copied to the player's team partners, and OnDestroy resets the
 * partners' poses and visibility. Cover frames are matched to body frames by sprite name, checked
 * on a short delayed timer.
 */
using System;
using UnityEngine;
using Game.Utility;
using Game.Const;
using Game.Type;
using Game.Type.Role;
using static WL;

/// <summary>
/// Holds the rider, the cover sprite, the chosen vehicle kind and the speed saved before mounting.
/// </summary>
public class CTrafficAction : CBaseRoleAction
{
    public const string C_ShowBodyContainer = "ShowBodyContainer";
    /// <summary>
    /// Given to the body sprite in DoInitSet once it sits in the vehicle container.
    /// </summary>
    public const string C_TrafficSpriteBodyName = "Traffic_Body";
    /// <summary>
    /// Given to the cloned cover sprite in DoInitSet once it sits in the vehicle container.
    /// </summary>
    public const string C_TrafficSpriteCoverName = "Traffic_Cover";
    /// <summary>
    /// Name given to a freshly cloned cover; DoInitSet skips cloning if this transform already has
    /// a child with this name.
    /// </summary>
    private const string C_BaseCoverSpriteObjName = "Cover";
    /// <summary>
    /// Cover depth; the body is set to depth 0, so the cover draws over it.
    /// </summary>
    private const int   C_CoverDepth = 10;
    private const UInt16 C_Balloon = 48001;
    private const UInt16 C_BikeID = 48007;
    private const UInt16 C_Beetle = 48009;

    /// <summary>
    /// Atlas ID of the body; the cover uses FPicID + 1. Zero makes DoInitSet return before setting
    /// anything up.
    /// </summary>
    private UInt16 FPicID = 0;

    /// <summary>
    /// The player riding this vehicle; null until DoInitSet and again after OnDestroy, so every use
    /// goes through a null check.
    /// </summary>
    private CBasePlayer FMasterPlayer = null;
    private CRoleAction FMaster
    {
        get
        {
            if (FMasterPlayer == null)
                return null;
            else
                return FMasterPlayer.Role;
        }
    }

    private UISprite FCoverSprite = null;
    private UISpriteAnimation FCoverSpAnim = null;
    private bool FHasCover = false;

    /// <summary>
    /// The way is derived from the kind in DoInitSet; ChangeShadowSize hides the shadow for the Sea
    /// way.
    /// </summary>
    private E_TrafficWay m_eTrafficWay = E_TrafficWay.none;
    private E_TrafficKind m_eTrafficKind = E_TrafficKind.none;
    /// <summary>
    /// Local position of the vehicle container, picked from the adjustment table in DoInitSet.
    /// </summary>
    private Vector3 m_v3PosByWay = Vector3.zero;
    /// <summary>
    /// Child of the rider's role named C_ShowTraffic; it holds both sprites plus the click collider
    /// and trigger.
    /// </summary>
    private GameObject m_gObjTrafficParent = null;

    /// <summary>
    /// Per-kind byte: any value above zero selects C_OrgPos, zero selects C_HeightPos.
    /// </summary>
    private byte m_byAdjPosY = 0;
    /// <summary>
    /// Per-kind shadow flag: 0 gives the small shadow, 1 the big one, and any other value leaves
    /// the shadow as it was.
    /// </summary>
    private byte m_byIsBigShadow = 0;

    /// <summary>
    /// Rider speed before mounting; it is restored to partners who leave the vehicle in
    /// SetOutTraffic.
    /// </summary>
    private float FMasterOrigSpeed = 0.7f;
    private UIEventTrigger m_uiETClick = null;
    private BoxCollider m_BoxCollider = null;
    private UISprite m_spTemp = null;

    public CTrafficAction()
    {
    }

    /// <summary>
    /// Row index for the offset tables; yields 0 when there is no rider.
    /// </summary>
    public byte Sex
    {
        get
        {
            if (FMaster != null)
                return FMasterPlayer.Sex;
            return 0;
        }
    }

    protected override void Start()
    {
        base.Start();

        // The vehicle keeps its own sprite depths and destroys its own shadow, since
        // ChangeShadowSize works on the rider's shadow instead.
        bUpdateDepth = false;
        if (ShadowSprite != null)
            g_Func.DestroyAndGC(ShadowSprite.gameObject, false, false, false);
    }

    protected override void OnDestroy()
    {
        // Partners are reset while the rider is still known, because both helpers return at once
        // when FMasterPlayer is null.
        if (FMaster != null)
        {
            SyncLeaderSpeed();
            OffAllTeamTraffic();

            FMasterPlayer = null;
        }

        // Both sprites were reparented into the rider's container, so they are no longer under
        // this GameObject and must be destroyed one by one.
        if (RoleSprite != null)
        {
            g_Func.DestroyAndGC(RoleSprite.gameObject, false, true, false);
        }
        if (FCoverSprite != null)
        {
            g_Func.DestroyAndGC(FCoverSprite.gameObject, false, true, false);
        }
        base.OnDestroy();
    }

    private bool FWillUpdCoverHide = false;
    /// <summary>
    /// Collapses repeated requests within 0.05 s into one DoCheckCoverHide call. Invoke finds the
    /// method by its name string, so renaming it breaks this silently.
    /// </summary>
    private void SetCheckCoverHide()
    {
        if (FWillUpdCoverHide) return;
        FWillUpdCoverHide = true;
        Invoke("DoCheckCoverHide", 0.05f);
    }

    private void DoCheckCoverHide()
    {
        // Clearing the flag first lets the retry at the bottom schedule a fresh check.
        FWillUpdCoverHide = false;
        if (FHasCover && FCoverSprite != null && RoleSprite != null)
        {
            if (FCoverSprite.atlas != null)
            {
                // The cover is shown only if its atlas has a frame with the body's current frame
                // name. For example, body frame "12" with no "12" in the cover atlas hides the
                // cover.
                UISpriteData uiSprData = FCoverSprite.atlas.GetSprite(RoleSprite.spriteName);
                if (uiSprData == null)
                {
                    FCoverSprite.spriteName = "0";
                    g_Func.SetGOActive(FCoverSprite.gameObject, false);
                }
                else
                {
                    g_Func.SetGOActive(FCoverSprite.gameObject, true);
                    FCoverSprite.spriteName = RoleSprite.spriteName;
                }
            }
            else
            {
                // The cover atlas is not loaded yet, perhaps still downloading, so this polls
                // every 0.05 s until it arrives or the cover goes away.
                SetCheckCoverHide();
            }
        }
    }

    private void MySetShowDirection(int iValue)
    {
        // Stores the direction before the early returns, so it is kept even when there is no rider
        // or show container.
        base.Direction = Convert.ToByte(iValue);
        if (FMaster == null)
            return;
        if (FMaster.FShowContainer == null)
            return;

        // Moves the rider's body container using the table for this kind, indexed [Sex, Direction
        // + 1] with Y negated. Direction 0 for Sex 0 reads column 1 of row 0; kinds not listed
        // here leave the container where it is.
        switch (m_eTrafficKind)
        {
            case E_TrafficKind.Motor:
                FMaster.FShowContainer.localPosition = new Vector3(gTrafficToolConst.MotorcycleX[Sex, Direction + 1], -gTrafficToolConst.MotorcycleY[Sex, Direction + 1]);
                break;
            case E_TrafficKind.Blanket:
                FMaster.FShowContainer.localPosition = new Vector3(gTrafficToolConst.BlanketX[Sex, Direction + 1], -gTrafficToolConst.BlanketY[Sex, Direction + 1]);
                break;
            case E_TrafficKind.Car:
                FMaster.FShowContainer.localPosition = new Vector3(gTrafficToolConst.CarX[Sex, Direction + 1], -gTrafficToolConst.CarY[Sex, Direction + 1]);
                break;
            case E_TrafficKind.Raft:
                FMaster.FShowContainer.localPosition = new Vector3(gTrafficToolConst.RaftX[Sex, Direction + 1], -gTrafficToolConst.RaftY[Sex, Direction + 1]);
                break;
            case E_TrafficKind.Canoe:
                FMaster.FShowContainer.localPosition = new Vector3(gTrafficToolConst.CanoeX[Sex, Direction + 1], -gTrafficToolConst.CanoeY[Sex, Direction + 1]);
                break;
            case E_TrafficKind.Balloon:
                FMaster.FShowContainer.localPosition = new Vector3(gTrafficToolConst.BalloonX[Sex, Direction + 1], -gTrafficToolConst.BalloonY[Sex, Direction + 1]);
                break;
            case E_TrafficKind.SailBoat:
                FMaster.FShowContainer.localPosition = new Vector3(gTrafficToolConst.SailBoatX[Sex, Direction + 1], -gTrafficToolConst.SailBoatY[Sex, Direction + 1]);
                break;
            case E_TrafficKind.Aircraft:
                FMaster.FShowContainer.localPosition = new Vector3(gTrafficToolConst.AircraftX[Sex, Direction + 1], -gTrafficToolConst.AircraftY[Sex, Direction + 1]);
                break;
            case E_TrafficKind.AirPlane:
                FMaster.FShowContainer.localPosition = new Vector3(gTrafficToolConst.AirplaneX[Sex, Direction + 1], -gTrafficToolConst.AirplaneY[Sex, Direction + 1]);
                break;
            case E_TrafficKind.SteamBoat:
                FMaster.FShowContainer.localPosition = new Vector3(gTrafficToolConst.SteamBoatX[Sex, Direction + 1], -gTrafficToolConst.SteamBoatY[Sex, Direction + 1]);
                break;
            case E_TrafficKind.Convertible:
                FMaster.FShowContainer.localPosition = new Vector3(gTrafficToolConst.Convertiblex[Sex, Direction + 1], -gTrafficToolConst.ConvertibleY[Sex, Direction + 1]);
                break;
            case E_TrafficKind.Yacht:
                FMaster.FShowContainer.localPosition = new Vector3(gTrafficToolConst.YachtX[Sex, Direction + 1], -gTrafficToolConst.YachtY[Sex, Direction + 1]);
                break;
            case E_TrafficKind.UFO:
                FMaster.FShowContainer.localPosition = new Vector3(gTrafficToolConst.UFOX[Sex, Direction + 1], -gTrafficToolConst.UFOY[Sex, Direction + 1]);
                break;
            case E_TrafficKind.Robot:
                FMaster.FShowContainer.localPosition = new Vector3(gTrafficToolConst.RobotX[Sex, Direction + 1], -gTrafficToolConst.RobotY[Sex, Direction + 1]);
                break;
            case E_TrafficKind.LifeBoat:
                FMaster.FShowContainer.localPosition = new Vector3(gTrafficToolConst.LifeBoatX[Sex, Direction + 1], -gTrafficToolConst.LifeBoatY[Sex, Direction + 1]);
                break;
            case E_TrafficKind.Submarine:
                FMaster.FShowContainer.localPosition = new Vector3(gTrafficToolConst.SubmarineX[Sex, Direction + 1], -gTrafficToolConst.SubmarineY[Sex, Direction + 1]);
                break;
            case E_TrafficKind.LandingCraft:
                FMaster.FShowContainer.localPosition = new Vector3(gTrafficToolConst.LandingCraftX[Sex, Direction + 1], -gTrafficToolConst.LandingCraftY[Sex, Direction + 1]);
                break;
        }
        SetCheckCoverHide();
        SyncLeaderDirection();
    }
    public override byte Direction
    {
        get
        {
            return base.Direction;
        }
        set
        {
            // Uses m_gObjTrafficParent, which exists only after DoInitSet has got past its FPicID
            // check.
            base.SetShowDirection(value, m_gObjTrafficParent.transform);
            MySetShowDirection(value);
        }
    }

    public override void SetPose(E_Pose ePose)
    {
        // A LandingCraft plays the Walk animation whatever pose is asked for.
        if (m_eTrafficKind == E_TrafficKind.LandingCraft)
            ePose = E_Pose.Walk;
        base.SetPose(ePose);
        if (FHasCover && FCoverSpAnim != null)
        {
            // The cover animates with the same pose and direction as the body, then its visibility
            // is rechecked for the new frame.
            CommSetSpriteAnim(FCoverSpAnim, ePose, Direction);
        }
        SetCheckCoverHide();
    }

    public void DoInitSet(int iPicID, UInt16 wItemID, CBasePlayer cMyMaster, float fSpeedAdd, E_TrafficKind eTrafKind, bool bHasCover)
    {
        // Convert.ToUInt16 throws for negative values or values above 65535; zero returns before
        // any state is set.
        FPicID = Convert.ToUInt16(iPicID);
        if (FPicID <= 0)
            return;

        FHasCover = bHasCover;
        m_eTrafficKind = eTrafKind;
        m_eTrafficWay = gGameRuleFunc.GetTrafficWayKind(m_eTrafficKind);

        bool bIsPicDown = false;
        bool bIsCoverPicDown = false;

        // An existing container is reused, so calling this again does not stack containers under
        // the rider.
        m_gObjTrafficParent = g_Func.FindObjChild(cMyMaster.Role.gameObject, CRoleAction.C_ShowTraffic);
        if (m_gObjTrafficParent == null)
        {
            m_gObjTrafficParent = new GameObject();
            m_gObjTrafficParent.transform.parent = cMyMaster.Role.transform;
            m_gObjTrafficParent.transform.localPosition = Vector3.zero;
            m_gObjTrafficParent.transform.localScale = Vector3.one;
            m_gObjTrafficParent.name = CRoleAction.C_ShowTraffic;
        }
        m_uiETClick = m_gObjTrafficParent.GetComponent<UIEventTrigger>();
        m_BoxCollider = m_gObjTrafficParent.GetComponent<BoxCollider>();

        // The collider and trigger make clicks on the vehicle reach the rider's OnClickPlayer
        // handler (see below).
        if (m_BoxCollider == null)
            m_BoxCollider = m_gObjTrafficParent.AddComponent<BoxCollider>();
        if (m_uiETClick == null)
            m_uiETClick = m_gObjTrafficParent.AddComponent<UIEventTrigger>();

        if (RoleSprite != null)
        {
            RoleSprite.transform.parent = m_gObjTrafficParent.transform;
            // The atlas is taken from the cache if it is there; otherwise a download starts and
            // bIsPicDown records that it is pending.
            if (RoleSprite.atlas == null)
            {
                RoleSprite.atlas = AtlasManager.GetAtlas_Role(FPicID);
                if (RoleSprite.atlas == null)
                {
                    CBaseRoleAction.DoAtlasDownload(RoleSprite, FPicID, string.Empty, E_PrefabUseType.TrafficAtlas, true);
                    bIsPicDown = true;
                }
                else
                {
                    CBaseRoleAction.OnRoleChangeAtlasDo((int)E_ActionPrefab.Player, RoleSprite);
                }
            }
        }

        if (FHasCover && RoleSprite != null && FCoverSprite == null)
        {
            // The cover is a clone of the body sprite that copies its parent and transform, so
            // both line up before being placed in the container.
            Transform tfCover = transform.FindChild(C_BaseCoverSpriteObjName);
            if (tfCover == null)
            {
                GameObject gObjCover = UnityEngine.Object.Instantiate(RoleSprite.gameObject) as GameObject;
                gObjCover.name = C_BaseCoverSpriteObjName;
                gObjCover.transform.parent = RoleSprite.transform.parent;
                gObjCover.transform.localPosition = RoleSprite.transform.localPosition;
                gObjCover.transform.localScale = RoleSprite.transform.localScale;
                gObjCover.transform.localRotation = RoleSprite.transform.localRotation;
                FCoverSprite = gObjCover.GetComponent<UISprite>();
                if (FCoverSprite == null)
                    FCoverSprite = gObjCover.AddComponent<UISprite>();
                FCoverSpAnim = gObjCover.GetComponent<UISpriteAnimation>();
                if (FCoverSpAnim == null)
                    FCoverSpAnim = gObjCover.AddComponent<UISpriteAnimation>();

                // The cover uses the next atlas ID: body pic 500 loads cover atlas
                // "Atlas_Role_501". It is replaced only when it is missing or has another name,
                // and a cache miss starts a download.
                string sAtlasName = "Atlas_Role_" + (FPicID + 1).ToString();
                if (FCoverSprite != null)
                {
                    if (FCoverSprite.atlas == null || FCoverSprite.atlas.name != sAtlasName)
                    {
                        FCoverSprite.atlas = AtlasManager.GetAtlas_Role(FPicID + 1);
                        if (FCoverSprite.atlas == null)
                        {
                            CBaseRoleAction.DoAtlasDownload(FCoverSprite, (UInt16)(FPicID + 1), string.Empty, E_PrefabUseType.TrafficAtlas, true);
                            bIsCoverPicDown = true;
                        }
                        else
                        {
                            CBaseRoleAction.OnRoleChangeAtlasDo((int)E_ActionPrefab.Player, FCoverSprite);
                        }
                    }
                }
            }
        }

        FMasterPlayer = cMyMaster;
        // A saved speed of 0 is replaced by 0.7. The new speed is (0.16 + fSpeedAdd) * 4.375: an
        // add of 0 gives 0.7, and an add of 0.04 gives 0.875.
        FMasterOrigSpeed = FMasterPlayer.Speed;
        if(FMasterOrigSpeed == 0f)
            FMasterOrigSpeed = 0.7f;
        FMasterPlayer.Speed = (0.16f + fSpeedAdd) * 4.375f;

        if (FMaster != null)
        {
            // UFO, Robot and Motor put the rider in the Riding pose; every other kind uses Sit.
            switch (eTrafKind)
            {
                case E_TrafficKind.UFO:
                case E_TrafficKind.Robot:
                case E_TrafficKind.Motor:
                    FMaster.NowForcePose = E_Pose.Riding;
                    break;
                default:
                    FMaster.NowForcePose = E_Pose.Sit;
                    break;
            }
            FMaster.SetPose(FMaster.NowForcePose);
            // These callbacks make the vehicle follow the rider's direction and switch between
            // Walk and Stand as the rider moves.
            FMaster.OnStartWalkDo = TrafficStartWalk;
            FMaster.OnEndWalkDo = TrafficEndWalk;
        }

        // Indexed by the kind's numeric value, so the table needs an entry for every kind used.
        m_byAdjPosY = gTrafficToolConst.TrafficAdjust[(byte)eTrafKind];


        if (FMaster != null)
        {
            if (m_byAdjPosY > 0)
            {
                m_v3PosByWay = gTrafficConst.C_OrgPos;
            }
            else
            {
                m_v3PosByWay = gTrafficConst.C_HeightPos;
            }
            m_gObjTrafficParent.transform.localPosition = m_v3PosByWay;

            if (RoleSprite != null)
            {
                // The body is not reparented again here while its atlas download is pending.
                if(bIsPicDown == false)
                    RoleSprite.transform.parent = m_gObjTrafficParent.transform;
                RoleSprite.name = C_TrafficSpriteBodyName;
                RoleSprite.depth = 0;
                RoleSprite.transform.localPosition = Vector3.zero;
                RoleSprite.transform.localScale = Vector3.one;
                FMaster.TrafficSprite = RoleSprite;
            }

            if (FHasCover && FCoverSprite)
            {
                if (bIsCoverPicDown == false)
                    FCoverSprite.transform.parent = m_gObjTrafficParent.transform;
                FCoverSprite.name = C_TrafficSpriteCoverName;
                FCoverSprite.depth = C_CoverDepth;
                FCoverSprite.transform.localPosition = Vector3.zero;
                FCoverSprite.transform.localScale = Vector3.one;
                FMaster.TrafficCoverSprite = FCoverSprite;
            }

            // EventDelegate.Set replaces any earlier onClick handlers on this trigger instead of
            // adding one more.
            EventDelegate.Set(m_uiETClick.onClick, delegate()
            {
                FMasterPlayer.OnClickPlayer();
            });

        }
        // Runs once the rider is set: the shadow kind, then partner speeds, then partner poses and
        // directions.
        ChangeShadowSize();
        SyncLeaderSpeed();
        SetAllTeamTraffic();
    }
    public void ChangParent(UISprite uipic)
    {
        // Has no effect until DoInitSet has set a rider.
        if (uipic == null) return;
        if (FMaster == null) return;
        uipic.transform.parent = m_gObjTrafficParent.transform;
    }

    private void TrafficStartWalk()
    {
        if (FMaster == null)
            return;
        // Skips the update once the rider no longer has Traffic set.
        if (FMasterPlayer.Traffic == null)
            return;
        // Copies the rider's direction first, so the vehicle turns before it starts the Walk
        // animation.
        Direction = FMaster.Direction;
        SetPose(E_Pose.Walk);
    }
    private void TrafficEndWalk()
    {
        if (FMaster == null)
            return;
        if (FMasterPlayer.Traffic == null)
            return;
        // Copies the rider's direction first, so the stopped vehicle faces the way the rider last
        // moved.
        Direction = FMaster.Direction;
        SetPose(E_Pose.Stand);
    }

    private void SyncLeaderSpeed()
    {
        if (FMasterPlayer == null) return;
        // Partner slots run from 1 to PartnerNum. Partners that HumManage cannot find are skipped,
        // and the rest get the rider's current speed.
        for (int i = 1; i <= FMasterPlayer.Team.PartnerNum; i++)
        {
            int iPID = FMasterPlayer.Team.Partner[i].ID;
            CBasePlayer cBase = HumManage.FindPlayer(iPID);
            if (cBase != null)
                cBase.Speed = FMasterPlayer.Speed;
        }
    }
    private void SetAllTeamTraffic()
    {
        if (FMasterPlayer == null) return;
        for (int i = 1; i <= FMasterPlayer.Team.PartnerNum; i++)
        {
            int iPID = FMasterPlayer.Team.Partner[i].ID;
            CBasePlayer cBase = HumManage.FindPlayer(iPID);
            if (cBase != null)
                UpLeaderTrafficDo(cBase);
        }
        // Lines partner directions up with the rider once every partner has its pose or has been
        // hidden.
        SyncLeaderDirection();
    }

    private void OffAllTeamTraffic()
    {
        if (FMasterPlayer == null) return;
        for (int i = 1; i <= FMasterPlayer.Team.PartnerNum; i++)
        {
            int iPID = FMasterPlayer.Team.Partner[i].ID;
            CBasePlayer cBase = HumManage.FindPlayer(iPID);
            if (cBase != null)
                OffLeaderTrafficDo(cBase);
        }
    }

    public void SetInTraffic(int iPID)
    {
        if (FMasterPlayer == null) return;
        // Only a team leader spreads its vehicle to a joining partner, but the direction sync
        // below runs either way.
        if (FMasterPlayer.TeamStatus == E_TeamStatus.Leader)
        {
            CBasePlayer cBase = HumManage.FindPlayer(iPID);
            if (cBase != null)
            {
                cBase.Speed = FMasterPlayer.Speed;
                UpLeaderTrafficDo(cBase);
            }
        }
        SyncLeaderDirection();
    }

    public void SetOutTraffic(int iPID)
    {
        if (FMasterPlayer == null) return;
        if (FMasterPlayer.TeamStatus == E_TeamStatus.Leader)
        {
            CBasePlayer cBase = HumManage.FindPlayer(iPID);
            if (cBase != null)
            {
                // The leaving partner gets the speed the rider had before mounting, not its own
                // earlier speed, and its Traffic reference is cleared.
                cBase.Speed = FMasterOrigSpeed;
                OffLeaderTrafficDo(cBase);
                cBase.Traffic = null;
            }
        }
    }

    private void UpLeaderTrafficDo(CBasePlayer member)
    {
        if (FMasterPlayer == null) return;
        if (member == null) return;
        // On a Motor or Car, partners copy the rider's forced pose (Riding or Sit) and follow as
        // Bike or Beetle. On any other kind they are hidden by setting panel alpha to 0.
        switch (m_eTrafficKind)
        {
            case E_TrafficKind.Motor:
                member.Role.NowForcePose = FMaster.NowForcePose;
                member.Role.FollowType = E_FollowType.Bike;
                member.Role.SetPose(member.Role.NowForcePose);
                break;
            case E_TrafficKind.Car:
                member.Role.NowForcePose = FMaster.NowForcePose;
                member.Role.FollowType = E_FollowType.Beetle;
                member.Role.SetPose(member.Role.NowForcePose);
                break;
            default:
                member.Role.PanelThisObj.alpha = 0;
                break;
        }
    }

    private void OffLeaderTrafficDo(CBasePlayer member)
    {
        if (FMasterPlayer == null) return;
        if (member == null) return;
        // Undoes both UpLeaderTrafficDo branches: clears the forced pose, shows the panel again,
        // refreshes following and stands the partner up.
        member.Role.TrafficSprite = null;
        member.Role.NowForcePose = E_Pose.None;
        member.Role.PanelThisObj.alpha = 1;
        member.RefreshFollowTarget();
        member.Role.SetPose(E_Pose.Stand);
    }


    private void SyncLeaderDirection()
    {
        if (FMasterPlayer == null) return;
        if (FMasterPlayer != null)
        {
            // Records the rider's shown direction and copies it to each found partner. The
            // vehicle's Walk pose is set once per partner slot, so it is not set when there are no
            // partners.
            FMasterPlayer.RecShowDirection();
            for (int i = 1; i <= FMasterPlayer.Team.PartnerNum; i++)
            {
                int iPID = FMasterPlayer.Team.Partner[i].ID;
                CBasePlayer cBase = HumManage.FindPlayer(iPID);
                if (cBase != null && cBase.Role != null)
                    cBase.Role.Direction = FMaster.Direction;
                SetPose(E_Pose.Walk);
            }
        }
    }
    // 设置跟随者的交通工具位置
    public void RefreshSpriteParent()
    {
        // With no partners, the body goes back to the container with its scale kept, and is
        // toggled off and on to refresh it. Otherwise the partner in the last slot (index
        // PartnerNum) takes the body, the cover and the rider's role action for a Motor.
        if (FMasterPlayer == null) return;
        if (RoleSprite == null) return;
        Vector3 v3Spale = RoleSprite.transform.localScale;
        if (FMasterPlayer.Team.PartnerNum == 0)
        {
            RoleSprite.transform.parent = m_gObjTrafficParent.transform;
            RoleSprite.transform.localScale = v3Spale;
            g_Func.SetGOActive(RoleSprite.gameObject, false);
            g_Func.SetGOActive(RoleSprite.gameObject, true);
            return;
        }
        int iPID = FMasterPlayer.Team.Partner[FMasterPlayer.Team.PartnerNum].ID;
        CBasePlayer cBase = HumManage.FindPlayer(iPID);
        if (cBase == null) return;

        switch (m_eTrafficKind)
        {
            case E_TrafficKind.Motor:
                cBase.Role.TrafficSprite = RoleSprite;
                cBase.Role.TrafficCoverSprite = FCoverSprite;
                cBase.Role.LeaderRoleAction = FMaster;
                break;
            case E_TrafficKind.Car:
                switch ((E_Face)Direction)
                {
                    case E_Face.Up:
                    case E_Face.LeftUp:
                    case E_Face.Left:
                    case E_Face.LeftDown:
                    case E_Face.Down:
                        break;
                    case E_Face.RightDown:
                    case E_Face.Right:
                    case E_Face.RightUp:
                        break;
                }
                break;
        }
    }
    private void ChangeShadowSize()
    {
        // On the Sea way the rider's shadow is hidden and the shadow table is not read.
        if (m_eTrafficWay == E_TrafficWay.Sea)
        {
            FMaster.SetShadowActive(false);
            return;
        }
        // The table is indexed by the kind's numeric value, and the result is also kept in
        // m_byIsBigShadow.
        m_byIsBigShadow = gTrafficToolConst.TrafficShadow[(byte)m_eTrafficKind];
        switch(m_byIsBigShadow)
        {
            case 0:
                FMaster.SetShadowKind(false);
                break;
            case 1:
                FMaster.SetShadowKind(true);
                break;
        }
    }
}
