/*
 * Drives one NPC on the map as an NGUI sprite object: it creates or reuses the object, loads body
 * and weapon atlases from the NPC data tables, moves it along patrol, random or event paths, and
 * routes clicks to events, item use or PK requests. GetShowNpc builds the object and calls
 * BeforeStartSet, and Start then adds or removes the click trigger. Every LateUpdate runs the same
 * sequence of steps: it picks the next path node, syncs the weapon frame, steps the position,
 * counts down timed show or hide, and follows a rider's depth. Atlas loads are lazy, through
 * DoCheckShow when the NPC enters the screen rectangle, and OnAtlasChangeDo and
 * OnDownloadCheckAndSetPoseAgain restore pose and direction once an atlas arrives.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Game.Data;
using Game;
using Game.Type;
using Game.Const;
using Game.Type.Role;
using Game.Utility;
using Game.Connect;
using Game.Logic;

using System.Text;

public class CNpcAction : CBaseRoleAction
{

    #region Data Members
    /// <summary>
    /// Data record this view was built from; it decides whether the NPC is treated as a follower
    /// (CFollowNpc) or a map NPC (TMapNpc) throughout the class.
    /// </summary>
    private Game.Type.Role.TBaseNpc FNpcSource;
    /// <summary>
    /// Divisor for the speed level passed to Movement, so a level of 2 gives 0.5 local units per
    /// frame.
    /// </summary>
    private const float C_BaseSpeedLv = 4;
    /// <summary>
    /// Seconds a lying NPC stays on forced step 1 before UpdateSpecialStep moves it to step 2.
    /// </summary>
    private const float C_SpriteChangeCD = 0.2f;
    /// <summary>
    /// Seconds between FinishDo2 and the deferred FinishDo call in LateUpdate.
    /// </summary>
    private const float C_WaitToStand = 0.2f;
    /// <summary>
    /// True while no Movement target is pending; UpdatePathMove only picks a new node while this is
    /// set, and UpdateMoveMent sets it back once the target is reached.
    /// </summary>
    private bool m_bIsArrived = true;
    private bool m_bNeedClickEvent;
    private ushort m_wNpcID;
    private ushort m_wBodyPicNum;
    private global::Game.Type.Role.E_JmaPicSize m_eJmaSize;
    private bool m_bIsHugeScale;
    private string m_strColorTable = string.Empty;
    private ushort m_wWeaponPicNum;
    private UISprite m_WeaponShowSprite;
    private CRoleTriggerCtrl m_cEveTrigger;


    /// <summary>
    /// Chooses how UpdatePathMove advances; only values 3 and 4 ever choose a new node, and 4 also
    /// takes per-node waits from PathWaitTime and stands on arrival.
    /// </summary>
    public byte MotionType;        //0無 1固定不動 2隨機 3路徑循環 4路徑往返 5隨機靜止 ...
    public byte MotionBack;        //移動到尾端時處理 0無意義 1回頭 2從頭 3靜止 4關鍵
    /// <summary>
    /// Default pause in milliseconds at each node, compared against m_fWaitingTime, which also
    /// counts in milliseconds.
    /// </summary>
    public ushort MotionSuspendMs; //移動到尾節點停滯時間
    public double MotionSuspendTime;

    /// <summary>
    /// Rectangle used by PathRandom; X and Y are inclusive lower bounds and width and height give
    /// exclusive upper bounds.
    /// </summary>
    public int MotionX;            //隨機可走的範圍
    public int MotionY;
    public int MotionWidth;
    public int MotionHeight;

    public float FRidWidth;        //騎乘Npc寬度補償
    public float FRidHeight;       //騎乘Npc高度補償

    /// <summary>
    /// Index of the last used node in PathMed; nodes are treated as 1-based by PathReverse, and a
    /// value of 0 means the end-of-path branch is never taken.
    /// </summary>
    public int PathMedIndex;
    /// <summary>
    /// Fixed capacity of 70 nodes; PathRandom writes indices 2 to 30 and PathReverse swaps within 1
    /// to PathMedIndex, so PathMedIndex must stay below 70.
    /// </summary>
    public TPoint[] PathMed = new TPoint[70];
    public int[] PathWaitTime = new int[70];

    /// <summary>
    /// Node currently being walked to; UpdatePathMove reads PathMed and PathWaitTime at this index.
    /// </summary>
    public int WalkMedIndex;

    /// <summary>
    /// Milliseconds already spent waiting at the current node.
    /// </summary>
    private float m_fWaitingTime;
    /// <summary>
    /// Per-frame step for Vector3.MoveTowards, set by Movement as the speed level divided by
    /// C_BaseSpeedLv.
    /// </summary>
    private float fSpeedLV;        //移動速度係數

    /// <summary>
    /// Position of this NPC in the map's NPC array; it is sent to the server on PK and passed to
    /// RunEvent and auto gather.
    /// </summary>
    private int m_iInArrayIndex;

    /// <summary>
    /// Freezes UpdateMoveMent without touching m_bIsArrived, so movement resumes toward the same
    /// target when cleared.
    /// </summary>
    public bool isStopMove = false;

    private Game.Type.NpcKind m_eKind;   // NPC種類

    private Game.Type.E_ShadowSize m_eShadowSize;		//陰影
    /// <summary>
    /// Set by SetForceStep for a lying NPC on step 1; UpdateSpecialStep then advances the step
    /// after C_SpriteChangeCD.
    /// </summary>
    private bool m_bIsNeedToNextStep;   //特殊步，靜止，需切換下一步
    private float m_fWaitToNextStep;    //等待切換下一步的時間
    /// <summary>
    /// Milliseconds left for a timed show or hide; see the NeedWaitTime property.
    /// </summary>
    private float m_fNeedWaitTime;//需要等待多久再進行動作切換
    private E_ShowState m_eShowStatus;//將要進行的顯隱動作

    private byte m_byArriveEffectType;//抵達時需要執行的事件種類

    private UIPanel m_MainPanel;

    /// <summary>
    /// Local-space target of the current Movement; SetPosition syncs it so the NPC does not walk
    /// back to an old target.
    /// </summary>
    private float mfTargetX;
    private float mfTargetY;

    /// <summary>
    /// Speed saved by SetEventMove and restored when the last event node is reached.
    /// </summary>
    private float FBeforeEventMoveSpeed;
    /// <summary>
    /// Number of event nodes still owned by the event system; a value above zero means
    /// MyObjSetActive and DoCheckShow treat the NPC as event-moving.
    /// </summary>
    private byte FTotalEveMoveNode;
    private TPoint[] FEventParaMoveNodes;
    private byte FCurrEventMoveNodeIdx;

    /// <summary>
    /// Facing reapplied to map NPCs in OnAtlasChangeDo once their atlas is ready.
    /// </summary>
    public byte FBeginDirection = 4;
    #endregion

    private static GameObject m_DefaultNpcPrefab = null;
    /// <summary>
    /// Loads the base NPC prefab from Resources on first access and keeps it in a static field for
    /// every later NPC; stays null and is retried if the load fails.
    /// </summary>
    private static GameObject FDefaultNPC
    {
        get
        {
            if (m_DefaultNpcPrefab == null)
            {
                m_DefaultNpcPrefab = (GameObject)Resources.Load("Prefabs/BaseNpc");
            }
            return m_DefaultNpcPrefab;
        }
    }
    /// <summary>
    /// Initialize Npc props
    /// </summary>
    /// <returns></returns>
    public static CNpcAction GetShowNpc(TBaseNpc cNpcInfoSource, int iIndex, int iNpcID, UnityEngine.Object oParent, bool bNeedClickTrigger, string strNpcObjName, string strShowRoleName = null)
    {
        // Nothing can be built without the prefab, so a missing resource makes every call return
        // null.
        if (CNpcAction.FDefaultNPC == null) { return null; }

        // The parent may arrive as a GameObject, a CMap or a Transform; any other type is treated
        // as no parent.
        Transform tParent = null;
        if (oParent != null)
        {
            if (oParent is GameObject)
            {
                tParent = (oParent as GameObject).transform;
            }
            else if (oParent is CMap)
            {
                tParent = (oParent as CMap).transform;
            }
            else if (oParent is Transform)
            {
                tParent = oParent as Transform;
            }
        }

        GameObject g = null;

        Transform tA = null;
        // Without a parent the object is only searched scene-wide by name and never created, so an
        // unknown name returns null.
        if (!tParent)
        {
            g = GameObject.Find(strNpcObjName);
        }
        else
        {
            tA = tParent.FindChild(strNpcObjName);
            if (tA)
            {
                g = tA.gameObject;
            }
            else
            {
                // Under a parent, a missing child is created from the base prefab and named so the
                // next call with the same name reuses it.
                g = NGUITools.AddChild(tParent.gameObject, CNpcAction.FDefaultNPC);
                g.name = strNpcObjName;
            }
        }

        CNpcAction cTmp = null;
        if (g != null)
        {
            cTmp = g.GetComponent<CNpcAction>();
            if (!cTmp)
            {
                cTmp = g.AddComponent<CNpcAction>();
            }
            if (cTmp)
            {
                // Runs before the component's Start, which needs NeedClick from this call to
                // decide whether to add a click trigger.
                cTmp.BeforeStartSet(cNpcInfoSource, iIndex, iNpcID, bNeedClickTrigger, strShowRoleName);
            }
        }
        return cTmp;
    }
    #region Data Access

    /// <summary>
    /// The setters below stay private so identity and picture data change only through
    /// BeforeStartSet and UpdateFNPCInfo.
    /// </summary>
    public int InAryIndex
    {
        get { return m_iInArrayIndex; }
        private set { m_iInArrayIndex = value; }
    }

    public bool NeedClick
    {
        get { return m_bNeedClickEvent; }
        private set { m_bNeedClickEvent = value; }
    }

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

    private byte m_byForceStep = 255;
    /// <summary>
    /// 255 means no forced step; every assignment, including the increment in UpdateSpecialStep,
    /// re-applies the sprite through SetForceStep.
    /// </summary>
    public override byte ForceStep
    {
        get { return m_byForceStep; }
        set
        {
            m_byForceStep = value;
            SetForceStep();
        }
    }

    /// <summary>
    /// Value is in milliseconds. While the status is TimeHide the object is inactive and LateUpdate
    /// stops, so the countdown is moved to an Invoke; for example 1500 schedules EndTimeHide after
    /// 1.5 seconds, replacing any earlier schedule.
    /// </summary>
    public float NeedWaitTime
    {
        get { return m_fNeedWaitTime; }
        set
        {
            m_fNeedWaitTime = value;
            // Set ShowStatus to TimeHide before assigning this value, since the Invoke is only
            // scheduled when the status is already TimeHide.
            if (m_eShowStatus != E_ShowState.TimeHide)
                return;
            CancelInvoke("EndTimeHide");
            if (m_fNeedWaitTime > 0)//隱藏時物件關閉, LateUpdate 不跑, 改由 Invoke 計時
                Invoke("EndTimeHide", m_fNeedWaitTime / 1000f);
        }
    }

    /// <summary>
    /// Hide and TimeHide deactivate the object, Visible and TimeVisible activate it; any other
    /// state only stores the value.
    /// </summary>
    public E_ShowState ShowStatus
    {
        get { return m_eShowStatus; }
        set
        {
            m_eShowStatus = value;
            switch (m_eShowStatus)
            {
                case E_ShowState.Hide:
                case E_ShowState.TimeHide:
                    MyObjSetActive(false);
                    break;
                case E_ShowState.Visible:
                case E_ShowState.TimeVisible:
                    MyObjSetActive(true);
                    break;
                default:
                    break;
            }
        }
    }

    private UISprite WeaponShowSprite
    {
        get { return m_WeaponShowSprite; }
        set { m_WeaponShowSprite = value; }
    }

    public CRoleTriggerCtrl FEveTrigger
    {
        get { return m_cEveTrigger; }
        private set { m_cEveTrigger = value; }
    }

    public Game.Type.Role.TBaseNpc DataSrc
    {
        get { return FNpcSource; }
    }

    /// <summary>
    /// Reads and writes the local position directly; without a transform the getter returns -65500
    /// and the setter does nothing.
    /// </summary>
    public float MapX
    {
        get
        {
            if (!transform) { return -65500f; }
            return transform.localPosition.x;
        }
        set
        {
            if (!transform) { return; }
            transform.localPosition = new Vector3(value, transform.localPosition.y);
        }
    }
    public float MapY
    {
        get
        {
            if (!transform) { return -65500f; }
            return transform.localPosition.y;
        }
        set
        {
            if (!transform) { return; }
            // Map Y is stored negated in local space, so assigning 50 places the object at -50;
            // values already zero or below are kept.
            if (value > 0) { value = -value; } //這裡需要設正負, 左邊是正上右下為負
            transform.localPosition = new Vector3(transform.localPosition.x, value);
        }
    }
    public float ObjX
    {
        get { return mfTargetX; }
    }
    public float ObjY
    {
        get { return mfTargetY; }
    }
    public bool IsArrive
    {
        get { return m_bIsArrived; }
    }

    public byte ArriveEffectType
    {
        get { return m_byArriveEffectType; }
        set { m_byArriveEffectType = value; }
    }

    public UISprite BodySprite
    {
        get { return this.RoleSprite; }
    }
    #endregion

    /// <summary>
    /// Deactivating also tells the event manager to drop this NPC from its moving list, so a hidden
    /// NPC is not waited on by an event move.
    /// </summary>
    private void MyObjSetActive(bool bActive)
    {
        g_Func.SetGOActive(gameObject, bActive);
        if (!bActive)//隱藏時需要強制收回事件
        {
            if (FTotalEveMoveNode > 0)
            {
                WL.GameManager.EventManage.SignEventMovingMapNpc(this, false);
            }
        }
    }

    /// <summary>
    /// Adds the atlas frame's height, its bottom padding less 24, and the sprite's local Y; for a
    /// frame 100 high with padding 30 at Y -32 the result is 100 + 6 - 32 = 74. Returns 0 when no
    /// sprite or frame is found.
    /// </summary>
    public float FeetToBodyLocalHeight
    {
        get 
        {
            if (RoleSprite == null) { return 0; }
            UISpriteData sData = RoleSprite.GetAtlasSprite();
            if (sData == null) { return 0; }
            float fFeetToBody = sData.height + (sData.paddingBottom - 24) + RoleSprite.transform.localPosition.y;
            return fFeetToBody;
        }
    }

    /// <summary>
    /// Same frame data without the offsets: height plus bottom padding, or 0 when the sprite or
    /// frame is missing.
    /// </summary>
    public float FeeLocalHeight
    {
        get
        {
            if (RoleSprite == null) { return 0; }
            UISpriteData sData = RoleSprite.GetAtlasSprite();
            if (sData == null) { return 0; }
            return sData.height + sData.paddingBottom;
        }
    }

    /// <summary>
    /// 不知道有無甚麼副作用的初始化函數
    /// </summary>
    /// <param name="iNpcID"></param>
    public void BeforeStartSet(TBaseNpc cNpcInfoSource, int iInAryIdx, int iNpcID, 
        bool bNeedBaseClick, string strShowRoleName = null)
    {
        // Copies per-id picture data from NpcData, so it must run before LoadBodyPic or
        // DoCheckShow use BodyPicNum, ColorTable and JmaSize.
        m_MainPanel = this.gameObject.GetComponent<UIPanel>();
        FNpcSource = cNpcInfoSource;
        InAryIndex = iInAryIdx;
        NeedClick = bNeedBaseClick;
        NpcID = Convert.ToUInt16(iNpcID);
        BodyPicNum = Game.Data.DataMgrs.NpcData.GetBodyPicNum(iNpcID);
        JmaSize = Game.Data.DataMgrs.NpcData.GetBodySizeKind(iNpcID);
        // Picture box size used by DoCheckShow: 128 when the size kind converts to 0, otherwise
        // 256.
        FJmaWH = (byte)JmaSize == 0 ? 128 : 256;
        IsHuge = Game.Data.DataMgrs.NpcData.GetVisibleKind(iNpcID);
        ColorTable = Game.Data.DataMgrs.NpcData.GetColorTable(iNpcID);
        WeaponNum = Game.Data.DataMgrs.NpcData.GetWeaponPicNum(iNpcID);
        m_eKind = (Game.Type.NpcKind)global::Game.Data.DataMgrs.NpcData.GetKind(iNpcID);
        m_eShadowSize = (global::Game.Type.E_ShadowSize)global::Game.Data.DataMgrs.NpcData.GetShadowSize(iNpcID);
        
        // A caller-supplied display name wins; otherwise the table name for the id is used.
        if (string.IsNullOrEmpty(strShowRoleName))
        {
            SetRoleName(Game.Data.DataMgrs.NpcData.GetName(iNpcID), E_HumKind.MapNpc);
        }
        else { SetRoleName(strShowRoleName, E_HumKind.MapNpc); }

        if (Game.Data.DataMgrs.NpcData.IsNoShowName(iNpcID)) { SetNameShow(false); }
        else { SetNameShow(true); }

        // Picture, animated picture and entrance kinds, and shadow size 2, start without a shadow;
        // LoadBodyPic sets the shadow again from m_eShadowSize once the atlas is applied.
        if ((m_eKind == Game.Type.NpcKind.Npc_Pic) ||
            (m_eKind == Game.Type.NpcKind.Npc_AniPic) ||
            (m_eKind == Game.Type.NpcKind.Npc_Entrace) ||
            (global::Game.Data.DataMgrs.NpcData.GetShadowSize(iNpcID) == 2))
        {
            SetShadowActive(false);
        }
    }
    #region MonoBehaviorFunctions

    protected override UIPanel MyPanel
    {
        get
        {
            // Cached on first use so later depth changes hit the same panel.
            if (m_Panel == null)
            {
                m_Panel = this.GetComponent<UIPanel>();
            }
            return m_Panel;
        }
    }

    protected override void Awake()
    {
        base.Awake();
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();

        // Runs after BeforeStartSet, which GetShowNpc calls right after adding the component, so
        // NeedClick is already known here.
        CheckTrigAndLoad();
    }

    protected override void OnDestroy()
    {
        this.FNpcSource = null;
        base.OnDestroy();
    }

    // Update is called once per frame
    protected override void LateUpdate()
    {
        #region Base Work
        base.LateUpdate();
        // Entrance NPCs are pushed 70 depth levels down after the base update, with a floor of 2;
        // a depth of 100 becomes 30, and 50 would become -20 and is clamped to 2.
        if (bUpdateDepth && m_eKind == Game.Type.NpcKind.Npc_Entrace) // 出入口層級永遠要在玩家(100層)底下一點點
        {
            MyPanel.depth -= 70;
            if (MyPanel.depth < 2)
            {
                MyPanel.depth = 2;
            }
        }
        #endregion
        #region DerivedWork
        // UpdatePathMove picks the next node before UpdateMoveMent steps toward it, so a new
        // target is moved on in the same frame.
        UpdatePathMove();
        UpdateWeaponPic();
        UpdateMoveMent();
        UpdateVisible();
        UpdateRidingState();

        if (this.IsWalking)
        {
            // While tween walking, the facing is taken from the current world position toward the
            // tween's end point.
            this.Direction = GetFace(this.transform.position, SprTweenPos.to);
        }

        UpdateSpecialStep();
        // Deferred finish started by FinishDo2; WalkTo and FollowTargetWalkTo cancel it, so only
        // an NPC that stays idle for C_WaitToStand seconds finishes.
        if (m_bNeedStand)
        {
            m_fWaitStand += Time.deltaTime;
            if (m_fWaitStand > C_WaitToStand)
            {
                m_fWaitStand = 0f;
                m_bNeedStand = false;
                this.FinishDo();
            }
        }
        #endregion
    }
#endregion

    #region ExtraPublicFunctions
    /// <summary>
    /// 僅供怪物資料在 切換地圖設定時使用
    /// </summary>
    public void MovieNpcShow()
    {
        // Loads the body only when no atlas is set, but always reloads the weapon with a fixed
        // color string and no delete check.
        if (RoleSprite && RoleSprite.atlas == null)
        {
            LoadBodyPic();
        }

        LoadWeaponPic(true, "444444444444444444444444444444444444", true);

        if (WeaponShowSprite)
        {
            // Puts the weapon sprite at local Y -100, the same placement used by UpdateFNPCInfo.
            WeaponShowSprite.transform.localPosition = new Vector3(WeaponShowSprite.transform.localPosition.x, -100f, WeaponShowSprite.transform.localPosition.z);
            g_Func.SetGOActive(WeaponShowSprite.gameObject, true);
        }

        // An object left inactive is switched back on only when its stored status asks for it to
        // be visible.
        if (!this.gameObject.activeSelf)
        {
            if ((ShowStatus == E_ShowState.Visible) || (ShowStatus == E_ShowState.TimeVisible))
            {
                g_Func.SetGOActive(this.gameObject, true);
            }
        }
    }

    /// <summary>
    /// Lazy load only: each part is loaded if its sprite exists and has no atlas yet, so repeated
    /// calls cost nothing once both are loaded.
    /// </summary>
    public void FollowNpcCheckShow()
    {
        if (RoleSprite && RoleSprite.atlas == null)
        {
            LoadBodyPic();
        }

        if (WeaponShowSprite && WeaponShowSprite.atlas == null)
        {
            LoadWeaponPic(true, string.Empty, true);
        }
    }

    /// <summary>
    /// Unlike the other show checks, this always reloads the body and reloads the weapon in the
    /// given color; with no delete check, a weapon number of 0 keeps any existing weapon sprite.
    /// </summary>
    public void ItemFormFNpcCheckShow(string strColor)
    {
        if (RoleSprite)
        {
            LoadBodyPic();
        }

        LoadWeaponPic(true, strColor, false);
    }

    /// <summary>
    /// Used for screen culling: entering the visible rectangle loads missing atlases and shows the
    /// panel; leaving it hides the panel only when bLoad is false, and an event-moving NPC stays
    /// visible so the event can watch it.
    /// </summary>
    public void DoCheckShow(Rect rScreenAvailable, bool bLoad = true) {
        if (RoleSprite == false) { return; }
        //1. 先確認現在此Npc需不需要load body
        Vector2 vCurrPos = new Vector2(transform.localPosition.x, transform.localPosition.y);

        // Test box starts 64 units left of the NPC and has FJmaWH for both sides, so a 256 picture
        // uses a 256 by 256 box.
        Rect r = new Rect(vCurrPos.x - 64f, vCurrPos.y, FJmaWH, FJmaWH);
        if (rScreenAvailable.Overlaps(r))//進入顯示範圍, 需要呼叫
        {
            if (RoleSprite && RoleSprite.atlas == null)
            {
                LoadBodyPic();
            }

            
            if (WeaponShowSprite && WeaponShowSprite.atlas == null)
            {
                LoadWeaponPic(true, string.Empty, true);
            }
            if (m_MainPanel != null) { m_MainPanel.alpha = 1; }
        }
        else//移出了顯示範圍
        {
            if (!bLoad) {
                if ((WL.GameManager != null) && (WL.GameManager.EventManage != null))
                {
                    // Skips hiding while map NPCs are moving for an event and this NPC still has
                    // event nodes.
                    if (WL.GameManager.EventManage.C_MapNpcMoving && FTotalEveMoveNode > 0)
                    {
                        return;
                    }
                }
                if (m_MainPanel != null) { m_MainPanel.alpha = 0; }
            }
        }
    }
#endregion

#region PrivateFunctions
    /// <summary>
    /// Keeps the click trigger in line with NeedClick: a clickable NPC without one gets a trigger
    /// bound to OnClickMe by name, and a non-clickable NPC loses any trigger it has.
    /// </summary>
    private void CheckTrigAndLoad()
    {
        if (RoleSprite == null)
        {
            return;
        }

        FEveTrigger = this.gameObject.GetComponent<CRoleTriggerCtrl>();

        if (!FEveTrigger && NeedClick)
        {
            FEveTrigger = this.gameObject.AddComponent<CRoleTriggerCtrl>();
            FEveTrigger.MainSprite = RoleSprite;
            FEveTrigger.AddTrigger(E_TriggerAddType.onClick, this, "OnClickMe");
        }
        else if ((bool)FEveTrigger && !NeedClick)
        {
            g_Func.DestroyAndGC(FEveTrigger, false, false, false);
        }
    }

    /// <summary>
    /// Returns whether the body sprite ends with an atlas. A cache miss starts a download when
    /// allowed, and scale, offset, collider and shadow are reapplied on every call even when the
    /// atlas is still missing.
    /// </summary>
    bool LoadBodyPic(bool bDownload = true)
    {
        if (BodyPicNum > 0 && RoleSprite)
        {
            UIAtlas uOwner = RoleSprite.atlas;
            // The atlas is looked up by body picture number and color table, so both must be set
            // by BeforeStartSet or UpdateFNPCInfo first.
            RoleSprite.atlas = WL.GameManager.AtlasManager.GetAtlas_Npc((ushort)BodyPicNum, ColorTable);
            if (RoleSprite.atlas != null)
            {
                // A new atlas needs the direction, animation frame list and pose reapplied, or the
                // sprite name would point into the old atlas.
                SetShowDirection(Direction);
                if (SpriteAnim != null)
                {
                    SpriteAnim.RebuildSpriteList();
                }
                SetPose(CurrPose);
                RoleSprite.MakePixelPerfect();
            }
            else if (RoleSprite.atlas == null && bDownload)
            {
                DoAtlasDownload(RoleSprite, (ushort)BodyPicNum, ColorTable, E_PrefabUseType.NpcAtlas);
            }

            // The trigger is told only when the atlas reference actually changed, so repeated
            // loads do not rebuild its hit area.
            if (uOwner != RoleSprite.atlas)
            {
                //換圖時的回呼
                if (this.FEveTrigger != null)
                {
                    FEveTrigger.OnChangeSpriteAtlasDo(RoleSprite);
                }
            }
            if (this.IsHuge)
            {
                this.RoleSprite.transform.localScale = new Vector3(2, 2, 1);
            }
            else
            {
                this.RoleSprite.transform.localScale = new Vector3(1, 1, 1);
            }

            // Feet are lined up by a downward offset that doubles for huge NPCs: 256 pictures sit
            // at -100 or -200, 128 pictures at -32 or -64.
            if (this.JmaSize == E_JmaPicSize._256)
            {
                int offsetY = IsHuge ? -200 : -100;
                this.RoleSprite.transform.localPosition = new Vector3(RoleSprite.transform.localPosition.x, offsetY, RoleSprite.transform.localPosition.z);
             }
            else if (this.JmaSize == E_JmaPicSize._128)//jma尺寸為128的NPC
            {
                int offsetY = IsHuge ? -64 : -32;
                this.RoleSprite.transform.localPosition = new Vector3(RoleSprite.transform.localPosition.x, offsetY, RoleSprite.transform.localPosition.z);
            }

            //BoxCollider需要因圖片尺寸不同而進行更新
            CRoleTriggerCtrl cTmpTrigger = (this.transform.gameObject as GameObject).GetComponent<CRoleTriggerCtrl>();
            if (cTmpTrigger != null) { cTmpTrigger.DoCalcColliderCenter(true); }
            if (m_eShadowSize == E_ShadowSize.Hide)
            {
                SetShadowActive(false);
            }
            else if (m_eShadowSize == E_ShadowSize.Small)
            {
                SetShadowActive(true); ///Npc進場時才不會先顯示大陰影
                SetShadowKind(false);
            }
            else if (m_eShadowSize == E_ShadowSize.Big)
            {
                SetShadowActive(true);
                SetShadowKind(true);
            }
        }
        return RoleSprite != null && RoleSprite.atlas != null;
    }

    /// <summary>
    /// Runs after an atlas change for one of this NPC's sprites: it redoes pixel-perfect sizing and
    /// restores the double scale of huge NPCs, then realigns a follower with its rider or resets a
    /// map NPC's facing and resumes its walk.
    /// </summary>
    public void OnAtlasChangeDo(UISprite cTarSp, Game.Type.E_PrefabUseType ePrefabUseType)
    {
        if (cTarSp == null)
        {
            return;
        }
        this.GetOneSpriteToMakePixelPerfect();
        if (this.IsHuge && this.RoleSprite != null)
        {
            this.RoleSprite.transform.localScale = new Vector3(2, 2, 1);
        }

        if (this.FNpcSource == null)
        {
            return;
        }

        if (this.FNpcSource is CFollowNpc)
        {
            CFollowNpc fNpc = (this.FNpcSource as CFollowNpc);
            Game.Data.COneNpcData oneData = Game.Data.DataMgrs.NpcData.FindOne(this.FNpcSource.ID);
            // An id of 0 means the NPC table has no entry, so rider adjustment is skipped.
            if (oneData.ID == 0)
            {
                return;
            }
            if (ePrefabUseType == Game.Type.E_PrefabUseType.NpcAtlas)
            {
                fNpc.AdjRidingMasterPose(oneData.GRole);
                fNpc.AdjRidingMasterHeight(oneData);
            }
            if (fNpc.CurrRidingMaster != null)
            {
                this.Direction = (this.FNpcSource as CFollowNpc).CurrRidingMaster.Direction;
            }
        }
        else if (this.FNpcSource is Game.Type.Role.TMapNpc)
        {
            SetShowDirection(this.FBeginDirection);
            if (!this.IsArrive)
            {
                // Resumes the interrupted walk toward the stored target at speed level 2.
                Movement(this.mfTargetX, this.mfTargetY, 2);
            }
        }


    }

    /// <summary>
    /// Only body atlas downloads matter here; a follower gets its pose and direction again, and a
    /// map NPC applies a pending server motion and forced step, then resumes any unfinished walk.
    /// </summary>
    public void OnDownloadCheckAndSetPoseAgain(Game.Type.E_PrefabUseType ePrefabUseType)
    {
        if (ePrefabUseType == Game.Type.E_PrefabUseType.NpcAtlas)
        {
            CFollowNpc fNpc = GetFollowNpc();
            if (fNpc != null)
            {
                SetPose(fNpc.Pose_Kind);
                SetShowDirection(Direction);
            }

            TMapNpc mNpc = GetMapNpc();
            if (mNpc != null)
            {
                // E_Pose.None means the server sent no motion, so the current pose is assigned to
                // Pose_Kind again instead.
                if (mNpc.GetSerMotion() != E_Pose.None)
                {
                    mNpc.Pose_Kind = mNpc.GetSerMotion(true);
                }
                else
                {
                    mNpc.Pose_Kind = mNpc.Pose_Kind;
                }

                // 255 means no forced step is pending from the server.
                if (mNpc.GetSerForceStep() != 255)
                {
                    mNpc.SetForceStep(mNpc.GetSerForceStep(true));
                }
                if (!this.IsArrive)
                {
                    Movement(this.mfTargetX, this.mfTargetY, 2);
                }
            }
        }
    }

    /// <summary>
    /// Finds or, when allowed, creates the "Equip_Hand" child holding the weapon sprite and caches
    /// it; a new sprite starts inactive, and LoadWeaponPic switches it on once an atlas is found.
    /// </summary>
    private void GetWpSp(bool bCreateOnNotExists)
    {
        if (this.m_WeaponShowSprite != null) { return; }
        Transform t = this.transform.FindChild("Equip_Hand");
        if (!t && bCreateOnNotExists) {
            GameObject g = NGUITools.AddChild(this.gameObject);
            t = g.transform;
            t.name = "Equip_Hand";
        }
        
        if (t != null)
        {
            m_WeaponShowSprite = t.GetComponent<UISprite>();
            if (!m_WeaponShowSprite)
            {
                m_WeaponShowSprite = t.gameObject.AddComponent<UISprite>();
            }
            g_Func.SetGOActive(t.gameObject, false);
        }
    }

    /// <summary>
    /// Returns the owner only for follower NPCs and null otherwise; FinishDo passes the result to
    /// the hanging net manager.
    /// </summary>
    public CBasePlayer GetMyMaster()
    {
        CBasePlayer fMaster = null;
        if (this.FNpcSource == null)
        {
            return fMaster;
        }
        if (this.FNpcSource is CFollowNpc)
        {
            CFollowNpc fNpc = (this.FNpcSource as CFollowNpc);
            return fNpc.MyMaster;
        }
        return fMaster;
    }

    public CFollowNpc GetFollowNpc()
    {
        CFollowNpc fNpc = null;
        if (this.FNpcSource == null)
        {
            return fNpc;
        }
        if (this.FNpcSource is CFollowNpc)
        {
            fNpc = (this.FNpcSource as CFollowNpc);
            return fNpc;
        }
        return fNpc;
    }

    public TMapNpc GetMapNpc()
    {
        TMapNpc mNpc = null;
        if (this.FNpcSource == null)
        {
            return mNpc;
        }
        if (this.FNpcSource is TMapNpc)
        {
            mNpc = (this.FNpcSource as TMapNpc);
            return mNpc;
        }
        return mNpc;
    }

    /// <summary>
    /// With bCheckDelete set, a weapon number of 0 destroys the weapon child and clears the cache;
    /// otherwise the equipment atlas is fetched by weapon number and color, or downloaded when
    /// missing.
    /// </summary>
    private void LoadWeaponPic(bool bDownload = true, string strColor = "", bool bCheckDelete = true)
    {
        GetWpSp(this.WeaponNum > 0);

        if (bCheckDelete && WeaponNum <= 0)
        {
            if (WeaponShowSprite)
            {
                g_Func.DestroyAndGC(WeaponShowSprite.gameObject, false, false, false);
                WeaponShowSprite = null;
            }
            return;
        }

        if (WeaponShowSprite)
        {
            WeaponShowSprite.atlas = WL.GameManager.AtlasManager.GetAtlas_Equip((ushort)WeaponNum, strColor);
            if (WeaponShowSprite.atlas)
            {
                g_Func.SetGOActive(WeaponShowSprite.gameObject, true);
                WeaponShowSprite.MakePixelPerfect();
            }
            else if (!WeaponShowSprite.atlas && bDownload)
            {
                // An empty color is replaced by the fixed default color string before download.
                if (strColor == string.Empty)
                {
                    strColor = "444444444444444444444444444444444444";
                }
                DoAtlasDownload(WeaponShowSprite, (ushort)this.WeaponNum, strColor, E_PrefabUseType.NpcWeapon);
            }
        }
    }

    /// <summary>
    /// Followers always show the weapon frame matching the body frame; other NPCs blank the weapon
    /// frame while standing or posing None, so the weapon is drawn only during other poses.
    /// </summary>
    private void UpdateWeaponPic()
    {
        if (!WeaponShowSprite || !RoleSprite) { return; }

        if (this.FNpcSource is CFollowNpc)
        {
            WeaponShowSprite.spriteName = RoleSprite.spriteName;
        }
        else
        {
            if (CurrPose == E_Pose.Stand || CurrPose == E_Pose.None)
            {
                WeaponShowSprite.spriteName = string.Empty;
            }
            else
            {
                WeaponShowSprite.spriteName = RoleSprite.spriteName;
            }

        }
    }

    /// <summary>
    /// Copies the current atlas and frame into cTarget and sets up its animation for the given pose
    /// and face; cTarget must be non-null, and the reference itself is never replaced.
    /// </summary>
    public void CloneBodySpriteTo(ref UISprite cTarget, E_Pose eTarPose = Game.Type.E_Pose.Stand, E_Face eTarFace = Game.Type.E_Face.RightDown)
    {
        if (RoleSprite == null)
        {
            return;
        }
        cTarget.atlas = RoleSprite.atlas;
        cTarget.MakePixelPerfect();
        cTarget.spriteName = RoleSprite.spriteName;
        UISpriteAnimation cTarAnim = (cTarget.gameObject as GameObject).GetComponent<UISpriteAnimation>();
        if (!cTarAnim)
        {
            cTarAnim = (cTarget.gameObject as GameObject).AddComponent<UISpriteAnimation>();
        }
        CommSetSpriteAnim(cTarAnim, eTarPose, (byte)eTarFace);
    }

    /// <summary>
    /// Followers react only while the local player owns them and the hotkey form is choosing an
    /// item, and the item is used on them. Other NPCs may start a PK request; otherwise their map
    /// event runs, and gather NPCs also start auto gathering.
    /// </summary>
    private void OnClickMe()
    {
        if (!WL.GameManager) { return; }

        global::Cplayer currP = WL.InGamePlayer;
        if (this.FNpcSource is CFollowNpc)
        {
            CFollowNpc cNpc = (this.FNpcSource as CFollowNpc);
            
            if (currP != null && 
                cNpc.MasterID == currP.ID && 
                UIHandle.UI_HotKeyForm != null &&
                UIHandle.UI_HotKeyForm.HotKeyState == E_HotKeyState.Choosing &&
                UIHandle.UI_HotKeyForm.HotKey_Kind > 0)//目前正在使用道具中
            {
                UIHandle.UI_HotKeyForm.ClickFollowNpc(cNpc);
            }
        }
        else
        {
            if (!currP) { return; }
            if (!WL.GameManager.EventManage) { return; }
            if ((UnityEngine.Object)WL.GameManager.JoinFightMnager != null
                && CSceneDataManager.Instance != null)
            {
                // PK handling applies only when bit 0 of the scene limit type is clear and the
                // join type is War_PkMapNPC; a CanPk value of 1, fishing, bathing or auto
                // gathering each shows a message and stops.
                if ((CSceneDataManager.Instance.FindLimitType(currP.SceneNum) & 1) == 0
                && WL.GameManager.JoinFightMnager.JoinType == E_WarType.War_PkMapNPC)
                {
                    if (DataMgrs.NpcData.FindOne(NpcID).CanPk == 1)
                    {
                        WL.GameManager.FlyMsgManager.AddMsg("不可PK");
                        return;
                    }
                    else if (currP.isDoFishing)
                    {
                        WL.GameManager.FlyMsgManager.AddMsg("正在釣魚中，取消動作");
                        return;
                    }
                    else if (currP.isDoBathinHome)
                    {
                        WL.GameManager.FlyMsgManager.AddMsg("洗澡中，取消動作");
                        return;
                    }
                    else if (currP.isAutoGather)
                    {
                        WL.GameManager.FlyMsgManager.AddMsg("自動採集中，取消動作");
                        return;
                    }
                    else
                    {
                        // The request payload is a leading character 3, then the NPC id and the
                        // array index encoded by CBaseConnect; the selection and PK button are
                        // then reset and the click ends here.
                        WL.GameManager.FConnect.SedMessage(11, 2, '\u0003' + CBaseConnect.IntToChar(NpcID) + CBaseConnect.WordToChar((ushort)InAryIndex));
                        WL.GameManager.JoinFightMnager.ClearSelect();
                        if (CMainForm.Instance != null)
                        {
                            CMainForm.Instance.SetPKBtnStatus(UIButtonColor.State.Normal);
                        }
                        return;
                    }
                }
            }
            // The event is looked up by array index, not NPC id.
            WL.GameManager.EventManage.RunEvent(InAryIndex);
            if (Game.Utility.gGameRuleFunc.IsGatherMapNpc(NpcID))
            {
                currP.DoStartAutoGather(InAryIndex);
            }
        }
    }

    /// <summary>
    /// Moves at a fixed fSpeedLV per frame, not scaled by frame time, until the position equals the
    /// target exactly; MoveTowards lands exactly on the target, so the equality check does end the
    /// walk.
    /// </summary>
    private void UpdateMoveMent()
    {
        if (mMyTrans == null)
        {
            mMyTrans = transform;
        }
        if (mMyTrans)
        {
            if (isStopMove) { return; }
            //假如尚未抵達目的地 繼續走
            if (m_bIsArrived == false)
            {
                if (mMyTrans.localPosition.x != mfTargetX || mMyTrans.localPosition.y != mfTargetY)
                {
                    // With speed level 2, fSpeedLV is 0.5, so a target 100 units away takes 200
                    // frames.
                    mMyTrans.localPosition = Vector3.MoveTowards(mMyTrans.localPosition, new Vector3(mfTargetX, mfTargetY, mMyTrans.localPosition.z), 1 * fSpeedLV);
                }
                else
                {
                    m_bIsArrived = true;

                    /// 如果是角色在動, 怪不能停下來, 因為角色動會換圖, 但是
                    /// 怪物不會換圖, 但會換態,
                    /// "把 None 換成 Stand 的姿勢..."
                    /// 因此只要是抵達就停下來!
                    if (MotionType == 4)
                    {
                        SetPose(Game.Type.E_Pose.Stand);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ignored if the status changed before the Invoke fired; clearing NeedWaitTime also cancels
    /// any other pending EndTimeHide.
    /// </summary>
    private void EndTimeHide()
    {
        if (m_eShowStatus != E_ShowState.TimeHide)
            return;
        NeedWaitTime = 0f;
        MyObjSetActive(true);
    }

    /// <summary>
    /// Counts the timed show or hide down in milliseconds each frame; plain Hide or Visible drops
    /// any pending wait, and when the wait runs out TimeVisible hides the object and TimeHide shows
    /// it.
    /// </summary>
    private void UpdateVisible()
    {
        if (this.NeedWaitTime > 0)
        {
            if (ShowStatus == E_ShowState.Hide || this.ShowStatus == E_ShowState.Visible)
            {
                this.NeedWaitTime = 0f;
                return;
            }
            this.NeedWaitTime -= Time.deltaTime * 1000;
            if (NeedWaitTime <= 0)
            {
                this.NeedWaitTime = 0f;
                switch (this.ShowStatus)
                {
                    case E_ShowState.TimeHide:
                        MyObjSetActive(true);
                        break;
                    case E_ShowState.TimeVisible:
                        MyObjSetActive(false);
                        break;
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// While arrived, waits MotionSuspendMs (or the node's PathWaitTime for type 4) and then picks
    /// the next node by MotionType and MotionBack, starting a speed-2 Movement and resetting the
    /// wait.
    /// </summary>
    private void UpdatePathMove()
    {
        bool iFlag = false;
        if (m_bIsArrived)
        {
            float waitTime = MotionSuspendMs;
            if (MotionType == 4) { waitTime = PathWaitTime[WalkMedIndex]; }
            // Wait is in milliseconds; with MotionSuspendMs 500 the NPC pauses about half a second
            // before the next node.
            if (m_fWaitingTime <= waitTime)//假如還沒超出應停滯的時間 
            {
                m_fWaitingTime += Time.deltaTime * 1000;
            }
            else
            {
                // End of path: type 3 refills random nodes and restarts at 1, type 4 with
                // MotionBack 2 reverses the list and restarts at 0, and MotionBack 3 restarts at 0
                // without reversing.
                if (PathMedIndex > 0 && WalkMedIndex >= PathMedIndex)//移動到終點~ 假如還是沒走完
                {
                    switch (MotionType)
                    {
                        case 1: // 不動
                            break;
                        case 3: // 路線循環
                            PathRandom();
                            WalkMedIndex = 1;
                            iFlag = true;
                            break;
                        case 4: // 路線往返
                            switch (MotionBack) // Npc回頭處理
                            {
                                case 1: // Npc回頭&讀取清單
                                    break;
                                case 2: // Npc從頭開始
                                    PathReverse();
                                    WalkMedIndex = 0;
                                    iFlag = true;
                                    break;
                                case 3: // Npc就地靜止
                                    WalkMedIndex = 0;
                                    iFlag = true;
                                    break;
                            }
                            break;
                    }
                }
                else
                {
                    // Not at the end: types 3 and 4 (MotionBack 2 or 3) advance one node, while
                    // other types and MotionBack 1 never move on.
                    switch (MotionType)
                    {
                        case 1: // 不動
                        case 5: // 靜止
                        case 6:
                            break;
                        case 3: // 路線循環
                            WalkMedIndex++;
                            iFlag = true;
                            break;
                        case 4: // 路線往返
                            switch (MotionBack) // Npc回頭處理
                            {
                                case 1: // Npc回頭&讀取清單
                                    break;
                                case 2: // Npc回頭
                                    WalkMedIndex++;
                                    iFlag = true;
                                    break;
                                case 3: // Npc就地靜止
                                    WalkMedIndex++;
                                    iFlag = true;
                                    break;
                            }
                            break;
                    }
                }


                if (iFlag)
                {
                    // Node coordinates are cast to ushort and Movement then negates a positive Y
                    // into local space.
                    Movement((ushort)PathMed[WalkMedIndex].x, (ushort)PathMed[WalkMedIndex].y, 2);
                    m_fWaitingTime = 0;
                }



            }
        }
    }

    public void SetBaseOffSetY(int iBaseOffSetY)
    {
        BaseOffSetY = iBaseOffSetY;
    }
    #endregion
    #region PublicFunctions
    /// <summary>
    /// Initialize Npc position
    /// </summary>
    /// <param name="fMapX"></param>
    /// <param name="fMapY"></param>
    public override void SetPosition(float fMapX, float fMapY)
    {
        // After the base places the object, the target is synced to the new position so
        // UpdateMoveMent does not walk back to an old target.
        if (!transform) { return; }
        base.SetPosition(fMapX, fMapY);
        mfTargetX = transform.localPosition.x;
        mfTargetY = transform.localPosition.y;
    }

    /// <summary>
    /// Walk to target
    /// </summary>
    /// <param name="targetX"></param>
    /// <param name="targetY"></param>
    /// <param name="bySpeedLV"></param>
    public void Movement(float targetX, float targetY, byte bySpeedLV)
    {
        // Sets a new target and marks the NPC as not arrived; facing and walk pose change only
        // when the target differs from the current position.
        mfTargetX = targetX;
        if (targetY > 0)
        {
            // A target Y of 120 becomes -120; zero or negative values are used as given.
            targetY = -targetY; //指定位置時 是用左手座標(上正下負 與顯示座標相同), 但設定角色位置時要用右手座標(上負下正)
        }
        mfTargetY = targetY;
        if (transform.localPosition.x != mfTargetX || transform.localPosition.y != mfTargetY)
        {
            this.Direction = GetFace(transform.localPosition, new Vector3(mfTargetX, mfTargetY, transform.localPosition.z));
            SetPose(Game.Type.E_Pose.Walk);
        }


        // Speed level 2 gives 2 / 4 = 0.5 local units per frame.
        fSpeedLV = bySpeedLV / C_BaseSpeedLv;
        m_bIsArrived = false;
    }

    public override void SetPose(Game.Type.E_Pose ePose)
    {
        // Any pending lying-step advance is cancelled first, since a new pose restarts the step
        // logic.
        ClearSpecialStep();
        base.SetPose(ePose);
        // Huge NPCs skip pixel-perfect sizing here; ManualCheckBodySprite and OnAtlasChangeDo set
        // their double scale.
        if (!IsHuge)
        {
            RoleSprite.MakePixelPerfect();
        }

        // A forced step must be reapplied after the base pose resets the frame name.
        if (ForceStep != 255)
        {
            SetForceStep();
        }

        this.DoFixNpcSitDir(Direction);

    }

    /// <summary>
    /// Only while sitting, Up, Left, Down and Right snap to 1, 3, 5 and 7, and other facings pass
    /// through; with bDoChange false the value is only returned, as SetShowDirection uses it.
    /// </summary>
    private int DoFixNpcSitDir(int iDir, bool bDoChange = true)
	{
        byte byDir = (byte)iDir;
		if (this.CurrPose == Game.Type.E_Pose.Sit) {
			switch ((Game.Type.E_Face)this.Direction) {
				case Game.Type.E_Face.Up:
					byDir = 1;
					break;
				case Game.Type.E_Face.Left:
					byDir = 3;
					break;
				case Game.Type.E_Face.Down:
					byDir = 5;
					break;
				case Game.Type.E_Face.Right:
					byDir = 7;
					break;
			}

            if (bDoChange && (byDir != this.Direction))
            {
                this.Direction = byDir;
            }
		}
        return byDir;
	}

    /// <summary>
    /// A step of 0 is raised to 1 through the property, which re-enters this method once. A lying
    /// NPC on step 1 outside fights, movies and assigned steps schedules an advance to step 2. The
    /// frame name gets the step appended, for example a step of 3 ends in "-3".
    /// </summary>
    private void SetForceStep()
    {
        if (ForceStep != 255)
        {
            if (ForceStep == 0) { ForceStep = 1; }
            bool bUseAssignedStep = this.GetMapNpc() != null ? this.GetMapNpc().UseAssignedStep : false;
            if (!WL.IsFighting &&
                !WL.GameManager.MovieDataMgr.IsMoviePlaying &&
                false == bUseAssignedStep &&
                this.CurrPose == E_Pose.Lie &&
                this.ForceStep == 1)
            {
                m_bIsNeedToNextStep = true;
            }
            RoleSprite.spriteName = CBaseRoleAction.GetActionPicName(CurrPose, Direction) + "-" + ForceStep.ToString();
            SpriteAnim.namePrefix = CBaseRoleAction.GetActionPicName(CurrPose, Direction) + "-" + ForceStep.ToString();
            ChangeKind10BoxCollider();
        }
        else
        {
            // With no forced step the plain pose is reapplied; SetPose calls back here only when a
            // step is set, so this does not loop.
            SetPose(CurrPose);
        } 
    }

    /// <summary>
    /// The NPC kind may narrow the facing first; the sit fix is then applied without changing
    /// Direction, and the result goes to the base.
    /// </summary>
    public override void SetShowDirection(int iVal, Transform trTarget = null)
    {
        iVal = NpcKindFixDirection(iVal);
        iVal = DoFixNpcSitDir(iVal, false);
        base.SetShowDirection(iVal, trTarget);
    }


    /// <summary>
    /// Maps a requested facing onto the directions the NPC's picture supports. Four-direction kinds
    /// collapse to 0 or 4, a sit-down kind standing collapses to 1, 3, 5 or 7, and other kinds
    /// probe the atlas for the first walk frame and, when it is missing, count the directions that
    /// exist to choose a fallback. The sprite name is restored before returning.
    /// </summary>
    private int NpcKindFixDirection(int iVal)
    {
        if (FNpcSource == null) { return iVal; }
        Game.Data.COneNpcData oneData = Game.Data.DataMgrs.NpcData.FindOne(FNpcSource.ID);

        //存一下目前這個圖的namePrefix 等會檢查時用
        strTemp_OldSpriteName = RoleSprite.spriteName;

        if (oneData.NpcKind == (int)E_NpcInitial.Initial_FourDir)
        {
            // Normalizes into 0 to 7, so -1 becomes 7.
            int iTmp = (8 + iVal) % 8;
            switch ((E_Face)iTmp)
            {
                case E_Face.Up:
                case E_Face.LeftUp:
                case E_Face.Left:
                case E_Face.LeftDown:
                    iVal = 0;
                    break;
                case E_Face.Down:
                case E_Face.RightDown:
                case E_Face.Right:
                case E_Face.RightUp:
                    iVal = 4;
                    break;
            }
        }
        else if (oneData.NpcKind == (int)E_NpcInitial.Initial_SitDown && this.CurrPose == E_Pose.Stand)
        {
            int iTmp = (8 + iVal) % 8;
            switch ((E_Face)iTmp)
            {
                case E_Face.Up:
                case E_Face.LeftUp:
                    iVal = 1;
                    break;
                case E_Face.Left:
                case E_Face.LeftDown:
                    iVal = 3;
                    break;
                case E_Face.Down:
                case E_Face.RightDown:
                    iVal = 5;
                    break;
                case E_Face.Right:
                case E_Face.RightUp:
                    iVal = 7;
                    break;
            }
        }
        // For forced-step NPCs facing 4 the frame is probed, but the facing is returned unchanged
        // whether or not the frame exists.
        if (Game.Data.DataMgrs.NpcData.IsForceStep(FNpcSource.ID)
        && oneData.NpcKind == (int)E_NpcInitial.Initial_ForceStep
        && iVal == 4)//NPC可以改變step圖檔的狀態及步驟 待機&支持
        {
            //子走路的方向
            temp_Face = (byte)((8 + iVal) % 8);

            tmpStringBuilder.Remove(0, tmpStringBuilder.Length);
            // Frame names are the pose plus the C_8Way entry as two digits, a dash and the frame
            // number; a sum of 31 gives "31-1".
            strTemp_PosDirNum = tmpStringBuilder.AppendFormat("{0:D2}-", (byte)CurrPose + Game.Const.gRoleConst.C_8Way[temp_Face]).ToString();
            // 測試能不能動
            RoleSprite.spriteName = tmpStringBuilder.Append("1").ToString();
            if (RoleSprite.atlas != null && RoleSprite.GetAtlasSprite() != null)
            {
                RoleSprite.spriteName = strTemp_OldSpriteName;
                return iVal; //走路圖存在
            }
            else { RoleSprite.spriteName = strTemp_OldSpriteName; }//走路圖不存在

            return iVal; //因為有支持這步，因此，3個方向都要填一樣的走路圖
        }
        else if (iVal != 255)
        {
            tmpStringBuilder.Remove(0, tmpStringBuilder.Length);
            strTemp_PosDirNum = tmpStringBuilder.AppendFormat("{0:D2}-", (byte)CurrPose + Game.Const.gRoleConst.C_8Way[iVal]).ToString();
            RoleSprite.spriteName = tmpStringBuilder.Append("1").ToString();
            // The fallback runs only when an atlas is loaded but lacks the first frame for this
            // facing.
            if (RoleSprite.atlas != null && RoleSprite.GetAtlasSprite() == null)
            {
                //先把SpriteAnim的SpriteList清除 & 命名Prefix全部清除
                SpriteAnim.namePrefix = string.Empty;
                SpriteAnim.RebuildSpriteList();

                //先找出要走的方向中圖是否存在
                //儲存8 Way中的哪幾個圖檔是存在的，如果16方向的圖檔中，某些TGA上傳失敗 會變成8方向裡某個方向不存在
                //比方說: 777777777777777命名法則，31-2-x若不存在，則該8方向為4方向的概念，"左上、左下"的角色走動圖檔為無效
                //第31個圖 面向左上 原本 4方向角色"左上、左下"的圖作為代替也無無效 但在16方向裡則是"左下與左上"與其餘8個方向為無效，角色會走到奇奇怪怪的方向去
                int caseNum = Game.Utility.CClientPubFunc.GetMotionRjCount((byte)CurrPose);
                int trueCount = 0;
                // Counts how many of the pose's directions have a frame 1 in the rebuilt sprite
                // list; the count picks the fallback below.
                for (byte iii = 0; iii < caseNum; iii++)
                {
                    tmpStringBuilder.Remove(0, tmpStringBuilder.Length);
                    strTemp_PosDirNum = tmpStringBuilder.AppendFormat("{0:D2}", (byte)CurrPose + Game.Const.gRoleConst.C_8Way[iii]).ToString();
                    tmpStringBuilder.Append("-1");
                    if (SpriteAnim.strSpriteList.IndexOf(tmpStringBuilder.ToString()) != -1) { ++trueCount; }
                }
                //上面的方法，第31個圖會判斷為4方向是存在的，因為 31-0-1 & 31-4-1 兩組都存在，因此為4方向NPC
                //因此第31個圖的圖檔方向和8方向的排列會錯開來！

                //我們這邊的後處理方向判定是一次性的
                switch (trueCount)
                {
                    // A single direction: the first of the 8 that has a frame is used.
                    case 1: //沒圖！
                        for (byte iv = 0; iv < 8; ++iv)
                        {
                            tmpStringBuilder.Remove(0, tmpStringBuilder.Length);
                            strTemp_PosDirNum = tmpStringBuilder.AppendFormat("{0:D2}", (byte)CurrPose + Game.Const.gRoleConst.C_8Way[iv]).ToString();
                            tmpStringBuilder.Append("-1");
                            if (SpriteAnim.strSpriteList.IndexOf(tmpStringBuilder.ToString()) != -1)
                            {
                                iVal = iv;
                                break;
                            }
                        }
                        break;
                    // Two directions: the facing collapses to 0 or 4, as for four-direction kinds.
                    case 2: //算出來是4 & 8Way，但是圖檔是4Way，預設的走路動畫方向是多少？
                        switch ((E_Face)iVal)
                        {
                            case E_Face.Up:
                            case E_Face.LeftUp:
                            case E_Face.Left:
                            case E_Face.LeftDown:
                                iVal = 0;
                                break;
                            case E_Face.Down:
                            case E_Face.RightDown:
                            case E_Face.Right:
                            case E_Face.RightUp:
                                iVal = 4;
                                break;
                            default:
                                break;
                        }
                        break;
                    // Four directions: the facing collapses to the diagonal values 1, 3, 5 or 7;
                    // any other count leaves it unchanged.
                    case 4:
                        switch ((E_Face)iVal)
                        {
                            case E_Face.Up:
                            case E_Face.LeftUp:
                                iVal = 1;
                                break;
                            case E_Face.Left:
                            case E_Face.LeftDown:
                                iVal = 3;
                                break;
                            case E_Face.RightDown:
                            case E_Face.Down:
                                iVal = 5;
                                break;
                            case E_Face.Right:
                            case E_Face.RightUp:
                                iVal = 7;
                                break;
                            default:
                                break;
                        }
                        break;
                }

                // The animation prefix is rebuilt from the most recently formatted pose-direction
                // string plus a dash.
                tmpStringBuilder.Remove(0, tmpStringBuilder.Length);
                tmpStringBuilder.Append(strTemp_PosDirNum);
                tmpStringBuilder.Append("-");
                SpriteAnim.namePrefix = tmpStringBuilder.ToString();
            }
        }
        RoleSprite.spriteName = strTemp_OldSpriteName;
        return iVal;
    }

    /// <summary>
    /// Refills nodes 2 to 30 with random points; Unity's integer Random.Range excludes the maximum,
    /// so X falls in MotionX up to MotionX + MotionWidth - 1. Nodes 0 and 1 are kept.
    /// </summary>
    public void PathRandom()
    {
        for (int i = 2; i <= 30; i++)
        {
            PathMed[i].x = UnityEngine.Random.Range(MotionX, MotionX + MotionWidth);
            PathMed[i].y = UnityEngine.Random.Range(MotionY, MotionY + MotionHeight);
        }
    }

    /// <summary>
    /// Reverses nodes 1 to PathMedIndex in place together with their wait times; with PathMedIndex
    /// 5, nodes 1 and 5 and nodes 2 and 4 swap and node 3 stays, while node 0 is never touched.
    /// </summary>
    public void PathReverse()
    {
        for (int i = 1; i <= (PathMedIndex / 2); i++)
        {
            TPoint mednode = PathMed[i];
            PathMed[i] = PathMed[PathMedIndex - i + 1];
            PathMed[PathMedIndex - i + 1] = mednode;

            int waitnode = PathWaitTime[i];
            PathWaitTime[i] = PathWaitTime[PathMedIndex - i + 1];
            PathWaitTime[PathMedIndex - i + 1] = waitnode;
        }
    }
        
    /// <summary>
    /// Starts an event-driven walk: the current speed is saved and replaced, the nodes are stored
    /// and the walk begins at node 1, node 0 being the starting point.
    /// </summary>
    public void SetEventMove(rd_ReParaNode rMoveInfo, byte byArriveEffectType)
    {
        this.ArriveEffectType = byArriveEffectType;

        /// 這裡是一開始先決定要進入移動中狀態
        /// 告知event系統被事件影響中的npc在抵達最後一個終點優談需要做一次事件
        this.FBeforeEventMoveSpeed = this.MoveSpeed;
        this.MoveSpeed = 0.87499994f;
        this.FTotalEveMoveNode = rMoveInfo.PosNum;
        this.FCurrEventMoveNodeIdx = 0;
        this.FEventParaMoveNodes = rMoveInfo.Position;

        this.WalkToNextNode();
    }

    /// <summary>
    /// Each leg targets the node after the current index; Y is negated and the point converted
    /// through the parent's TransformVector, and EndOnceEveMoveNodeDo is registered as the
    /// walk-finished callback.
    /// </summary>
    private void WalkToNextNode()
    {
        this.SprTweenPos = null;
        
        /// 走路結束 回呼
        this.SetOnWalkFinished(this, "EndOnceEveMoveNodeDo");
        /// 換算當前步驟的地圖座標
        Vector3 walkTarget = this.transform.parent.TransformVector(new Vector3((float)FEventParaMoveNodes[FCurrEventMoveNodeIdx + 1].x,
                                                                               -(float)FEventParaMoveNodes[FCurrEventMoveNodeIdx + 1].y));

        /// 執行走路
        this.WalkTo(walkTarget);
    }

    /// <summary>
    /// With PosNum 3 the NPC walks to nodes 1, 2 and 3 and stops when the index reaches 3, so
    /// Position needs PosNum + 1 entries.
    /// </summary>
    private void EndOnceEveMoveNodeDo()
    {
        this.FCurrEventMoveNodeIdx++;
        if (this.FCurrEventMoveNodeIdx >= this.FTotalEveMoveNode)
        {
            //走到老路上
            if (this.FBeforeEventMoveSpeed != 0)
            {
                this.MoveSpeed = this.FBeforeEventMoveSpeed;
            }
            else { this.MoveSpeed = 3.5f * 1.25f; }
            this.FTotalEveMoveNode = 0;
            this.FEventParaMoveNodes = null;
            this.FCurrEventMoveNodeIdx = 0;
            this.FBeforeEventMoveSpeed = 0;
            // Clearing the node count before signalling lets MyObjSetActive and DoCheckShow stop
            // treating the NPC as event-moving.
            WL.GameManager.EventManage.SignEventMovingMapNpc(this, false);
        }
        else
        {
            this.WalkToNextNode();
        }
    }

    /// <summary>
    /// A ridden follower is drawn one depth below its rider every frame.
    /// </summary>
    void UpdateRidingState()
    {
        if (this.FNpcSource != null &&
            this.FNpcSource is CFollowNpc &&
            (this.FNpcSource as CFollowNpc).CurrRidingMaster != null &&
            (this.FNpcSource as CFollowNpc).CurrRidingMaster.Role != null)
        {
            CurrDepth = (this.FNpcSource as CFollowNpc).CurrRidingMaster.Role.CurrDepth - 1;
        }
    }

    /// <summary>
    /// Starts the mount's walk in the rider's facing and then adjusts the rider's pose and height
    /// from the mount's table data; an id of 0 skips that adjustment.
    /// </summary>
    public void HorseStartWalk()
    {
        if (this.FNpcSource != null &&
            this.FNpcSource is CFollowNpc &&
            (this.FNpcSource as CFollowNpc).CurrRidingMaster != null &&
            (this.FNpcSource as CFollowNpc).CurrRidingMaster.Role != null)
        {
            this.Direction = (this.FNpcSource as CFollowNpc).CurrRidingMaster.Role.Direction;
            SetPose(Game.Type.E_Pose.Walk);

            Game.Data.COneNpcData oneData = Game.Data.DataMgrs.NpcData.FindOne(this.FNpcSource.ID);
            if (oneData.ID == 0)
            {
                return;
            }
            (this.FNpcSource as CFollowNpc).AdjRidingMasterPose(oneData.GRole);
            (this.FNpcSource as CFollowNpc).AdjRidingMasterHeight(oneData);
        }
    }

    public void HorseStopWalk()
    {
        if (this.FNpcSource != null &&
            this.FNpcSource is CFollowNpc &&
            (this.FNpcSource as CFollowNpc).CurrRidingMaster != null &&
            (this.FNpcSource as CFollowNpc).CurrRidingMaster.Role != null)
        {
            this.Direction = (this.FNpcSource as CFollowNpc).CurrRidingMaster.Role.Direction;
            SetPose(Game.Type.E_Pose.Stand);
        }
    }

    /// <summary>
    /// Reloads identity and picture data for a new NPC id like BeforeStartSet, but the weapon
    /// number comes from the caller; body and weapon are reloaded in the given color, and the
    /// weapon is placed at Y -100 and shown.
    /// </summary>
    public void UpdateFNPCInfo(int iNpcID, int iWeapon, string strColor)
    {
        this.NpcID = Convert.ToUInt16(iNpcID);
        this.BodyPicNum = Game.Data.DataMgrs.NpcData.GetBodyPicNum(iNpcID);
        this.JmaSize = Game.Data.DataMgrs.NpcData.GetBodySizeKind(iNpcID);
        this.FJmaWH = (byte)this.JmaSize == 0 ? 128 : 256;
        this.IsHuge = Game.Data.DataMgrs.NpcData.GetVisibleKind(iNpcID);
        this.ColorTable = Game.Data.DataMgrs.NpcData.GetColorTable(iNpcID);
        this.WeaponNum = (ushort)iWeapon;
        m_eKind = (Game.Type.NpcKind)global::Game.Data.DataMgrs.NpcData.GetKind(iNpcID);
        
        ItemFormFNpcCheckShow(strColor);
        if (WeaponShowSprite != null)
        {
            if (this.WeaponShowSprite.atlas == null)
            {
                WeaponShowSprite.atlas = WL.GameManager.AtlasManager.GetAtlas_Equip((ushort)WeaponNum, strColor);
                if (WeaponShowSprite.atlas)
                {
                    WeaponShowSprite.MakePixelPerfect();
                }
            }
            this.WeaponShowSprite.transform.localPosition = new Vector3(WeaponShowSprite.transform.localPosition.x, -100f, WeaponShowSprite.transform.localPosition.z);
            g_Func.SetGOActive(WeaponShowSprite.gameObject, true);
        }
    }

    /// <summary>
    /// 當武器實際生沒生出來時再進行顯示
    /// </summary>
    /// <param name="bVisible"></param>
    public void NpcWeaponShowStatus(bool bVisible)
    {
        // Toggles only when the state differs, so repeated calls do not call SetGOActive again.
        if (WeaponShowSprite && WeaponShowSprite.gameObject.activeSelf != bVisible)
        {
            g_Func.SetGOActive(WeaponShowSprite.gameObject, bVisible);
        }
    }
    #endregion
    #region Debug//FOR使用debug fun

    /// <summary>
    /// Draws position, target and facing at the NPC's screen point; screen Y is flipped because GUI
    /// coordinates start at the top.
    /// </summary>
    void DebugShowMapPos()
    {
        Vector3 v3HumpPos = WL.MainCamera.WorldToScreenPoint(this.transform.position);
        CDrawFunc.DrawText_withBG("位置:" + MapX.ToString() + "," + MapY.ToString(), v3HumpPos.x, Screen.height - v3HumpPos.y,
            1, 0);
        CDrawFunc.DrawText_withBG("目標:" + mfTargetX.ToString() + "," + mfTargetY.ToString(), v3HumpPos.x, Screen.height - v3HumpPos.y + 10f,
            1, 0);
        CDrawFunc.DrawText_withBG("方向:" + this.Direction.ToString(), v3HumpPos.x, Screen.height - v3HumpPos.y + 20f,
            1, 0);
    }

    //Debug描繪
    private new void OnGUI()
    {
        // Map NPC info is drawn when its flag is set, follower info when the other flag is set.
        if (WL.IsDeveShowMapNpcMoveInfo)
        {
            if (GetMapNpc() == null)
            {
                return;
            }
            DebugShowMapPos();
        }
        if (WL.IsDeveShowFollowNpcInfo)
        {
            if (FNpcSource == null)
            {
                return;
            }
            if (!(this.FNpcSource is CFollowNpc))
            {
                return;
            }
            DebugShowMapPos();
        }
    }
    #endregion
    /// <summary>
    /// Counts seconds while an advance is pending; after C_SpriteChangeCD the increment goes
    /// through ForceStep, which redraws the next step.
    /// </summary>
    private void UpdateSpecialStep() {
        if (!m_bIsNeedToNextStep) { return; }
        m_fWaitToNextStep += Time.deltaTime;
        if (m_fWaitToNextStep >= C_SpriteChangeCD) {
            ClearSpecialStep();
            ForceStep++;
        }
    }

    private void ClearSpecialStep() {
        m_bIsNeedToNextStep = false;
        m_fWaitToNextStep = 0f;
    }

    bool m_bNeedStand = false;
    float m_fWaitStand = 0f;
    /// <summary>
    /// Requests FinishDo after C_WaitToStand seconds of no new walk instead of finishing at once.
    /// </summary>
    public void FinishDo2() {
        m_bNeedStand = true;
    }

    public void ManualCheckBodySprite()
    {
        // Reapplies pixel-perfect sizing and then the double scale for huge NPCs, in that order.
        RoleSprite.MakePixelPerfect();
        if (this.IsHuge && this.RoleSprite != null)
        {
            this.RoleSprite.transform.localScale = new Vector3(2, 2, 1);
        }
    }

    /// <summary>
    /// Lets other code trigger the same handling as a click on the NPC.
    /// </summary>
    public void OutCallClickDo()
    {
        OnClickMe();
    }

    public void SetColorTable(int iNpcID)
    {
        ColorTable = Game.Data.DataMgrs.NpcData.GetColorTable(iNpcID);
    }

    public void SetWeaponPicNum(ushort uWeaponNum)
    {
        WeaponNum = uWeaponNum;
    }

    string strTemp_OldSpriteName;
    string strTemp_PosDirNum;
    byte temp_Face;
    private StringBuilder tmpStringBuilder = new StringBuilder();

    public override void WalkTo(Vector3 vPos)
    {
        base.WalkTo(vPos);
        this.m_fWaitStand = 0f;
        this.m_bNeedStand = false;
    }

    public override void FollowTargetWalkTo(Vector3 vPos)
    {
        base.FollowTargetWalkTo(vPos);
        this.m_fWaitStand = 0f;
        this.m_bNeedStand = false;
    }

    /// <summary>
    /// After the base finish, the hanging net manager is asked to start its pose for this NPC's
    /// owner, which is null for non-followers.
    /// </summary>
    protected override void FinishDo()
    {
        base.FinishDo();
        if (global::WL.GameManager != null && global::WL.GameManager.HangingNetManager != null)
        {
            global::WL.GameManager.HangingNetManager.CheckAndStartHangingNetPose(this.GetMyMaster(), true);
        }
    }

    /// <summary>
    /// Only map NPCs of database kind 10 are affected: the shown object gets a BoxCollider if it
    /// has no collider, enabled on forced step 1 and disabled on any other step. Returns true only
    /// when the collider was disabled.
    /// </summary>
    public bool ChangeKind10BoxCollider()
    {
        if (this.GetMapNpc() != null && this.GetMapNpc().DBKind == global::Game.Type.Role.TBaseNpc.C_DBKind_10)
        {
            if (this.GetMapNpc().CurrentShowObj.collider == null)
            {
                this.GetMapNpc().CurrentShowObj.gameObject.AddComponent<BoxCollider>();
            }
            
            BoxCollider tmpCollider = this.GetMapNpc().CurrentShowObj.collider as BoxCollider;

            if (tmpCollider != null)
            {
                if (this.GetMapNpc().GetForceStep() == 1)//非斷肢(碎屍)狀態
                {
                    tmpCollider.enabled = true;
                    return false;
                }
                else//肢解狀態
                {
                    tmpCollider.enabled = false;
                    return true;
                }
            }
        }
        return false;
    }
}
