/*
 * Holds the per-character state of a player in the scene and keeps its CRoleAction view, follow
 * pets, mount and UI forms in step with that state. Many property setters, such as Role,
 * Direction, War_Style, TeamStatus, Pose_Kind and isAutoGather, push the new value into the Role
 * or UI as a side effect, so most visual calls do nothing or return placeholder values until Role
 * is assigned. Follow pets live in slots 1-4 of a five-element array. AddFollowNpc and
 * AddFollowNpcFIdx fill those slots and DelFollowNpcFIdx empties them, while SetGoFightNpc and
 * DisGoFightNpc choose the single pet sent out and MountHorse and DisMountHorse manage the ridden
 * pet. DoUpdate drives the hot-spring water check each tick. Home bathing and sitting place the
 * character at fixed offsets from a furniture object. Server messages go out through
 * WL.GameManager.FConnect, several of them only when this object is the local player.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.Data;
using Game.Logic;
using Game.Utility;
using Game.Connect;

namespace Game.Type
{
	namespace Role
	{
        /// <summary>
        /// 基本玩家
        /// </summary>
		public class CBasePlayer : CPlayerInfo
		{
            /// <summary>
            /// 是否使用中
            /// </summary>
            public bool Used = false;

            public ushort FromDBID;
            public ushort BodyHeight;           //身高  -  50~50%
            public E_HumKind Hum_Kind;          //真人種類  (玩家，非玩家)
            public byte DBKind;                 //玩家種類  (一般玩家，假的不在線玩家，攤位玩家)
            public ushort WeaponID;             //外型Weapon ID，單純顯示用(戰鬥中)
            public ushort FlyHight;             //飄字高度
            public ushort HPHeight;             //HP條高度
            public byte PotentialEnergy;        //潛能值
            public ushort FlowerID;             //裝飾花飾
            public int MasterID = 0;
            /// <summary>
            /// A nonzero value shows the character in a body-off model. It makes DoRefreshBodyOff
            /// swap the model, makes the Pose_Kind setter remap poses, and makes sitInHome refuse
            /// to seat the player.
            /// </summary>
            public ushort BodyOffId;
            public byte OldSex = 0;
            public byte OldBodyStyle = 0;

            //********************************
            // 釣魚相關
            //********************************
            public bool isDoFishing;            //釣魚中 (釣魚特別處理)
            public byte FishIdx;                //目前可以釣的魚索引
            public byte FishKind;               //魚的種類

            //********************************
            // 自動採集相關
            //********************************
            private bool m_bisAutoGather = false;
            /// <summary>
            /// Reads the backing field directly but writes through SetAutoGather. Assigning the
            /// current value therefore does nothing, and a new value also changes the Role's pose
            /// and vacuum effect.
            /// </summary>
            public bool isAutoGather
            {
                get
                {
                    return m_bisAutoGather;
                }
                set
                {
                    SetAutoGather(value);
                }
            }

            //********************************
            // 洗澡相關
            //********************************
            public bool isDoBathinHome;         //洗澡中 (洗澡特別處理)
            public bool isActPos = false;         //換完衣服...等一些會讓洗澡狀態結束的原因記錄
            //********************************
            // 坐居家用具相關
            //********************************
            public ushort SitHomeIdx;          //目前坐的姿家用具
            /// <summary>
            /// Holds the index of the home bath furniture in use, not a flag. DoBathinHome sets it,
            /// UnDoBathInHome clears it for the local player, and sitInHome uses it to index
            /// CUtensilManage.FurnitureAry when leaving the bath.
            /// </summary>
            public ushort isBathFuridx;        //正在洗澡
            public byte SitFurIdxPos;          //目前坐的姿家家具座位置

            // 隊伍相關
            private E_TeamStatus m_TeamStatus = E_TeamStatus.None;
            /// <summary>
            /// Besides storing the status, the setter shows the out-fighting pet again when the
            /// status becomes None while no traffic tool is in use. Other transitions leave the
            /// pet's visibility as it was.
            /// </summary>
            public E_TeamStatus TeamStatus
            {
                get
                {
                    return m_TeamStatus;
                }
                set
                {
                    m_TeamStatus = value;
                    if (isTrafficTool == E_TrafficUse.None && m_TeamStatus == E_TeamStatus.None && GoFightNpc != null)
                    {
                        GoFightNpc.Visible = true;
                    }
                }
            }

            /// <summary>
            /// Read by RefreshFollowTarget (Partner slots 1-3 and LeaderID), by OnClickPlayer to
            /// aim PK and spectate requests at the team leader, and by sitInHome to check every
            /// partner's body-off state.
            /// </summary>
            public TCY_Team Team;               //隊伍

            //********************************
            // 裝備相關
            //********************************
			public rPallet Pallet = new rPallet();
			public rPallet OldPallet = new rPallet();
            /// <summary>
            /// ShowFitEquipInfo subtracts the matching HumManage.TempAttr fields from these seven
            /// bonuses to report stat changes after an equip or unequip. EMHpEx and EMSpEx also
            /// feed CalcMaxHp and CalcMaxSp in SetAttr.
            /// </summary>
            public int EAtkEx;     // 穿了背需要的增加的攻擊力
            public int EDefEx;     // 穿了背需要的增加的防禦力
            public int ESpdEx;     // 穿了背需要的增加的靈巧
            public int EMAtkEx;    // 穿了背需要的增加的魔攻
            public int EMDefEx;    // 穿了背需要的增加的魔法防禦
            public int EMHpEx;     // 穿了背需要的增加的MAXHP
            public int EMSpEx;     // 穿了背需要的增加的MAXSP
            public E_OnState OnState_Kind;    //真人上線狀態-登入畫面人:0   (上線(進場景),登入中)

            /// <summary>
            /// 戰鬥種類
            /// </summary>
            private E_WarType m_War_Style;
            /// <summary>
            /// The setter stores the war type and re-evaluates the fight marker and out-fighting
            /// pet visibility. For the local player only, it also refreshes the spectator exit
            /// control when the type becomes War_Guest and hides the bottom fight bar while
            /// spectating, showing it for any other type.
            /// </summary>
            public E_WarType War_Style
            {
                get
                {
                    return m_War_Style;
                }
                set
                {
                    m_War_Style = value;
                    RefreshFightSmoke();
                    if (ID == WL.InGamePlayer.ID)
                    {
                        if (m_War_Style == E_WarType.War_Guest && CFightUI.Instance != null)
                        {
                            CFightUI.Instance.RefreshExitGuest();
                        }
                        if (UIHandle.UI_FightBottom != null)
                        {
                            UIHandle.UI_FightBottom.SetShow(!(m_War_Style == E_WarType.War_Guest));
                        }
                    }
                }
            }
            /// <summary>
            /// Holds the one pet currently sent out. SetGoFightNpc takes it from aryFollowNpc
            /// through FindIDFNpc, so it points at an array entry and may be the same object as
            /// FHorse, a case DisGoFightNpc checks.
            /// </summary>
            private CFollowNpc m_cGoFightNpc;       // 馬上要出戰的npc

            /// <summary>
            /// Returns the array itself, so callers see and can replace slot contents directly.
            /// After OnDestroy this is null.
            /// </summary>
            public CFollowNpc[] Npc
            {
                get
                {
                    return aryFollowNpc;
                }
            }
            /// <summary>
            /// Five slots are allocated, but every pet helper loops over indices 1-4 only, leaving
            /// slot 0 unused. OnDestroy is the one loop that walks all five.
            /// </summary>
            private CFollowNpc[] aryFollowNpc = new CFollowNpc[5];
            public CFollowNpc GoFightNpc
            {
                get
                {
                    return m_cGoFightNpc;
                }
                private set
                {
                    this.m_cGoFightNpc = value;
                }
            }
            /// <summary>
            /// isTrafficTool, TrafficID and TrafficWayKind are derived from this object. Each
            /// returns None or 0 while it is null.
            /// </summary>
            private CH_TrafficTool m_cTraffic;     // 坐騎 
            public CH_TrafficTool Traffic
            {
                get
                {
                    return m_cTraffic;
                }
                set
                {
                    m_cTraffic = value;
                }
            }
            public bool Fag_UseMakeFronm = false;      // 使用製甲吊掛符
            private bool m_bUseHangingNet = false;     // 使用吊掛網
            /// <summary>
            /// When this is set, MountHorse forces the horse's show object back to the Stand pose
            /// if it had any other forced pose.
            /// </summary>
            public bool mbUseHangingNet
            {
                get
                {
                    return this.m_bUseHangingNet;
                }
                set
                {
                    this.m_bUseHangingNet = value;
                }
            }

            /// <summary>
            /// 最大连胜:GC
            /// </summary>
            private ushort m_uPKVictoryCount;
            public ushort PKVictoryCount
            {
                get
                {
                    return m_uPKVictoryCount;
                }
                set
                {
                    m_uPKVictoryCount = value;
                }
            }
            /// <summary>
            /// PK胜场数
            /// </summary>
            private int m_uPKWinNum_Total;
            public int PKWinNum_Total
            {
                get
                {
                    return m_uPKWinNum_Total;
                }
                set
                {
                    m_uPKWinNum_Total = value;
                }
            }
            private int m_iPkRankToday = 0;
            public int PkRankTotal
            {
                get
                {
                    return m_iPkRankToday;
                }
                set
                {
                    m_iPkRankToday = value;
                }
            }
            /// <summary>
            /// When this is true and the local player steps into spring water, CheckDoBathSpring
            /// sends one extra server message before the pose update.
            /// </summary>
            public bool isSpringGround = false;           // 进入温泉区域 
            public bool isDoBathSpring = false;           // 在温泉洗澡

            // 进温泉所需状态参数
            private int m_iRideIDOnSpring = 0;
            /// <summary>
            /// The NPC ID of the mount saved when the player enters spring water riding. A nonzero
            /// value tells UnDobathSpring to remount, and it is reset to 0 afterwards.
            /// </summary>
            public int miRideIDOnSpring
            {
                get
                {
                    return m_iRideIDOnSpring;
                }
                set
                {
                    m_iRideIDOnSpring = value;
                }
            }
            /// <summary>
            /// The slot index of the mount saved together with miRideIDOnSpring. UnDobathSpring
            /// compares it with the out-fighting pet's index before remounting.
            /// </summary>
            private byte m_byRideIndexOnSpring = 0;
            public byte mbyRideIndexOnSpring
            {
                get
                {
                    return m_byRideIndexOnSpring;
                }
                set
                {
                    m_byRideIndexOnSpring = value;
                }
            }

            private bool m_IsShowHum = false;
            public bool IsShowHum
            {
                get
                {
                    return m_IsShowHum;
                }
                set
                {
                    m_IsShowHum = value;
                }
            }

            private UISprite m_AutoGatherEffectObj = null;
            public UISprite AutoGatherEffectObj
            {
                get
                {
                    return m_AutoGatherEffectObj;
                }
                set
                {
                    m_AutoGatherEffectObj = value;
                }
            }
            #region 傭兵相關
            public int GeneralID = 0;//傭兵ID
            public int EnsignIndex = 0;//軍旗Index
            public bool FHaveArmyGroup = false;
            #endregion
            public int OrgSerial = 0;                 // 商會序號
            /// <summary>
            /// RefreshFightSmoke creates this marker when the player is in an active war but has no
            /// Role. SetMapXY moves it along with the player, and it is destroyed when the war
            /// ends.
            /// </summary>
            private GameObject m_NoRoleFightSmoke;       // 沒有Role時候的戰鬥怪煙
            #region 坐騎

            /// <summary>
            /// Declared without override, so it hides CPlayerInfo.Direction. Only writes made
            /// through a CBasePlayer reference reach this setter and copy the facing to Role, while
            /// writes to base.Direction, as in RecShowDirection and CopyFromBase, change only the
            /// stored value.
            /// </summary>
            public byte Direction
            {
                get
                {
                    return base.Direction;
                }
                set
                {
                    base.Direction = value;
                    if (Role != null)
                    {
                        Role.Direction = value;
                    }
                }
            }

            /// <summary>
            /// 新角色使用的Role
            /// </summary>
            public override CRoleAction Role
            {
                get
                {
                    return base.Role;
                }
                // The assigned value must be non-null, because SetDataSource is called on it
                // directly. Binding the data source first lets RefreshFightSmoke and SetClickEvent
                // act on a role that already knows its player.
                set
                {
                    base.Role = value;
                    base.Role.SetDataSource(this);
                    RefreshFightSmoke();
                    SetClickEvent();
                }
            }

            #region 寵物相關

            /// <summary>
            /// AddFollowNpcFIdx raises the count up to a cap of 4 and DelFollowNpcFIdx lowers it
            /// without going below 0. The value at creation time is passed to DoFNpcInit as a new
            /// pet's order.
            /// </summary>
            public byte FollowNpcNum
            {
                get;
                private set;
            }

            /// <summary>
            /// 取得目前座騎
            /// </summary>
            public CFollowNpc FHorse
            {
                // The ridden pet, which isRiding tests for null. Only MountHorse sets it, and
                // DisMountHorse and OnDestroy clear it.
                get;
                private set;
            }
            /// <summary>
            /// 目前玩家是否正在騎乘寵物
            /// </summary>
            public bool isRiding
            {
                get
                {
                    return FHorse != null;
                }
            }
            /// <summary>
            /// 騎馬模式時，上馬(設定為騎馬模式)
            /// </summary>
            /// <param name="iNpcID">NPCID</param>
            /// <param name="byIdx">NPC索引</param>
            public void MountHorse(int iNpcID, byte byIdx, bool bFreshGroupForm = true)
            {
                // Reuses a pet already in a slot with this ID. The ID is cast to ushort, so only
                // its low 16 bits are compared. If no slot matches, a standalone CFollowNpc is
                // created for byIdx with order 1 and is not stored in aryFollowNpc.
                CFollowNpc cNpc = FindIDFNpc((ushort)iNpcID);
                if (cNpc == null)
                {
                    cNpc = ScriptableObject.CreateInstance<CFollowNpc>();
                    cNpc.DoFNpcInit(byIdx, this, 1);
                    cNpc.LoadFromNpcID(iNpcID);
                }
                if (cNpc != null)
                {
                    // The current mount is released first so that the old horse's master, BeRiding
                    // state and visibility are reset before FHorse is replaced. The group form is
                    // refreshed by the final steps of this call instead.
                    if (isRiding)
                    {
                        DisMountHorse(true);    // 解除骑马状态
                    }
                    // The player's pose is switched to Riding before FHorse is assigned. The
                    // Pose_Kind setter does nothing while Role is null.
                    Pose_Kind = E_Pose.Riding;
                    FHorse = cNpc;
                    if (mbUseHangingNet)
                    {
                        if (FHorse.CurrentShowObj != null && FHorse.CurrentShowObj.NowForcePose != E_Pose.Stand)
                        {
                            FHorse.CurrentShowObj.NowForcePose = E_Pose.Stand;
                        }
                    }
                    // The mount is put into a standing, visible state that knows its rider.
                    // DisMountHorse undoes each of these four settings.
                    FHorse.Pose_Kind = E_Pose.Stand;
                    FHorse.CurrRidingMaster = this;   // Set riding master
                    FHorse.ExtraState = E_ExtraPetState.BeRiding;
                    FHorse.Visible = true;
                    //#如果是玩家翻新隊伍狀態
                    if (Hum_Kind == E_HumKind.Player && UIHandle.UI_GroupForm != null && bFreshGroupForm)
                    {
                        UIHandle.UI_GroupForm.RefreshNpcAbout();
                    }

                    if (Role != null)
                    {
                        // Adjusts the name label height, using a per-horse setting, so the label
                        // clears the mount.
                        Role.AdjRoleNamePos(FHorse.bIsAdjPosHourse);
                    }
                }
            }
            /// <summary>
            /// 解除骑马状态
            /// </summary>
            public void DisMountHorse(bool bFreshGroupForm = true)
            {
                // Does nothing when not riding. Otherwise the horse is set back to walking,
                // unlinked from its rider and hidden, and the player is returned to Stand.
                if (isRiding)
                {
                    FHorse.CurrRidingMaster = null;
                    FHorse.ExtraState = E_ExtraPetState.None;
                    FHorse.Pose_Kind = E_Pose.Walk;
                    FHorse.Visible = false;
                    FHorse = null;
                    Pose_Kind = E_Pose.Stand;

                    //#如果是玩家翻新隊伍狀態
                    if (Hum_Kind == E_HumKind.Player && UIHandle.UI_GroupForm != null && bFreshGroupForm)
                    {
                        UIHandle.UI_GroupForm.RefreshNpcAbout();
                    }

                    if (Role != null)
                    {
                        Role.AdjRoleNamePos(false);
                    }
                }
            }

            /// <summary>
            /// 取得目标寵物
            /// </summary>
            /// <param name="byIdx">寵物原本的描述項</param>
            /// <returns>寵物引用目標</returns>
            public CFollowNpc GetFollowNpc(byte byIdx)
            {
                // Accepts slots 1 to Npc.Length-1, which is 1-4 with the five-element array. Index
                // 0 and anything above return null, as does an empty slot.
                if (byIdx <= 0 || byIdx >= Npc.Length)
                {
                    return null;
                }
                else
                {
                    return Npc[byIdx];
                }
            }

            /// <summary>
            /// 取出寵物
            /// </summary>
            /// <param name="aNpcId">NPCID</param>
            public void SetMakeNPC(ushort aNpcId)
            {
                // Only works outside any war, and an ID of 0 is ignored.
                if (War_Style != E_WarType.War_None)
                {
                    return;
                }

                if (aNpcId == 0)
                {
                    return;
                }

                // There is no break, so every slot with this ID is shown sitting and the last
                // match becomes CHouseForm.Instance.MakeNpc. AddFollowNpc rejects duplicate IDs,
                // so normally only one slot matches.
                for (int i = 1; i <= 4; i++)
                {
                    if (Npc[i] == null)
                    {
                        continue;
                    }
                    if (Npc[i].ID == aNpcId)
                    {
                        Npc[i].Visible = true;
                        Npc[i].Pose_Kind = E_Pose.Sit;
                        CHouseForm.Instance.MakeNpc = Npc[i];
                    }
                }

            }

            /// <summary>
            /// 使NPC不可见
            /// </summary>
            public void SetFNpcUnVisible()
            {
                // First hides all four pets, then shows the out-fighting pet and the mount again
                // only when the player is not in a team and is either not fighting or only
                // spectating.
                for (int i = 1; i <= 4; i++)
                {
                    if (Npc[i] != null)
                    {
                        Npc[i].Visible = false;
                    }
                }

                if (this.TeamStatus == E_TeamStatus.None)
                {
                    //当前如果不是战斗跟观战状态，如果有出战和骑乘宠物，显示
                    if (!WL.IsFighting || CFightManager.PlayerWarType == E_WarType.War_Guest)
                    {
                        if (GoFightNpc != null)
                        {
                            GoFightNpc.Visible = true;
                        }

                        if (FHorse != null)
                        {
                            FHorse.Visible = true;
                        }
                    }

                }
            }
            /// <summary>
            /// 設定傭兵出戰
            /// </summary>
            /// <param name="iNpcID"></param>
            public void SetGoFightNpc(int iNpcID)
            {
                // Any pet already out is recalled first, so at most one pet is out at a time. An
                // ID of 0 or less just performs that recall.
                DisGoFightNpc();
                if (iNpcID <= 0)
                {
                    return;
                }
                // The ID is cast to ushort before the slot search. If no used slot holds it,
                // GoFightNpc stays null after the recall above.
                this.GoFightNpc = FindIDFNpc((ushort)iNpcID);
                if (this.GoFightNpc == null)
                {
                    return;
                }
                GoFightNpc.ClearFollowTargetPos();
                // In a team or on a traffic tool the pet is assigned but stays hidden. The
                // TeamStatus setter and RefreshFightSmoke show it later.
                if (isTrafficTool == E_TrafficUse.None && TeamStatus == E_TeamStatus.None)
                {
                    GoFightNpc.Visible = true;
                    GoFightNpc.WalkOutMasterBack();
                }
                if (Hum_Kind == E_HumKind.Player && UIHandle.UI_GroupForm != null)
                {
                    UIHandle.UI_GroupForm.RefreshNpcAbout();
                }

                if (CMainForm.Instance != null)
                {
                    CMainForm.Instance.RefreshFNPC();
                }
            }

            /// <summary>
            /// NPC跟主公回到主公身後
            /// </summary>
            /// <returns></returns>
            public TPoint DisGoFightNpc()
            {
                // The default return point sits just beside the player. Without a Role, MapX and
                // MapY are -65500, so the point becomes (-65490, -65520).
                TPoint async = new TPoint(MapX + 10, MapY - 20);
                // In an active battle, where the player is not a spectator, the pet's show object
                // is removed instead of being walked back.
                if (WL.IsFighting && CFightManager.PlayerWarType != E_WarType.War_Guest)
                {
                    //战斗状态小怪需要消失
                    DelGoFightNpc();
                }
                else
                {
                    if (GoFightNpc != null)
                    {
                        // A pet that is also the current mount is not walked back and the default
                        // point is returned. Otherwise the pet walks toward the player and the
                        // point it heads for is returned.
                        if (FHorse == null || FHorse != GoFightNpc)
                        {
                            async = GoFightNpc.WalkBackToMaster();
                        }
                        else
                        {
                            async = new TPoint(MapX + 10, MapY - 20);
                        }

                        GoFightNpc.ClearFollowTargetPos();
                        GoFightNpc = null;
                    }
                }

                // These UI refreshes run in every case, even when no pet was out.
                if (Hum_Kind == E_HumKind.Player && UIHandle.UI_GroupForm != null)
                {
                    UIHandle.UI_GroupForm.RefreshNpcAbout();
                }

                if (CMainForm.Instance != null)
                {
                    CMainForm.Instance.RefreshFNPC();
                }
                return async;
            }
            #endregion

            /// <summary>
            /// 設置黑白大戰標示
            /// </summary>
            private void RefreshFightSmoke()
            {
                // A war counts as active for every type except None, Guest and SerPKFakePlayer.
                // The marker is a flag on the Role when one exists. Otherwise a single standalone
                // prefab is created under the map manager.
                if (War_Style != E_WarType.War_None && War_Style != E_WarType.War_Guest && War_Style != E_WarType.War_SerPKFakePlayer)
                {
                    if (this.Role != null)
                    {
                        this.Role.IsShowFightSmoke = true;
                    }
                    else if (WL.GameManager.MapManage != null && m_NoRoleFightSmoke == null)
                    {
                        // The smoke object is loaded from Resources and created only once, because
                        // the m_NoRoleFightSmoke null test above prevents duplicates.
                        m_NoRoleFightSmoke = (GameObject)Instantiate(Resources.Load("Prefabs/FightSmoke"));
                        if (m_NoRoleFightSmoke != null)
                        {
                            m_NoRoleFightSmoke.transform.parent = WL.GameManager.MapManage.transform;
                            m_NoRoleFightSmoke.transform.localScale = Vector3.one;
                            CNoPlayerFightSmokeManage cNoPlayerFightSmokeManage = m_NoRoleFightSmoke.GetComponent<CNoPlayerFightSmokeManage>();
                            // Adds the manager component when the prefab lacks it, then gives it
                            // this player to follow.
                            if (cNoPlayerFightSmokeManage == null)
                            {
                                cNoPlayerFightSmokeManage = m_NoRoleFightSmoke.AddComponent<CNoPlayerFightSmokeManage>();
                            }
                            cNoPlayerFightSmokeManage.SetMainPlayer(this);
                        }
                    }
                    // The out-fighting pet is hidden for the whole war.
                    if (GoFightNpc != null)
                    {
                        GoFightNpc.Visible = false;
                    }
                }
                else
                {
                    // When the war ends, the Role flag is cleared, or the standalone marker is
                    // destroyed when there is no Role.
                    if (this.Role != null)
                    {
                        this.Role.IsShowFightSmoke = false;
                    }
                    else
                    {
                        if (m_NoRoleFightSmoke != null)
                        {
                            g_Func.DestroyAndGC(m_NoRoleFightSmoke);
                        }
                    }

                    // The pet reappears only when the player is neither in a team nor on a traffic
                    // tool.
                    if (GoFightNpc != null && TeamStatus == E_TeamStatus.None && isTrafficTool == E_TrafficUse.None)
                    {
                        GoFightNpc.Visible = true;
                    }
                }
            }
            #endregion

            #region 游標相機立協

            /// <summary>
            /// 設定座標
            /// </summary>
            /// <param name="iX">X 座標</param>
            /// <param name="iY">Y 座標</param>
            /// <param name="bWalk">是否要進行移動處理:預設值-true</param>
            public void SetMapXY(int iX, int iY, bool bWalk = true)
            {
                // Wraps the integer coordinates into a TPoint for the main overload.
                SetMapXY(new TPoint(iX, iY), bWalk);
            }

            /// <summary>
            /// 設定座標
            /// </summary>
            /// <param name="iX">X 座標</param>
            /// <param name="iY">Y 座標</param>
            /// <param name="bWalk">是否要進行移動處理:預設值-true</param>
            public void SetMapXY(float iX, float iY, bool bWalk = true)
            {
                // Wraps the float coordinates into a TPoint for the main overload.
                SetMapXY(new TPoint(iX, iY), bWalk);
            }

            /// <summary>
            /// 設定座標
            /// </summary>
            /// <param name="tXY">座標</param>
            /// <param name="bWalk">是否要進行移動處理:預設值-true</param>
            public void SetMapXY(TPoint tXY, bool bWalk = true)
            {
                // The standalone fight marker is moved before the Role check, so it tracks the
                // player even without a Role.
                if (m_NoRoleFightSmoke != null)
                {
                    // Map Y values are stored as non-positive UI coordinates. For example, (100,
                    // 40) becomes (100, -40), and (100, -40) is left as it is.
                    tXY.y = tXY.y > 0 ? -tXY.y : tXY.y;
                    m_NoRoleFightSmoke.transform.localPosition = new Vector3(tXY.x, tXY.y, m_NoRoleFightSmoke.transform.localPosition.z);
                }
                // The Unity object checks treat a destroyed Role or transform as missing, so
                // nothing further happens in that case.
                if (!this.Role || !this.Role.transform)
                {
                    return;
                }
                // for UI to adjust 坐標取反
                tXY.y = tXY.y > 0 ? -tXY.y : tXY.y;
                // The role is placed at the point first. With bWalk it is then also given a walk
                // order to that same point, while callers that seat the player pass false.
                Role.transform.localPosition = new Vector3(tXY.x, tXY.y, Role.transform.localPosition.z);
                if (bWalk)
                {
                    Role.WalkTo_MapPt(tXY.x, tXY.y);
                }
                // The out-fighting pet drops its old follow target and walks out again from behind
                // the player's new position.
                if (GoFightNpc != null)
                {
                    GoFightNpc.ClearFollowTargetPos();
                    GoFightNpc.WalkOutMasterBack();
                }
                // 如果是玩家就刷新地图（一般卷动）
                if (this == WL.InGamePlayer && WL.GameManager && WL.GameManager.MapManage)
                {
                    NowScene.CurrMap.RefreshMap();
                }
            }

            /// <summary>
            /// 需轉置的型態
            /// </summary>
            /// <param name="Ox"></param>
            /// <param name="Oy"></param>
            public void Direction2(float Ox, float Oy)
            {
                // Computes the facing from the current position toward (Ox, Oy), passing the
                // current facing as the starting value. It assigns through the hiding Direction
                // setter, so the Role turns too.
                Direction = (byte)gGameRuleFunc.GetDirection((E_Face)Direction, this.MapX, this.MapY, Ox, Oy);
            }

            /// <summary>
            /// 根據看的方向刷新 (一定要怪物面相自己一個方向：隊伍專用)
            /// </summary>
            public void RecShowDirection()
            {
                if (Role == null)
                {
                    return;
                }
                // Copies the role's facing back into the stored value through base.Direction,
                // bypassing the setter that would write it to Role again.
                base.Direction = Role.Direction;
            }

            /// <summary>
            /// 取得角色X座標
            /// </summary>
            public float MapX
            {
                get
                {
                    // Returns the sentinel -65500 when there is no live Role or transform, so
                    // callers can tell missing positions from real ones.
                    if (!this.Role || !this.Role.transform)
                    {
                        return -65500f;
                    }
                    else
                    {
                        return Role.transform.localPosition.x;
                    }
                }
            }

            /// <summary>
            /// 取得角色Y座標
            /// </summary>
            public float MapY
            {
                get
                {
                    // Uses the same -65500 sentinel as MapX when the Role is missing.
                    if (!this.Role || !this.Role.transform)
                    {
                        return -65500f;
                    }
                    else
                    {
                        return Role.transform.localPosition.y;
                    }
                }
            }

            /// <summary>
            /// 取得角色localPosition座標
            /// </summary>
            public Vector3 LocalPos
            {
                get
                {
                    // Returns Vector3.zero instead of the sentinel when the Role is missing.
                    if (!this.Role || !this.Role.transform)
                    {
                        return Vector3.zero;
                    }
                    else
                    {
                        return Role.transform.localPosition;
                    }
                }
            }

            /// <summary>
            /// 角色速度處理
            /// </summary>
            public float Speed
            {
                get
                {
                    // Reads 0 without a Role, and writes are dropped until a Role exists.
                    if (Role != null)
                    {
                        return Role.MoveSpeed;
                    }
                    return 0;
                }
                set
                {
                    if (Role != null)
                    {
                        Role.MoveSpeed = value;
                    }
                }
            }
            #endregion

            protected override void OnEnable()
            {
                base.OnEnable();
            }

            /// <summary>
            /// Object 摧毀
            /// </summary>
            protected override void OnDestroy()
            {
                //寵物人型和牌卡型都要destroy
                this.FHorse = null;

                //牽絆
                this.DelGoFightNpc();

                //多子寵物人型
                if (aryFollowNpc != null && aryFollowNpc.Length > 0)
                {
                    // All five slots, including 0, are destroyed and nulled. FHorse is only
                    // unreferenced above, so a mount taken from a slot is destroyed here with the
                    // other pets.
                    for (int i = 0; i < aryFollowNpc.Length; i++)
                    {
                        if (aryFollowNpc[i] != null)
                        {
                            g_Func.DestroyAndGC(aryFollowNpc[i]);
                            aryFollowNpc[i] = null;
                        }
                    }
                }
                // Once this is null, Npc returns null, so the slot helpers can no longer be used
                // on this object.
                this.aryFollowNpc = null;

                if (isTrafficTool != E_TrafficUse.None)
                {
                    // Releases the traffic tool through TrafficMgr, keyed by player ID, traffic
                    // item ID and the tool's thing index.
                    WL.GameManager.TrafficMgr.DelTraffic(this.ID, this.TrafficID, Traffic.ThingIdx);
                }

                if (Role && Role.gameObject)
                {
                    g_Func.DestroyAndGC(Role.gameObject);
                }
                // 释放资源
                this.isDoFishing = false;
                this.FishKind = 0;
                this.FishIdx = 0;
                isAutoGather = false;
                // Clearing Used marks this record as free. The isAutoGather assignment goes
                // through SetAutoGather, which touches the Role only when the value actually
                // changes.
                Used = false;
                PKVictoryCount = 0;
                base.OnDestroy();
            }

            /// <summary>
            /// 刪除戰鬥NPC
            /// </summary>
            private void DelGoFightNpc()
            {
                // Unlike DisGoFightNpc, this removes the pet's show object without walking it back
                // and without refreshing any UI.
                if (this.GoFightNpc != null)
                {
                    GoFightNpc.KillShowObj();
                }
                GoFightNpc = null;
            }

            /// <summary>
            /// 刪除目標寵物並整備寵物排序
            /// </summary>
            /// <param name="byIdx">索引</param>
            public void DelFollowNpcFIdx(byte byIdx)
            {
                // Only slots 1-4 can be removed, and non-player characters may remove only slot 1,
                // which matches AddFollowNpc where non-players only get slot 1.
                if (byIdx <= 0 || byIdx > 4)
                {
                    return;
                }
                            
                if (byIdx != 1 && Hum_Kind != E_HumKind.Player)
                {
                    // 非边缘玩家不能召唤NPC
                    return;
                }

                if (Hum_Kind == E_HumKind.Player)
                {
                    // For player characters, the local player recalls its out-fighting pet when
                    // that pet's index equals the removed slot.
                    Cplayer cPlayer = WL.GameManager.HumManage.GetInGamePlayer();
                    if (cPlayer != null && cPlayer.GoFightNpc != null && cPlayer.GoFightNpc.Index == byIdx)
                    {
                        cPlayer.DisGoFightNpc();
                    }
                }

                //如果騎乘拿掉
                if (FHorse != null && FHorse == aryFollowNpc[byIdx])
                {
                    DisMountHorse();
                }

                //先更新其他歸位  (成功收到一筆則>歸位1)
                UpdateFNpcOrder(Npc[byIdx].PosOrder);

                if (FollowNpcNum > 0)
                {
                    FollowNpcNum--;
                }

                if (Hum_Kind == E_HumKind.Player)
                {
                    // The pet's name is read here, before DelOneFollowNpc nulls the slot, so this
                    // step must stay ahead of that call.
                    UIHandle.AC_shortMsgForm.showMsg(aryFollowNpc[byIdx].Name + "離開你的隊伍", 1.5f);
                    WL.PlaySEB("wav0152");
                }
                DelOneFollowNpc(byIdx);

            }

            /// <summary>
            /// 刪除目標寵物
            /// </summary>
            /// <param name="byIdx">索引</param>
            private void DelOneFollowNpc(byte byIdx)
            {
                // Destroys the pet's show object and the pet itself and empties the slot. For the
                // local player it then lets the mission guide re-check player info.
                if (byIdx == 0 || byIdx > 4)
                {
                    return;
                }
                if (aryFollowNpc[byIdx] != null)
                {
                    if (aryFollowNpc[byIdx].CurrentShowObj != null)
                    {
                        g_Func.DestroyAndGC(aryFollowNpc[byIdx].CurrentShowObj.gameObject);
                    }

                    g_Func.DestroyAndGC(aryFollowNpc[byIdx]);
                    aryFollowNpc[byIdx] = null;
                }
                if (this == WL.InGamePlayer && WL.GameManager && WL.GameManager.MissionGuide)
                {
                    WL.GameManager.MissionGuide.OnPlayerInfoChangeCheck();
                }
            }

            /// <summary>
            /// 從目標依序往前更新
            /// </summary>
            /// <param name="iOrder">次序</param>
            private void UpdateFNpcOrder(int iOrder)
            {
                // Every used pet whose order is above iOrder moves down by one. Pets at or below
                // iOrder are left alone.
                for (int i = 1; i <= 4; i++)
                {
                    if (Npc[i] != null && Npc[i].Used)
                    {
                        if (Npc[i].PosOrder > iOrder)
                        {
                            Npc[i].PosOrder--;
                        }
                    }
                }
            }

            #region Base rule
            public virtual void DoUpdate(Cplayer MainPPL)
            {
                // Falls back to the local player when no main player is given, and does nothing if
                // that is also missing.
                if (!MainPPL)
                {
                    MainPPL = WL.InGamePlayer;
                    if (!MainPPL)
                    {
                        return;
                    }
                }
                // The spring check and pet update run only for the main player or for others on
                // the same scene and floor.
                if (this == MainPPL || (this.SceneNum == MainPPL.SceneNum && this.NowFloorIdx == MainPPL.NowFloorIdx))
                {
                    CheckDoBathSpring();
                    if (GoFightNpc != null)
                    {
                        GoFightNpc.DoUpdate();
                    }
                }
            } 
            #endregion

            /// <summary>
            /// CopyHuman
            /// </summary>
            /// <param name="Hum"></param>
            public void CopyHuman(CBasePlayer Hum)
            {
                // The Unity bool check treats a null or destroyed source as nothing to copy.
                if (!Hum)
                {
                    return;
                }

                //copy main info

                Used = Hum.Used;
                ID = Hum.ID;
                Name = Hum.Name;
                FromDBID = Hum.FromDBID;
                Sex = Hum.Sex;
                BodyHeight = Hum.BodyHeight;
                Hum_Kind = Hum.Hum_Kind;
                DBKind = Hum.DBKind;
                WeaponID = Hum.WeaponID;
                BodyStyle = Hum.BodyStyle;
                HeadStyle = Hum.HeadStyle;
                Face = Hum.Face;
                Pallet = Hum.Pallet;
                Element = Hum.Element;
                FlyHight = Hum.FlyHight;
                HPHeight = Hum.HPHeight;

                //copy equip
                for (int i = 1; i <= 6; i++)
                {
                    // Each of equipment slots 1-6 is initialized with the source's kind the first
                    // time it is empty (kind 0). Then only ID and Modeling are copied, so damage,
                    // element and the other equipment fields keep their old values.
                    if (Equip[i].Equip_Kind == 0)
                    {
                        Equip[i].DoEquipInit(Hum.Equip[i].Equip_Kind);
                    }
                    Equip[i].ID = Hum.Equip[i].ID;
                    Equip[i].Modeling = Hum.Equip[i].Modeling;
                }


                Lv = Hum.Lv;
                Job = Hum.Job;
                Degree = Hum.Degree;
                PotentialEnergy = Hum.PotentialEnergy;
                FlowerID = Hum.FlowerID;
                this.MasterID = Hum.MasterID;
                this.BodyOffId = Hum.BodyOffId;
                this.OldSex = Hum.OldSex;
                this.OldBodyStyle = Hum.OldBodyStyle;
                this.OldPallet = Hum.OldPallet;
                this.PlayerPallet = Hum.PlayerPallet;
            }

            /// <summary>
            /// 從一般角色複製基本資訊 --
            /// </summary>
            /// <param name="cFrom">角色</param>
            public void CopyFromBase(CPlayerInfo cFrom)
            {
                // The Unity bool check makes a null or destroyed source a no-op.
                if (!cFrom)
                {
                    return;
                }
                this.BodyStyle = cFrom.BodyStyle;
                this.Degree = cFrom.Degree;
                this.DestX = cFrom.DestX;
                this.DestY = cFrom.DestY;
                this.Element = cFrom.Element;
                // Walks the source's equipment length and copies each slot with CopyFrom, so this
                // object needs at least as many equipment slots as the source.
                for (int i = 0; i < cFrom.Equip.Length; i++)
                {
                    this.Equip[i].CopyFrom(cFrom.Equip[i]);
                }
                this.Exp = cFrom.Exp;
                this.Face = cFrom.Face;
                this.Gold = cFrom.Gold;
                this.HeadStyle = cFrom.HeadStyle;
                this.Hp = cFrom.Hp;
                base.ID = cFrom.ID;
                this.Job = cFrom.Job;
                this.Lv = cFrom.Lv;
                base.MaxHp = cFrom.MaxHp;
                base.MaxSp = cFrom.MaxSp;
                this.Name = cFrom.Name;
                this.Patt1 = cFrom.Patt1;
                this.Patt2 = cFrom.Patt2;
                this.PlayerPallet = cFrom.PlayerPallet;
                // Writes through base.Direction, bypassing the hiding Direction setter, so the
                // Role's facing is not touched.
                base.Direction = cFrom.Direction;
                // Writes through base.Role, which skips this class's Role setter. SetDataSource,
                // the fight-marker refresh and the click hookup are not run, and both objects end
                // up referring to the same role.
                base.Role = cFrom.Role;
                base.SceneNum = cFrom.SceneNum;
                this.Sex = cFrom.Sex;
                this.Sp = cFrom.Sp;
            }

            /// <summary>
            /// 檢查是否進入溫泉水域
            /// </summary>
            public void CheckDoBathSpring()
            {
                // The check runs only with a Role, a local player on the same scene and floor, and
                // no traffic tool in use.
                if (Role == null)
                {
                    return;
                }
                Cplayer cMainPlayer = WL.InGamePlayer;
                if (cMainPlayer == null)
                {
                    return;
                }
                if (SceneNum != cMainPlayer.SceneNum)
                {
                    return;
                }
                if (NowFloorIdx != cMainPlayer.NowFloorIdx)
                {
                    return;
                }
                if (Traffic != null && Traffic.UseStatus == E_TrafficUse.Use)
                {
                    return;
                }
                E_Pose ePose = E_Pose.Bath;
                Vector2 vNpcPos = Vector2.zero;
                // Samples the map block under the role's floored position. For example, (12.7,
                // -30.2) is looked up as (12, -31).
                E_Block eBlock = CMap.GetMapBlock(Mathf.FloorToInt(Role.transform.localPosition.x), Mathf.FloorToInt(Role.transform.localPosition.y));
                if (eBlock == E_Block.Water)
                {
                    // 騎乘中先下馬
                    if (isRiding && FHorse != null)
                    {
                        miRideIDOnSpring = FHorse.ID;
                        mbyRideIndexOnSpring = FHorse.Index;
                        DisMountHorse(false);
                        Role.ChangeToSpringPic();
                    }
                    // Only the first tick in water switches state and talks to the server. Later
                    // ticks find isDoBathSpring already true and skip this block.
                    if (!isDoBathSpring)
                    {
                        isDoBathSpring = true;
                        // When the local player's IsChangeStus is 1, it is moved to 2 and a
                        // matching message is sent, so this message is sent at most once per such
                        // state.
                        if (WL.InGamePlayer.IsChangeStus == 1)
                        {
                            WL.InGamePlayer.IsChangeStus = 2;
                            WL.GameManager.FConnect.SedMessage((byte)23, (byte)114, CBaseConnect.ByteToChar(4));
                        }
                        Role.ChangeToSpringPic();
                        if (isSpringGround && cMainPlayer.IsMe(ID))
                        {
                            WL.GameManager.FConnect.SedMessage((byte)23, (byte)51, string.Empty);
                        }
                        // The Bath pose is reported to the server. C_GSSendChangePose sends it
                        // only for the local player.
                        C_GSSendChangePose(ePose);
                    }
                }
                else if (isDoBathSpring)
                {
                    // Leaving water while bathing restores the normal state, including any saved
                    // mount.
                    UnDobathSpring();
                }

                // 出戰寵物在水中時隱藏
                if (GoFightNpc != null)
                {
                    // The out-fighting pet is hidden while its own position is on a water block
                    // and shown elsewhere, independent of the player's state.
                    vNpcPos = GoFightNpc.GetFNpcPos();
                    eBlock = CMap.GetMapBlock(Mathf.FloorToInt(vNpcPos.x), Mathf.FloorToInt(vNpcPos.y));
                    if (eBlock == E_Block.Water)
                    {
                        GoFightNpc.DoChangeVisible(false);
                    }
                    else
                    {
                        GoFightNpc.DoChangeVisible(true);
                    }
                }
            }

            /// <summary>
            /// 離開溫泉洗澡狀態
            /// </summary>
            public void UnDobathSpring()
            {
                // Starts from Walk as the pose to report and switches it to Riding only when a
                // mount is restored.
                E_Pose ePose = E_Pose.Walk;
                isDoBathSpring = false;
                // Only the local player tells the server it left the spring.
                if (WL.InGamePlayer.IsMe(ID))
                {
                    WL.GameManager.FConnect.SedMessage((byte)23, (byte)52, string.Empty);
                }
                Role.ChangeToNormalPic(ePose);
                // 還原進溫泉前的坐騎
                if (miRideIDOnSpring > 0)
                {
                    // Remounting is skipped when the out-fighting pet has the saved mount's slot
                    // index. The saved ID and index are reset in either case.
                    if (GoFightNpc == null || GoFightNpc.Index != mbyRideIndexOnSpring)
                    {
                        MountHorse(miRideIDOnSpring, mbyRideIndexOnSpring, false);
                        Role.NowForcePose = E_Pose.Riding;
                        ePose = E_Pose.Riding;
                    }
                    miRideIDOnSpring = 0;
                    mbyRideIndexOnSpring = 0;
                }
                // The final pose, Walk or Riding, is reported so the server matches the visible
                // state.
                C_GSSendChangePose(ePose);
            }

            /// <summary>
            /// 通知伺服器動作改變
            /// </summary>
            /// <param name="ePose">動作</param>
            public void C_GSSendChangePose(E_Pose ePose)
            {
                // Sends only for the local player. The pose is packed as a single byte, so pose
                // values must fit in 0-255.
                if (WL.InGamePlayer.IsMe(ID))
                {
                    WL.GameManager.FConnect.SedMessage((byte)32, (byte)2, CBaseConnect.ByteToChar((byte)ePose));
                }
            }

            /// <summary>
            /// 穿上裝備並顯示裝備訊息
            /// </summary>
            /// <param name="wItemID">物品ID</param>
            /// <param name="byDamage">損壞程度(1~255) - 遊戲設定ABCD 0123</param>
            /// <param name="byElm">該裝飾之元素屬性</param>
            /// <param name="byElmValue">該裝飾之元素3~95</param>
            /// <param name="wMagicSparId"></param>
            /// <param name="dAvailTime"></param>
            /// <param name="byBeatLv">強化等級</param>
            /// <param name="byDiffer">時裝習性</param>
            /// <param name="wModeling">時裝外型</param>
            /// <param name="bShowAtt">是否顯示裝備資訊</param>
            public void FitEquip(ushort wItemID, byte byDamage = 0, byte byElm = 0, byte byElmValue = 0, ushort wMagicSparId = 0, double dAvailTime = 0, byte byBeatLv = 0, byte byDiffer = 0, ushort wModeling = 0, bool bShowAtt = true)
            {
                // The slot comes from the item's FitType, and every stored field of that slot is
                // overwritten, with omitted arguments written as 0. The stat-change message is
                // shown only when bShowAtt is true.
                COneItemData item = DataMgrs.ItemData.GetOneItem(wItemID);
                byte byPos = item.FitType;
                this.Equip[byPos].ID = item.ID;
                this.Equip[byPos].Damage = byDamage;
                this.Equip[byPos].Element = byElm;
                this.Equip[byPos].ElementValue = byElmValue;
                this.Equip[byPos].MagicSparId = wMagicSparId;
                this.Equip[byPos].AvailTime = dAvailTime;
                this.Equip[byPos].BeatLv = byBeatLv;
                this.Equip[byPos].Differ = byDiffer;
                this.Equip[byPos].Modeling = wModeling;
                if (bShowAtt == true)
                {
                    ShowFitEquipInfo(wItemID, E_EquipState.Equip);
                }
            }

            /// <summary>
            /// 根據NPCID尋找寵物索引
            /// </summary>
            /// <param name="iNPCID">寵物ID</param>
            /// <returns>寵物索引</returns>
            public byte FindIDFollowNPC(int iNPCID)
            {
                // Returns the slot 1-4 of the first used pet with this ID. Slot 0 is never
                // searched, so 0 means not found.
                for (byte i = 1; i <= 4; i++)
                {
                    if (Npc[i] == null)
                    {
                        continue;
                    }
                    if (Npc[i].Used && Npc[i].ID == iNPCID)
                    {
                        return i;
                    }
                }
                return 0;
            }

            /// <summary>
            /// 依據次數找尋寵物
            /// </summary>
            /// <param name="iOrder">次數</param>
            /// <returns>寵物</returns>
            public byte FindOrderFNpc(int iOrder)
            {
                // Returns the slot of the used pet at the given display order, or 0 when none has
                // it.
                for (byte i = 1; i <= 4; i++)
                {
                    if (Npc[i] != null && Npc[i].Used)
                    {
                        if (Npc[i].PosOrder == iOrder)
                        {
                            return i;
                        }
                    }
                }
                return 0;
            }

            /// <summary>
            /// 尋找可使用的寵物欄
            /// </summary>
            /// <returns>可使用的寵物欄</returns>
            private byte FindEmptyFNpc()
            {
                // Returns the first slot that is null or not marked used. For example, with slots
                // 1 and 2 used and slot 3 null, it returns 3, and it returns 0 when all four are
                // busy.
                byte byRet = 0;
                for (byRet = 1; byRet <= 4; byRet++)
                {
                    if (Npc[byRet] == null || !Npc[byRet].Used)
                    {
                        return byRet;
                    }
                }
                return 0;
            }

            /// <summary>
            /// npcId存在
            /// </summary>
            /// <param name="wNpcID">npcId</param>
            /// <returns></returns>
            public bool IsFNpcExists(ushort wNpcID)
            {
                // True when a used slot holds this ID, so unused slots with the same ID do not
                // count.
                return FindIDFNpc(wNpcID) != null;
            }

            /// <summary>
            /// 尋找NPC自定義ID 找尋NPC
            /// </summary>
            /// <param name="wNpcID">NPC的自定義ID</param>
            /// <returns>NPC的引用</returns>
            private CFollowNpc FindIDFNpc(ushort wNpcID)
            {
                // Only slots marked Used match, so an unused slot with a leftover ID is ignored.
                for (int i = 1; i <= 4; i++)
                {
                    if (Npc[i] != null && Npc[i].Used && Npc[i].ID == wNpcID)
                    {
                        return Npc[i];
                    }
                }
                return null;
            }

            /// <summary>
            /// 增加一個跟隨寵物
            /// </summary>
            /// <param name="iNpcID">增加NPC</param>
            /// <returns>寵物NPC</returns>
            public CFollowNpc AddFollowNpc(int iNpcID)
            {
                // System.Convert.ToUInt16 throws an OverflowException for values outside 0-65535.
                ushort wNpcID = System.Convert.ToUInt16(iNpcID);
                // A pet with the same ID already present is refused, which keeps IDs unique across
                // slots.
                if (FindIDFNpc(wNpcID) != null)
                {
                    return null;
                }
                byte byIndex = FindEmptyFNpc();
                // Non-player characters may only take slot 1. When slot 1 is busy the free slot is
                // something else, and the request is refused.
                if (byIndex != 1 && Hum_Kind != E_HumKind.Player)
                {
                    // 非边缘玩家不能召唤NPC
                    return null;
                }
                if (byIndex == 0)
                {
                    return null;
                }
                CFollowNpc ret = AddFollowNpcFIdx(byIndex, wNpcID);
                // Pets added this way start hidden until they are sent out or shown.
                ret.Visible = false;
                return ret;
            }

            /// <summary>
            /// 依據 Index號碼(1-4) 增加跟隨寵物
            /// </summary>
            /// <param name="byIndex">寵物索引(1-4)</param>
            /// <param name="wNpcID">寵物NPCID</param>
            /// <returns>寵物引用</returns>
            public CFollowNpc AddFollowNpcFIdx(byte byIndex, ushort wNpcID)
            {
                // Slots outside 1-4 are rejected before the count changes.
                if (byIndex <= 0 || byIndex > 4)
                {
                    return null;
                }
                // The count rises on each call, also when the slot already holds a pet that is
                // only reloaded, up to a cap of 4.
                if (FollowNpcNum < 4)
                {
                    FollowNpcNum++;
                }

                // A new instance is created only for an empty slot. An existing one keeps its
                // original init order and is just reloaded from the NPC ID.
                if (aryFollowNpc[byIndex] == null)
                {
                    aryFollowNpc[byIndex] = ScriptableObject.CreateInstance<CFollowNpc>();
                    aryFollowNpc[byIndex].DoFNpcInit(byIndex, this, FollowNpcNum);
                }
                aryFollowNpc[byIndex].LoadFromNpcID(wNpcID);
                if (Hum_Kind == E_HumKind.Player && WL.GameManager.FNpcManage != null)
                {
                    // For player characters with a pet manager, the slot's parameters are set up
                    // first so that MaxHp and MaxSp are known before HP and SP are filled to full.
                    CFNpcManager.SetFNpcDBParam(byIndex);
                    CFNpcManager.SetFNpcParam(byIndex);
                    CFNpcManager.SetFNpcCalParam(byIndex);
                    aryFollowNpc[byIndex].HP = aryFollowNpc[byIndex].MaxHp;
                    aryFollowNpc[byIndex].SP = aryFollowNpc[byIndex].MaxSp;

                    // In a team, the new pet stays hidden.
                    if (TeamStatus != E_TeamStatus.None)
                    {
                        aryFollowNpc[byIndex].Visible = false;
                    }
                }
                if (Hum_Kind == E_HumKind.Player && UIHandle.UI_GroupForm != null)
                {
                    UIHandle.UI_GroupForm.RefreshNpcAbout();
                }
                if (this == WL.InGamePlayer && WL.GameManager && WL.GameManager.MissionGuide)
                {
                    WL.GameManager.MissionGuide.OnPlayerInfoChangeCheck();
                }
                return aryFollowNpc[byIndex];
            }

            #region FindPlayer

            #region Team correlation

            /// <summary>
            /// 设置当前玩家的队长信息
            /// </summary>
            public void RefreshFollowTarget()
            {
                // A target is set only when a Role exists. Players outside a team and team leaders
                // follow no one.
                if (Role == null)
                {
                    return;
                }

                if (this.TeamStatus == E_TeamStatus.None || this.TeamStatus == E_TeamStatus.Leader)     //非隊伍模式 或是隊長 (找不到上級結束)
                {
                    Role.FollowTarget = null;
                    return;
                }
                else
                {
                    int iLeaderID = 0;
                    int iIndex = 0;
                    //找出比他沒DIE的次序
                    //找出123是誰(不是隊長)
                    if (Team.Partner == null)
                    {
                        // Allocates four partner entries when the team has none, so the index 1-3
                        // loop below can run.
                        Team.Partner = new TCY_Partner[4];
                    }
                    // Finds this player's position among partner slots 1-3. If the player is not
                    // found, iIndex stays 0 and the leader is followed.
                    for (int i = 1; i <= 3; i++)
                    {
                        if (Team.Partner[i].ID == this.ID)      // 目前ID與,伙伴ID 相同找到目前位置
                        {
                            iIndex = i;
                            break;
                        }
                    }
                    if (iIndex > 1)
                    {
                        // Scans the partners in front of this one, and the last one found with a
                        // loaded Role wins. With partners A, B and this player at 1, 2 and 3, the
                        // target is B, or A when B has no Role.
                        for (int i = 1; i < iIndex; i++)        // 找隊長比他還前面 ~~~ 找誰是領頭的
                        {
                            if (Team.Partner[i].ID > 0)    //伙伴有值
                            {
                                CBasePlayer hum = WL.GameManager.HumManage.FindPlayer(Team.Partner[i].ID);
                                if (hum == null || hum.Role == null)
                                {
                                    continue;
                                }
                                iLeaderID = Team.Partner[i].ID;
                            }
                        }
                    }
                    if (iLeaderID == 0)
                    {
                        // With no usable partner in front, the team leader is followed instead.
                        iLeaderID = Team.LeaderID;
                    }
                    CBasePlayer leader = WL.GameManager.HumManage.FindPlayer(iLeaderID);
                    if (leader == null)
                    {
                        Role.FollowTarget = null;
                        return;
                    }

                    // A leader who is found but has no Role leaves the player with no follow
                    // target.
                    if (leader.Role == null)
                    {
                        Role.FollowTarget = null;
                    }
                    else
                    {
                        Role.FollowTarget = leader.Role.gameObject;
                    }
                }

            }
            #endregion

            /// <summary>
            /// 設定玩家角色狀態
            /// </summary>
            /// <param name="Attr_Kind"></param>
            /// <param name="Num"></param>
            /// <param name="Attr_Param"></param>
            public virtual void SetAttr(E_AttrKind Attr_Kind, int Num, int Attr_Param = 0)
            {
                switch (Attr_Kind)
                {
                    case E_AttrKind.Lv:
                        // Level and Degree are cast to byte, so values above 255 wrap. For
                        // example, 300 becomes 44.
                        this.Lv = (byte)Num;
                        break;
                    case E_AttrKind.Hp:
                        // HP is clamped to 0-65535, so -5 becomes 0 and 70000 becomes 65535.
                        if (Num < 0)
                        {
                            this.Hp = 0;
                        }
                        else if (Num > 65535)
                        {
                            this.Hp = 65535;
                        }
                        else
                        {
                            this.Hp = Num;
                        }
                        break;
                    case E_AttrKind.Sp:
                        this.Sp = Num;
                        break;
                    // Con and Wis are cast to ushort, so negative or oversized values wrap rather
                    // than clamp.
                    case E_AttrKind.Con:
                        this.Con = (ushort)Num;
                        break;
                    case E_AttrKind.Wis:
                        this.Wis = (ushort)Num;
                        break;
                    case E_AttrKind.EMHp:
                        this.EMHpEx = Num;
                        break;
                    case E_AttrKind.EMSp:
                        this.EMSpEx = Num;
                        break;
                    case E_AttrKind.SpringHp:
                        this.SpringHp = (ushort)Num;
                        break;
                    case E_AttrKind.SpringSp:
                        this.SpringSp = (ushort)Num;
                        // MaxHp and MaxSp are recomputed only here, from the current Lv, Con and
                        // Wis, the equipment bonuses and both spring values. A SpringHp change
                        // therefore appears in MaxHp only after a later SpringSp update.
                        this.MaxHp = gGameRuleFunc.CalcMaxHp(this.Lv, this.Con, this.EMHpEx, this.SpringHp, 0);
                        this.MaxSp = gGameRuleFunc.CalcMaxSp(this.Lv, this.Wis, this.EMSpEx, this.SpringSp, 0);
                        break;
                    case E_AttrKind.Degree:
                        this.Degree = (byte)Num;
                        break;
                    case E_AttrKind.Job:
                        this.Job = (E_CareerType)(byte)Num;
                        break;
                }
            }

            /// <summary>
            /// 刷新真人的 Bodyoff 模型
            /// </summary>
            public void DoRefreshBodyOff()
            {
                // Without a Role nothing is rebuilt.
                if (Role == null)
                {
                    return;
                }
                // With BodyOffId 0 the human model is rebuilt: the body-off is cleared, sex and
                // hair are applied, and the equipment is redrawn, followed by the palette and the
                // current pose.
                if (BodyOffId == 0)       // 還原真人
                {
                    ushort tmpItemID = 0;
                    Role.ClearBodyOff();
                    Role.SetSex(Sex);
                    Role.SetHair(this.Sex, this.HeadStyle);
                    Role.ClearEquip();
                    for (int i = 1; i <= 6; i++)
                    {
                        // Each slot shows its fashion model when Modeling is nonzero and otherwise
                        // its item ID. For example, ID 120 with Modeling 450 draws 450.
                        if (Equip[i].Modeling > 0)
                        {
                            tmpItemID = Equip[i].Modeling;
                        }
                        else if (Equip[i].Modeling == 0)
                        {
                            tmpItemID = Equip[i].ID;
                        }
                        Role.SetEquip(Sex, tmpItemID);
                    }
                    Role.SetMaterialChangeColor(this.PlayerPallet);
                    Role.SetPose(Role.CurrPose);
                }
                else    // 換掉BodyOff
                {
                    // With a body-off model, equipment and hair are cleared so only the body-off
                    // model is shown.
                    Role.SetBodyOff(BodyOffId);
                    Role.ClearEquip();
                    Role.ClearHair();
                }
            }

            #region Click Events

            private void SetClickEvent()
            {
                // A role without a UIEventTrigger gets no click handling.
                UIEventTrigger uiEvent = Role.GetComponent<UIEventTrigger>();
                if (uiEvent == null)
                {
                    return;
                }
                // EventDelegate.Set replaces the existing onClick list, so assigning Role again
                // does not stack handlers.
                EventDelegate.Set(uiEvent.onClick, () =>
                {
                    OnClickPlayer();
                });
            }

            /// <summary>
            /// 滑鼠點選玩家回呼
            /// </summary>
            public void OnClickPlayer()
            {
                // 偷東西中
                if (UIHandle.UI_HotKeyForm != null &&
                    UIHandle.UI_HotKeyForm.HotKeyState == E_HotKeyState.Choosing &&
                    UIHandle.UI_HotKeyForm.HotKey_Kind > 0)
                {
                    // During hotkey target choosing the click is handed to the hotkey form, and
                    // handling then continues below rather than stopping.
                    UIHandle.UI_HotKeyForm.ClickPlayer();
                }

                // for PK
                if (WL.GameManager.JoinFightMnager != null)
                {
                    // In every join mode the request is addressed to the target's team leader, or
                    // to the target itself when it is not in a team.
                    int iTargetTeamID = 0;
                    // 觀戰
                    if (WL.GameManager.JoinFightMnager.JoinType == E_WarType.War_Guest)
                    {
                        // 自己的寵物不能被當作PK/觀戰目標
                        if (War_Style == E_WarType.War_None)
                        {
                            return;
                        }
                        if (War_Style == E_WarType.War_Guest)
                        {
                            return;
                        }
                        if (this.isDoBathinHome)
                        {
                            WL.GameManager.FlyMsgManager.AddMsg("對方洗澡中，取消動作");
                            return;
                        }
                        if (WL.InGamePlayer.isDoBathinHome)
                        {
                            WL.GameManager.FlyMsgManager.AddMsg("洗澡中，取消動作");
                            return;
                        }
                        if (WL.InGamePlayer.isDoFishing)
                        {
                            WL.GameManager.FlyMsgManager.AddMsg("正在釣魚中，取消動作");
                            return;
                        }
                        if (WL.InGamePlayer.isAutoGather)
                        {
                            WL.GameManager.FlyMsgManager.AddMsg("自動採集中，取消動作");
                            return;
                        }

                        // An ID of 0 means there is no valid target, and no request is sent.
                        if (this.TeamStatus == E_TeamStatus.None)
                        {
                            iTargetTeamID = ID;
                        }
                        else
                        {
                            iTargetTeamID = Team.LeaderID;
                        }
                        if (iTargetTeamID == 0)
                        {
                            return;
                        }
                        //GuestTargetID
                        WL.GameManager.FConnect.SedMessage((byte)11, (byte)2, (char)4 + CBaseConnect.IntToChar(iTargetTeamID) + CBaseConnect.WordToChar(0));

                        return;
                    }
                    // 參戰
                    else if (WL.GameManager.JoinFightMnager.JoinType == E_WarType.War_Join)
                    {
                        if (WL.InGamePlayer.isDoFishing)
                        {
                            WL.GameManager.FlyMsgManager.AddMsg("正在釣魚中，取消動作");
                            return;
                        }
                        if (WL.InGamePlayer.isAutoGather)
                        {
                            WL.GameManager.FlyMsgManager.AddMsg("自動採集中，取消動作");
                            return;
                        }
                        if (this.isDoBathinHome)
                        {
                            WL.GameManager.FlyMsgManager.AddMsg("對方洗澡中，取消動作");
                            return;
                        }
                        if (WL.InGamePlayer.isDoBathinHome)
                        {
                            WL.GameManager.FlyMsgManager.AddMsg("洗澡中，取消動作");
                            return;
                        }
                        // 自己的寵物不能被當作PK/觀戰目標
                        if (War_Style == E_WarType.War_None)
                        {
                            return;
                        }
                        if (War_Style == E_WarType.War_Guest)
                        {
                            return;
                        }
                        // The distance check uses local positions and is skipped when the target
                        // has no Role. Targets more than 170 units away are refused.
                        if (Role != null && Vector3.Distance(Role.transform.localPosition, WL.InGamePlayer.Role.transform.localPosition) > 170f)
                        {
                            WL.GameManager.FlyMsgManager.AddMsg("距離太遠");
                            return;
                        }

                        if (this.TeamStatus == E_TeamStatus.None)
                        {
                            iTargetTeamID = ID;
                        }
                        else
                        {
                            iTargetTeamID = Team.LeaderID;
                        }
                        if (iTargetTeamID == 0)
                        {
                            return;
                        }
                        //TeamJoinID
                        WL.GameManager.FConnect.SedMessage((byte)11, (byte)2, (char)5 + CBaseConnect.IntToChar(iTargetTeamID) + CBaseConnect.WordToChar(0));
                        return;
                    }
                    else if (WL.GameManager.JoinFightMnager.JoinType == E_WarType.War_PkMapNPC)
                    {
                        // Clicking yourself in this mode cancels the PK selection.
                        if (this.ID == WL.InGamePlayer.ID)
                        {
                            WL.GameManager.JoinFightMnager.CancelSelect();
                            return;
                        }
                        // Bit 0 of the scene's limit type forbids PK in the local player's current
                        // scene.
                        if (CSceneDataManager.Instance != null && (CSceneDataManager.Instance.FindLimitType(WL.InGamePlayer.SceneNum) & 1) > 0)
                        {
                            WL.GameManager.FlyMsgManager.AddMsg("此場景不能PK");
                            return;
                        }
                        if (WL.InGamePlayer.isDoFishing)
                        {
                            WL.GameManager.FlyMsgManager.AddMsg("正在釣魚中，取消動作");
                            return;
                        }
                        if (WL.InGamePlayer.isDoBathinHome)
                        {
                            WL.GameManager.FlyMsgManager.AddMsg("洗澡中，取消動作");
                            return;
                        }
                        if (WL.InGamePlayer.isAutoGather)
                        {
                            WL.GameManager.FlyMsgManager.AddMsg("自動採集中，取消動作");
                            return;
                        }
                        if (this.isDoBathinHome)
                        {
                            WL.GameManager.FlyMsgManager.AddMsg("對方洗澡中，取消動作");
                            return;
                        }
                        if (War_Style == E_WarType.War_Guest)
                        {
                            WL.GameManager.FlyMsgManager.AddMsg("對方在觀戰中,無法PK");
                            return;
                        }
                        if (Flags.Systems != null && Flags.Systems.SwitchFlagAry[1] == 2)
                        {
                            WL.GameManager.FlyMsgManager.AddMsg("PK 開關關閉無法 PK 玩家");
                            return;
                        }
                        // A member of a team led by the local player cannot be challenged. Members
                        // of other teams are addressed through their leader.
                        if (TeamStatus == E_TeamStatus.Member)
                        {
                            if (Team.LeaderID == WL.InGamePlayer.ID)
                            {
                                UIHandle.AC_shortMsgForm.showMsg("不能pk自己的隊員", 1);
                                return;
                            }
                            else
                            {
                                iTargetTeamID = Team.LeaderID;
                            }
                        }
                        else
                        {
                            iTargetTeamID = ID;
                        }
                        //TeamJoinID
                        WL.GameManager.FConnect.SedMessage((byte)11, (byte)2, (char)2 + CBaseConnect.IntToChar(iTargetTeamID) + CBaseConnect.WordToChar(0));
                        
                        if (CMainForm.Instance != null)
                        {
                            // After a PK request is sent, the PK button is set back to its normal
                            // state.
                            CMainForm.Instance.SetPKBtnStatus(UIButtonColor.State.Normal);
                        }

                        return;
                    }

                    // With no join mode active and a target in an active war, a choice between
                    // spectating and joining is offered and the target is remembered for the
                    // chosen action.
                    if ((int)WL.GameManager.JoinFightMnager.JoinType == 0 && War_Style != E_WarType.War_Guest && War_Style != E_WarType.War_None)
                    {
                        List<string> strParam = new List<string>();

                        strParam.Add("觀戰");
                        strParam.Add("參戰");

                        WL.GameManager.JoinFightMnager.SetClickPlayer(this);

                        UIHandle.Se_TalkMsgFormPlus.showMsg(WL.GameManager.JoinFightMnager.ClickPlayerDo, WL.GameManager.JoinFightMnager.ClearSelectPlayer, "請選擇要執行的動作", strParam);
                        return;
                    }

                    // Any other click clears the join selection and falls through to the normal
                    // player form.
                    WL.GameManager.JoinFightMnager.ClearSelect();
                }

                if (UIHandle.UI_ClickPlayerForm != null)
                {
                    UIHandle.UI_ClickPlayerForm.ShowPlayer(this);
                }

                // For the local player on a transmission-type traffic tool, that tool's name and
                // kind are shown in the transport form.
                if (UIHandle.UI_TransportationForm != null && ID == WL.InGamePlayer.ID)
                {
                    if (gGameRuleFunc.IsTransmiTool(this.TrafficID) != E_TransmiKind.None)
                    {
                        string itemName = DataMgrs.ItemData.GetName(this.TrafficID);
                        E_TransmiKind transmiKind = gGameRuleFunc.IsTransmiTool(this.TrafficID);
                        UIHandle.UI_TransportationForm.ShowTransmi(itemName, transmiKind);
                    }
                }
            }
            #endregion

            /// <summary>
            /// 顯示穿脫裝備後的屬性變化
            /// </summary>
            /// <param name="uItemId">物品ID</param>
            public void ShowFitEquipInfo(ushort uItemId, E_EquipState State = E_EquipState.Equip)
            {
                string strText = string.Empty;
                string tmpText = string.Empty;
                rAttr rEquipAttr = new rAttr();

                COneItemData item = DataMgrs.ItemData.GetOneItem(uItemId);
                // The None state returns before any message is built.
                switch (State)
                {
                    case E_EquipState.None:
                        return;
                    case E_EquipState.Equip:
                        tmpText = "已裝備";
                        break;
                    case E_EquipState.TakeOff:
                        tmpText = "已卸下";
                        break;
                }
                // Items with FitType 0 produce no message.
                if (item.FitType > 0)
                {
                    strText = "[ " + item.Name + " ] " + tmpText;

                    // Each change is the current bonus minus HumManage.TempAttr, so the result is
                    // meaningful only when TempAttr still holds the values from before the change.
                    // For example, EAtkEx 35 against 20 reports a rise of 15, and 12 against 20
                    // reports a drop of 8.
                    rEquipAttr.EMAtkEx = EMAtkEx - WL.GameManager.HumManage.TempAttr.EMAtkEx;
                    rEquipAttr.EMDefEx = EMDefEx - WL.GameManager.HumManage.TempAttr.EMDefEx;
                    rEquipAttr.EAtkEx = EAtkEx - WL.GameManager.HumManage.TempAttr.EAtkEx;
                    rEquipAttr.EDefEx = EDefEx - WL.GameManager.HumManage.TempAttr.EDefEx;
                    rEquipAttr.ESpdEx = ESpdEx - WL.GameManager.HumManage.TempAttr.ESpdEx;
                    rEquipAttr.EMHpEx = EMHpEx - WL.GameManager.HumManage.TempAttr.EMHpEx;
                    rEquipAttr.EMSpEx = EMSpEx - WL.GameManager.HumManage.TempAttr.EMSpEx;

                    // Each stat adds a line only when its change is nonzero. A drop is shown as
                    // the absolute value with a decrease label.
                    if (rEquipAttr.EAtkEx > 0)
                    {
                        strText += "\n" + "攻擊力上升 " + rEquipAttr.EAtkEx.ToString();
                    }
                    else if (rEquipAttr.EAtkEx < 0)
                    {
                        strText += "\n" + "攻擊力下降 " + Mathf.Abs(rEquipAttr.EAtkEx).ToString();
                    }

                    if (rEquipAttr.EDefEx > 0)
                    {
                        strText += "\n" + "防禦力上升 " + rEquipAttr.EDefEx.ToString();
                    }
                    else if (rEquipAttr.EDefEx < 0)
                    {
                        strText += "\n" + "防禦力下降 " + Mathf.Abs(rEquipAttr.EDefEx).ToString();
                    }

                    if (rEquipAttr.ESpdEx > 0)
                    {
                        strText += "\n" + "靈巧上升 " + rEquipAttr.ESpdEx.ToString();
                    }
                    else if (rEquipAttr.ESpdEx < 0)
                    {
                        strText += "\n" + "靈巧下降 " + Mathf.Abs(rEquipAttr.ESpdEx).ToString();
                    }

                    if (rEquipAttr.EMAtkEx > 0)
                    {
                        strText += "\n" + "魔法攻擊力上升 " + rEquipAttr.EMAtkEx.ToString();
                    }
                    else if (rEquipAttr.EMAtkEx < 0)
                    {
                        strText += "\n" + "魔法攻擊力下降 " + Mathf.Abs(rEquipAttr.EMAtkEx).ToString();
                    }

                    if (rEquipAttr.EMDefEx > 0)
                    {
                        strText += "\n" + "魔法防禦力上升 " + rEquipAttr.EMDefEx.ToString();
                    }
                    else if (rEquipAttr.EMDefEx < 0)
                    {
                        strText += "\n" + "魔法防禦力下降 " + Mathf.Abs(rEquipAttr.EMDefEx).ToString();
                    }

                    if (rEquipAttr.EMHpEx > 0)
                    {
                        strText += "\n" + "最大Hp 上升" + rEquipAttr.EMHpEx.ToString();
                    }
                    else if (rEquipAttr.EMHpEx < 0)
                    {
                        strText += "\n" + "最大Hp 下降" + Mathf.Abs(rEquipAttr.EMHpEx).ToString();
                    }

                    if (rEquipAttr.EMSpEx > 0)
                    {
                        strText += "\n" + "最大Sp 上升" + rEquipAttr.EMSpEx.ToString();
                    }
                    else if (rEquipAttr.EMSpEx < 0)
                    {
                        strText += "\n" + "最大Sp 下降" + Mathf.Abs(rEquipAttr.EMSpEx).ToString();
                    }
                }
                else
                {
                    return;
                }
                // The combined message is shown for 3 seconds.
                UIHandle.AC_shortMsgForm.showMsg(strText, 3.0f);
            }

            /// <summary>
            /// 洗澡狀態(家園中)
            /// </summary>
            /// <param name="aId">洗澡的家具ID</param> 
            /// <param name="aidx">洗澡的家具Idx</param> 
            /// <param name="aSign">位置標示</param> 
            public void DoBathinHome(int aId, ushort aidx, byte aSign, int aLeader)
            {
                // Any home seat is released first, which also sends the unsit message to the
                // server, before the arguments are checked.
                UnsitInHome(SitHomeIdx);
                if (aId == 0)
                {
                    return;
                }
                if (aidx == 0)
                {
                    return;
                }

                // Decides visibility when a team leader is given. aSign is a byte, so only values
                // above 2 take the hide branch. For example, 3 hides the role and 2 keeps it.
                if (aLeader != 0)
                {
                    if (WL.InGamePlayer.Team.LeaderID == aLeader)
                    {
                        // Inside the local player's team, when the local player is not the leader,
                        // other members' roles are hidden.
                        if (WL.InGamePlayer.ID != aLeader && this.ID != WL.InGamePlayer.ID)
                        {
                            g_Func.SetGOActive(Role, false);
                        }
                        if (WL.InGamePlayer.ID == aLeader)
                        {
                            if (aSign < 0 || aSign > 2)
                            {
                                g_Func.SetGOActive(Role, false);
                            }
                        }
                    }
                    else
                    {
                        // For another team, the role is shown when aSign is 0-2 and hidden
                        // otherwise.
                        if (aSign >= 0 && aSign <= 2)
                        {
                            g_Func.SetGOActive(Role, true);
                        }
                        else
                        {
                            g_Func.SetGOActive(Role, false);
                        }
                    }
                }

                // 設置要洗的家具
                if (this == WL.InGamePlayer)
                {
                    // The local player keeps the bath furniture index in NewBathFurIdx, and other
                    // players keep it in isBathFuridx.
                    WL.InGamePlayer.NewBathFurIdx = aidx;
                }
                else
                {
                    isBathFuridx = aidx;
                }

                // 通知洗澡
                ushort uIdx = CUtensilManage.Instance.FindUtensilIdx(aidx);
                // If the furniture is not found among the utensils, no placement is done.
                if (uIdx == 0)
                {
                    return;
                }

                if (aId == 39005 || aId == 39022)     //大水桶  (39005 或 39022)
                {
                    int iPosX, iPosY;
                    // The offsets depend on the furniture's facing and on aSign. Sign 1, and any
                    // sign not listed, uses the first spot, while signs 2-4 use the second. For
                    // example, a bucket at (200, -150) facing 1 with aSign 2 places the player at
                    // (224, -144) facing 3.
                    if (CUtensilManage.Instance.UtensilAry[uIdx].rdFur.Direction == 1)
                    {
                        iPosX = 14;
                        iPosY = 25;
                        switch (aSign)
                        {
                            case 1:
                                iPosX = 14;
                                iPosY = 25;
                                break;
                            case 2:
                            case 3:
                            case 4:
                                iPosX = 24;
                                iPosY = 6;
                                break;
                        }
                        SetMapXY(CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.x
                            + iPosX,
                         CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.y
                            + iPosY,
                         true);
                        Direction = 3;
                    }
                    else
                    {
                        // The mirrored facing uses negated X offsets and faces direction 5.
                        iPosX = -14;
                        iPosY = 25;
                        switch (aSign)
                        {
                            case 1:
                                iPosX = -14;
                                iPosY = 25;
                                break;
                            case 2:
                            case 3:
                            case 4:
                                iPosX = -24;
                                iPosY = 6;
                                break;
                        }
                        SetMapXY(CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.x
                            + iPosX,
                         CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.y
                            + iPosY,
                         true);
                        Direction = 5;
                    }
                    // Bathing is marked on both the player and the role before the bath picture is
                    // shown.
                    isDoBathinHome = true;
                    Role.bBathInHome = true;
                    Role.ChangeToSpringPic();
                    // For the local player, the index stored above is copied into isBathFuridx.
                    if (this == WL.InGamePlayer)
                    {
                        isBathFuridx = WL.InGamePlayer.NewBathFurIdx;
                    }
                }

                if (aId == 39024)      // 39024 大澡盆
                {
                    int iPosX, iPosY;
                    // For the tub, sign 1 sits exactly on the furniture position, and signs 2-4
                    // sit 20 units to the side and 6 up, on the side given by the furniture's
                    // facing.
                    if (CUtensilManage.Instance.UtensilAry[uIdx].rdFur.Direction == 1)
                    {
                        iPosX = 0;
                        iPosY = 0;
                        switch (aSign)
                        {
                            case 1:
                                iPosX = 0;
                                iPosY = 0;
                                break;
                            case 2:
                            case 3:
                            case 4:
                                iPosX = -20;
                                iPosY = 6;
                                break;
                        }
                        SetMapXY(CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.x
                            + iPosX,
                         CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.y
                            + iPosY,
                         true);
                        Direction = 3;
                    }
                    else
                    {
                        iPosX = 0;
                        iPosY = 0;
                        switch (aSign)
                        {
                            case 1:
                                iPosX = 0;
                                iPosY = 0;
                                break;
                            case 2:
                            case 3:
                            case 4:
                                iPosX = 20;
                                iPosY = 6;
                                break;
                        }
                        SetMapXY(CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.x
                            + iPosX,
                         CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.y
                            + iPosY,
                         true);
                        Direction = 5;
                    }
                    isDoBathinHome = true;
                    Role.bBathInHome = true;
                    Role.ChangeToSpringPic();
                    if (this == WL.InGamePlayer)
                    {
                        isBathFuridx = WL.InGamePlayer.NewBathFurIdx;
                    }
                }



                if (aId == 39025)       //蓮蓬頭 39025
                {
                    int iPosX, iPosY;
                    // For the shower, signs 2-4 stand 12 units to the side. The shower picture is
                    // used here, and unlike the bucket and tub, bBathInHome is not set on the
                    // role.
                    if (CUtensilManage.Instance.UtensilAry[uIdx].rdFur.Direction == 1)
                    {
                        iPosX = 0;
                        iPosY = 0;
                        switch (aSign)
                        {
                            case 1:
                                iPosX = 0;
                                iPosY = 0;
                                break;
                            case 2:
                            case 3:
                            case 4:
                                iPosX = 12;
                                iPosY = 0;
                                break;
                        }
                        SetMapXY(CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.x
                            + iPosX,
                         CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.y
                            + iPosY,
                         true);
                        Direction = 1;
                    }
                    else
                    {
                        iPosX = 0;
                        iPosY = 0;
                        switch (aSign)
                        {
                            case 1:
                                iPosX = 0;
                                iPosY = 0;
                                break;
                            case 2:
                            case 3:
                            case 4:
                                iPosX = -12;
                                iPosY = 0;
                                break;
                        }
                        SetMapXY(CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.x
                            + iPosX,
                         CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.y
                            + iPosY,
                         true);
                        Direction = 7;
                    }
                    isDoBathinHome = true;
                    Role.ChangeToShowerPic();
                    if (this == WL.InGamePlayer)
                    {
                        isBathFuridx = WL.InGamePlayer.NewBathFurIdx;
                    }
                }
            }

            /// <summary>
            /// 離開洗澡狀態(家園中)
            /// </summary>
            /// <param name="aId">洗澡的家具ID</param>
            /// <param name="aidx">洗澡的家具Idx</param>
            public void UnDoBathInHome(int aId, ushort aidx)
            {
                // 通知離開
                WL.GameManager.FConnect.SedMessage((byte)23, 
                    (byte)56, 
                    CBaseConnect.IntToChar(CUtensilManage.Instance.OwnerId) + CBaseConnect.WordToChar(WL.InGamePlayer.isBathFuridx));

                // Local state is reset only for the local player. The role is shown again and
                // returns to a standing, normal picture.
                if (this == WL.InGamePlayer)
                {
                    isDoBathinHome = false;
                    isBathFuridx = 0;
                    g_Func.SetGOActive(Role, true);
                    Role.bBathInHome = false;
                    WL.InGamePlayer.NewBathFurIdx = 0;
                    WL.InGamePlayer.Pose_Kind = E_Pose.Stand;
                    WL.InGamePlayer.Role.ChangeToNormalPic(E_Pose.Walk);
                }

            }

            /// <summary>
            /// 坐的方向為3
            /// </summary>
            /// <param name="aIdx"></param>
            /// <param name="aPos"></param>
            public bool sitInHome(ushort aIdx, byte aPos)
            {
                bool ret = false;
                // A character in body-off form cannot sit and gets false.
                if (BodyOffId != 0)
                {
                    // 變身後禁止坐
                    return ret;
                }
                // A team leader cannot sit when any partner from 1 to PartnerNum is in body-off
                // form. Partners are looked up by ID in OtherPlayers.
                if (TeamStatus == E_TeamStatus.Leader)
                {
                    int i;
                    bool flag = false;
                    for (i = 1; i <= Team.PartnerNum; i++)
                    {
                        if (WL.GameManager.HumManage.OtherPlayers[Team.Partner[i].ID].BodyOffId != 0)
                        {
                            flag = true;
                            break;
                        }
                    }
                    if (flag)
                    {
                        return ret;
                    }
                }
                if (this == WL.InGamePlayer)
                {
                    // The local player leaves any home bath first, looked up through the furniture
                    // at isBathFuridx.
                    UnDoBathInHome((int)CUtensilManage.Instance.FurnitureAry[isBathFuridx].ID, isBathFuridx);
                }

                SitHomeIdx = aIdx;
                SitFurIdxPos = aPos;

                // The seat is stored before the checks, so aIdx 0 leaves it cleared, and sitting
                // inside a team resets it and returns false.
                if (aIdx == 0)
                {
                    return ret;
                }

                if (TeamStatus != E_TeamStatus.None)
                {
                    SitHomeIdx = 0;
                    SitFurIdxPos = 0;
                    return ret;
                }
                ushort uIdx = CUtensilManage.Instance.FindUtensilIdx(aIdx);
                // If the furniture is not found among the utensils, the seat values stay stored
                // but false is returned.
                if (uIdx == 0)
                {
                    return ret;
                }
                ushort ID = CUtensilManage.Instance.UtensilAry[uIdx].ID;

                //SofaItemId
                // 沙發
                //MidSofaItemId
                if (DataMgrs.ItemData.isSofa(ID) != 0)
                {
                    // The sofa kind selects the placement. Pose_Kind is assigned a second time
                    // after each branch, so kinds 1 and 2 end in Sit and kind 3 ends in Riding.
                    switch(DataMgrs.ItemData.isSofa(ID))
                    {          
                        case 1:
                            if (CUtensilManage.Instance.UtensilAry[uIdx].rdFur.Direction == 1)
                            {
                                SetMapXY(CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.x,
                                          CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.y + 10, false);
                                Direction = 5;
                                Pose_Kind = CBaseRoleAction.GetPose(51); //侧面坐姿
                            }
                            else
                            {
                                SetMapXY(CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.x,
                                          CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.y + 10, false);
                                Direction = 3;
                                Pose_Kind = CBaseRoleAction.GetPose(49); //侧面坐姿
                            }
                            Pose_Kind = E_Pose.Sit;
                            break;
                        case 2:
                            if (CUtensilManage.Instance.UtensilAry[uIdx].rdFur.Direction == 1)
                            {
                                // On a two-seat sofa, seat 1 is 14 units to the side and 11 up,
                                // and seat 2 is 38 to the side and 3 down. Any other seat value
                                // leaves the position unchanged but still ends sitting.
                                switch (SitFurIdxPos)
                                {
                                    case 1:
                                        SetMapXY(CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.x - 14,
                                            CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.y + 11, false);
                                        Direction = 5;
                                        Pose_Kind = CBaseRoleAction.GetPose(51); //侧面坐姿
                                        break;
                                    case 2:
                                        SetMapXY(CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.x - 38,
                                            CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.y - 3, false);
                                        Direction = 5;
                                        Pose_Kind = CBaseRoleAction.GetPose(51); //侧面坐姿
                                        break;
                                }
                            }
                            else
                            {
                                switch (SitFurIdxPos)
                                {
                                    case 1:
                                        SetMapXY(CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.x + 14,
                                            CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.y + 11, false);
                                        Direction = 3;
                                        Pose_Kind = CBaseRoleAction.GetPose(49); //侧面坐姿
                                        break;
                                    case 2:
                                        SetMapXY(CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.x + 38,
                                            CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.y - 3, false);
                                        Direction = 3;
                                        Pose_Kind = CBaseRoleAction.GetPose(49); //侧面坐姿
                                        break;
                                }
                            }
                            Pose_Kind = E_Pose.Sit; 
                            break;
                        case 3:
                            if (CUtensilManage.Instance.UtensilAry[uIdx].rdFur.Direction == 1)
                            {
                                // Kind 3 puts the player 8 units to the side and 8 up, using the
                                // pose numbers that the existing comments mark as lying on the
                                // side.
                                SetMapXY(CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.x - 8,
                                         CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.y + 8, false);
                                Direction = 5;
                                Pose_Kind = CBaseRoleAction.GetPose(21); //侧躺
                            }
                            else
                            {
                                SetMapXY(CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.x + 8,
                                         CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.y + 8, false);
                                Direction = 3;
                                Pose_Kind = CBaseRoleAction.GetPose(23); //侧躺
                            }
                            Pose_Kind = E_Pose.Riding;
                            break;
                    }         

                    ret = true;
                }
                // 座墊
                // CushionItemId
                if (DataMgrs.ItemData.IsCushion(ID) != 0)
                {
                    // Cushion kinds 1, 2 and 3 differ only in the Y offset (+10, +17 and -28), and
                    // every kind ends in Sit.
                    switch (DataMgrs.ItemData.IsCushion(ID))
                    {
                        case 1:
                            if (CUtensilManage.Instance.UtensilAry[uIdx].rdFur.Direction == 1)
                            {
                                SetMapXY(CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.x,
                                          CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.y + 10, false);
                                Direction = 5;
                                Pose_Kind = CBaseRoleAction.GetPose(51);  //侧面坐姿
                            }
                            else
                            {
                                SetMapXY(CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.x,
                                          CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.y + 10, false);
                                Direction = 3;
                                Pose_Kind = CBaseRoleAction.GetPose(49);  //侧面坐姿
                            }
                            break;
                        case 2:
                            if (CUtensilManage.Instance.UtensilAry[uIdx].rdFur.Direction == 1)
                            {
                                SetMapXY(CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.x,
                                          CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.y + 17, false);
                                Direction = 5;
                                Pose_Kind = CBaseRoleAction.GetPose(51); //侧面坐姿
                            }
                            else
                            {
                                SetMapXY(CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.x,
                                          CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.y + 17, false);
                                Direction = 3;
                                Pose_Kind = CBaseRoleAction.GetPose(49); //侧面坐姿
                            }
                            break;
                        case 3:
                            if (CUtensilManage.Instance.UtensilAry[uIdx].rdFur.Direction == 1)
                            {
                                SetMapXY(CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.x,
                                          CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.y - 28, false);
                                Direction = 5;
                                Pose_Kind = CBaseRoleAction.GetPose(51);  //侧面坐姿
                            }
                            else
                            {
                                SetMapXY(CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.x,
                                          CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.y - 28, false);
                                Direction = 3;
                                Pose_Kind = CBaseRoleAction.GetPose(49);  //侧面坐姿
                            }
                            break;
                    }
                    Pose_Kind = E_Pose.Sit;
                    ret = true;
                }

                // commodeItemId
                if (DataMgrs.ItemData.iscommode(ID) != 0)
                {
                    // This furniture uses a 5-unit side offset and 29 up, pairing each facing with
                    // the opposite side-sit pose from the sofa case.
                    if (CUtensilManage.Instance.UtensilAry[uIdx].rdFur.Direction == 1)
                    {
                        SetMapXY(CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.x + 5,
                            CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.y + 29, false);
                        Direction = 5;
                        Pose_Kind = CBaseRoleAction.GetPose(49); //侧面坐姿
                    }
                    else
                    {
                        SetMapXY(CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.x - 5,
                            CUtensilManage.Instance.UtensilAry[uIdx].transform.localPosition.y + 29, false);
                        Direction = 3;
                        Pose_Kind = CBaseRoleAction.GetPose(51); //侧面坐姿
                    }
                    Pose_Kind = E_Pose.Sit;
                    ret = true;
                }

                // On success the role is flagged as sitting at home.
                if (ret && Role != null)
                {
                    Role.bSitHome = true;
                }

                return ret;
            }

            /// <summary>
            /// 離開坐姿
            /// </summary>
            /// <param name="aIdx"></param>
            public void UnsitInHome(ushort aIdx)
            {
                // Tells the server and clears the stored seat whatever index is passed.
                WL.GameManager.FConnect.SedMessage((byte)23, (byte)72, string.Empty);
                SitHomeIdx = 0;
                SitFurIdxPos = 0;
            }
            #endregion

            public E_TrafficUse isTrafficTool
            {
                get
                {
                    // Reports None while no traffic tool is attached.
                    if (Traffic == null)
                    {
                        return E_TrafficUse.None;
                    }
                    return Traffic.UseStatus;
                }
            }

            public ushort TrafficID
            {
                get
                {
                    // Returns 0 while no traffic tool is attached.
                    if (Traffic == null)
                    {
                        return 0;
                    }
                    return Traffic.ItemID;
                }
            }

            public E_TrafficWay TrafficWayKind
            {
                get
                {
                    // Returns None while no traffic tool is attached.
                    if (Traffic == null)
                    {
                        return E_TrafficWay.None;
                    }
                    return Traffic.WayKind;
                }
            }

            #region 角色動作

            /// <summary>
            /// #設置真人在某種 Pose( 動作 ) 下的速度  （ > 表示速度超越 1 倍）
            /// </summary>
            public E_Pose Pose_Kind
            {
                get
                {
                    // Reads None without a Role. Pose changes made before a Role is assigned are
                    // dropped by the setter.
                    if (Role == null)
                    {
                        return E_Pose.None;
                    }
                    return Role.CurrPose;
                }
                set
                {
                    if (Role != null)
                    {
                        // A body-off model supports fewer poses, so requested poses are remapped
                        // first. For the card-type NPC kind 1, for example, 38 becomes 32 and 46
                        // becomes 8, while the humanoid form only maps 54 to 8.
                        if (BodyOffId != 0)
                        {
                            int tempPose = (int)value;
                            // BodyOff Pose為兩種 -- 騎乘牌卡型態/人型型態
                            if (DataMgrs.NpcData.GetNpcKind(BodyOffId) == 1)
                            {
                                // 騎乘牌卡型態 需做 [休息][走動] 兩種
                                if (tempPose == 36    // 修復動作
                                    || tempPose == 38   // 騎乘建造動作
                                    || tempPose == 40)  // 騎乘修復動作
                                {
                                    // 休息
                                    tempPose = 32;
                                }
                                if (tempPose == 46  // 建造動作
                                    || tempPose == 54   // 建造前動作(用在雙人牌卡)
                                    || tempPose == 64)  // 戰鬥動作
                                {
                                    // 走動
                                    tempPose = 8;
                                }
                            }
                            else
                            {
                                // 人型型態，有一對一角度 - 只需將 建造前動作 做[走動']處理
                                if (tempPose == 54)
                                {
                                    // 走動
                                    tempPose = 8;
                                }
                            }
                            value = (E_Pose)tempPose;
                        }
                        // The possibly remapped pose is applied to the Role.
                        Role.SetPose(value);
                    }
                }
            } 
            #endregion

            public bool Arrive = true;

            public string NickName = string.Empty;

            #region 商會相關
            public string orgName = string.Empty;              // 商會名稱
            #endregion

            #region 傭兵相關
            public string ArmyGroupName = string.Empty;              // 傭兵團名稱
            #endregion

            /// <summary>
            /// Acts only on a real change. Starting auto-gather shows the Prepare pose and stopping
            /// it returns to Stand, with the vacuum effect toggled to match, but only while a Role
            /// exists.
            /// </summary>
            private void SetAutoGather(bool bVal)
            {
                if (this.m_bisAutoGather != bVal)
                {
                    this.m_bisAutoGather = bVal;
                    if (this.Role)
                    {
                        if (bVal)
                        {
                            this.Role.SetPose(E_Pose.Prepare);
                        }
                        else
                        {
                            this.Role.SetPose(E_Pose.Stand);
                        }

                        this.Role.UpdVacuumShow(bVal);
                    }
                }
            }
        }
	}//end Role
}
