/*
 * Runs a set of out-of-combat automations for the local player and stores their settings per
 * player in PlayerPrefs. While IsWorking is on and no fight is running, Update calls the auto-eat,
 * death-count return, broken-equipment removal and wander steps in that order each frame. Settings
 * live in the m_bBaseAutoFlag array, the percent array, the death limits and the advanced-setting
 * rows; percents are turned into absolute HP/SP thresholds in m_iPercentToValueAry, which the
 * auto-eat step compares against. Save writes one comma-separated string that ReadFromSave reads
 * back field by field in the same order. The IsSendEat and FisSendAutoGoBack latches stop repeat
 * requests until DoResetWorking or OnFightOverDo clears them.
 */
using UnityEngine;
using System;
using Game.Type;
using Game.Utility;
using static Game.Data.DataMgrs;
using Game.Logic;

/// <summary>
/// 自动管理器 - 具体实现
/// </summary>
public class CAutoPlayManager : CBaseManage
{
    #region 全局数据

        /// <summary>
        /// 自动标记的数量
        /// </summary>
        private const int C_FightFlagNum = 5;
        
        /// <summary>
        /// 自动使用战斗技能
        /// </summary>
        private const int C_FlagAutoUseSkill = 1;

        /// <summary>
        /// 回合 do ...
        /// </summary>
        private const int C_FlagRoundDo = 2;

        /// <summary>
        /// X% HP less than, do ..
        /// </summary>
        private const int C_FlagHpLess = 3;

        /// <summary>
        /// X% SP less than, do ...
        /// </summary>
        private const int C_FlagSpLess = 4;

        /// <summary>
        /// 战场任一方阵亡，do ...
        /// </summary>
        private const int C_FlagSideDied = 5;

        /// <summary>
        /// 自动路线数据的数量
        /// </summary>
        public const byte C_AdvSettingInfoNum = 2;

        /// <summary>
        /// 战斗行动上限
        /// </summary>
        private const int C_AFDoNum_Skills = 2;

        /// <summary>
        /// 回合行动上限
        /// </summary>
        private const int C_AFDoNum_Rounds = 3;
        
        /// <summary>
        /// 当前存储版本.
        /// </summary>
        private const int C_SaveVer = 1;

        /// <summary>
        /// 存储数据时的 key 格式
        /// </summary>
        private const string C_SaveKeyFmt = "WLF_AutoPlay_{0:G}";

        /// <summary>
        /// 列间分隔符
        /// </summary>
        public const string C_SaveSplit = ",";

        #endregion

        /// <summary>
        /// 当前使用的自动策略
        /// </summary>
        private int m_iAutoPlayThingIndex = 0;

        /// <summary>
        /// 自动操作标记
        /// </summary>
        private bool[] m_bBaseAutoFlag = new bool[8];

        /// <summary>
        /// 当前的存储数据版本
        /// </summary>
        private int FCurrSaveVer = 0;

        /// <summary>
        /// 自动各类型的设置信息
        /// </summary>
        private Game.Type.rAdvSettingInfo[] m_AdvSettingInfoList = new Game.Type.rAdvSettingInfo[3];
       
        #region 额外信息

            /// <summary>
            /// 自动战斗中
            /// </summary>
            private bool m_bIsWorking = false;

            /// <summary>
            /// 已发送吃药请求
            /// </summary>
            private bool m_bIsSendEat = false;

            /// <summary>
            /// player 死亡数
            /// </summary>
            private int m_iDiedCount_Player = 0;
            
            /// <summary>
            /// 战宠死亡数
            /// </summary>
            private int m_iDiedCount_Npc = 0;

        #endregion

        #region 自动吃药

            /// <summary>
            /// 检查项目的开始
            /// </summary>
            private int m_iEatGridStart = 1;

            /// <summary>
            /// 检查项目的结束
            /// </summary>
            private int m_iEatGridEnd = 50;

            /// <summary>
            /// 血蓝低于整数的吃血药水
            /// </summary>
            private byte[] m_byCheckPercentAry = new byte[]
            {
                0,              // 没特别意义. 补足 行索引.
                50,             // 玩家 HP
                50,             // 玩家 SP
                50,             // 宠物 HP
                50,             // 宠物 SP
            };

        #endregion

        #region 友好死亡结束程序参数

            /// <summary>
            /// player not more than x, will leave..
            /// </summary>
            private int m_iPlayerDieLimit = 3;

            /// <summary>
            /// 友好死亡的上限
            /// </summary>
            private int m_iFNpcDieLimit = 3;

        #endregion

        #region 存储参数

            /// <summary>
            /// 上次保存时的存储数据
            /// 在读取时一同被赋值...
            /// </summary>
            private string FMySaveStr = String.Empty;

            /// <summary>
            /// 各百分比转为某值
            /// </summary>
            private int[] m_iPercentToValueAry = new int[] 
            {
                0,0,0,0,0,
            };

        #endregion

        #region 自动飞鸽传书

            /// <summary>
            /// 持续运动
            /// </summary>
            private int BeeWalkIndex;
            /// <summary>
            /// 游荡的起点
            /// </summary>
            private Vector3 mBeeMapPos = Vector3.zero;

        #endregion
        
        #region 合图参数
            
            /// <summary>
            /// 是否发送了自动回家
            /// </summary>
            private bool m_bFisSendAutoGoBack = false;

        #endregion


        
    /// <summary>
    /// Reads one field from the front of a saved string and returns it boxed as T. strSrc is passed
    /// by ref so the helper can move it forward, which is why readers call this over and over on
    /// one string, in the order CombineAllToSaveStr wrote the fields. Callers unbox with a cast of
    /// exactly T (for example (byte) for GetStrToVal&lt;byte&gt;), so T and the cast must agree or
    /// the unbox throws.
    /// </summary>
    public static object GetStrToVal<T>(ref string strSrc)
    {
        T temp = default(T);
        string strTemp = Game.Utility.g_Func.CutStrBeforeKey(ref strSrc, C_SaveSplit);

        // An empty or missing field gives default(T): 0 for the numeric types, false for bool.
        if(string.IsNullOrEmpty(strTemp))
        {
            return temp;
        }

        // Only int, byte, ushort and bool are parsed. Any other T falls through to default(T).
        if( typeof(T) == typeof(int) )
        {
            int iTemp = 0;
            if( int.TryParse(strTemp, out iTemp) )
            {
                return (object)iTemp;
            }
        }
        else if(typeof(T) == typeof(byte) )
        {
            byte byTemp = 0;
            // byte.TryParse fails for text out of 0..255, such as "300" or "-1", and the method
            // then returns 0.
            if(byte.TryParse(strTemp, out byTemp) )
            {
                return (object)byTemp;
            }
        }
        else if(typeof(T) == typeof(ushort) )
        {
            ushort usTemp = 0;
            if(ushort.TryParse(strTemp, out usTemp) )
            {
                return (object)usTemp;
            }
        }
        else if(typeof(T) == typeof(bool))
        {
            bool bTemp = false;
            // bool.TryParse ignores case, so the "True"/"False" text that bool.ToString writes
            // reads back.
            if(bool.TryParse(strTemp, out bTemp))
            {
                return (object)bTemp;
            }
        }

        // Reached when parsing fails or T is not one of the handled types. Bad text is never
        // reported; it just becomes the default.
        return temp;
    }

    /// <summary>
    /// Creates and initialises only the advanced-setting entries 1..C_AdvSettingInfoNum (1 and 2).
    /// Element 0 of the three-slot array gets nothing here, so the rows are indexed from 1, like
    /// the other arrays in this class.
    /// </summary>
    void Awake()
    {
        for(int iIndex = 1; iIndex <= C_AdvSettingInfoNum; ++iIndex)
        {
            m_AdvSettingInfoList[iIndex] = new Game.Type.rAdvSettingInfo();
            m_AdvSettingInfoList[iIndex].Init();
        }
    }

    void Update()
    {
        // Every automation is off while the manager is not working. This includes the wander step,
        // even if its flag is set.
        if(!IsWorking)
        {
            return;
        }

        // None of the automations act during a fight. The eat, return, unequip and walk requests
        // are only sent on the field.
        if(!WL.IsFighting)
        {
            UpdateAutoEat();
            UpdateAutoReturn_DieCnt();
            UpdateAutoRemoveBrokenEquip();
            UpdateBee();
        }
    }

    #region 开关自动

        /// <summary>
        /// 开启自动时的动作..
        /// </summary>
        private void DoResetWorking()
        {
            // Clears the per-run state: death counters and the eat and go-home latches. The
            // IsWorking setter calls this when automation turns on, and a forced Load calls it
            // too, so each run starts counting deaths from zero.
            PlayerDieCnt = 0;
            FNpcDieCnt = 0;
            IsSendEat = false;
            FisSendAutoGoBack = false;
        }

    #endregion

    #region 位置信息

        /// <summary>
        /// 在指定格子范围内查找可用的 HP / SP 药品.
        /// </summary>
        /// <param name="iGMin"></param>
        /// <param name="iGMax"></param>
        /// <param name="eAttr"></param>
        /// <returns></returns>
        private byte FindFoodIdx(int iGMin, int iGMax, Game.Type.E_AttrKind eAttr)
        {
            // Returns the 1-based bag grid index of the first usable item, or 0 when none is
            // found. Grid indices start at 1, so 0 cannot be mistaken for a real slot. The byte
            // cast holds because the range is capped at 50.
            byte bySelFindRet = 0;

            // Only HP and SP items are searched. E_AttrKind.None, which UpdateAutoEat passes if no
            // row matched, returns 0 at once.
            if(eAttr != Game.Type.E_AttrKind.Hp && eAttr != Game.Type.E_AttrKind.Sp)
            {
                return 0;
            }

            // The range must lie within grids 1..50. An end above 50 gives 0 for every search, so
            // an out-of-range EatIdxEnd turns every low stat into a failure. A start above the end
            // simply scans nothing.
            if(iGMin <= 0 || iGMax > 50)
            {
                return 0;
            }

            Cplayer player = WL.InGamePlayer;
            if(player == null)
            {
                return 0;
            }

            // Scans from low to high, so the lowest-numbered matching grid wins. For example, with
            // matches in grids 7 and 12, grid 7 is used.
            for(int iGridIndex = iGMin; iGridIndex <= iGMax; ++iGridIndex)
            {
                // Skips empty slots (ID 0) and slots whose quantity has run out.
                if(player.Thing[iGridIndex].ID <= 0)
                {
                    continue;
                }

                if(player.Thing[iGridIndex].Quant <= 0)
                {
                    continue;
                }

                // 排除战斗物品. 检查处于静止...
                if(ItemData.IsBattleItem(player.Thing[iGridIndex].ID)
                   || 0 != WL.GameManager.ThingManage.IsClientLockCheck(iGridIndex,false) 
                   || false == WL.GameManager.ThingManage.ThingIsIdle(iGridIndex) 
                    )
                {
                    // Also skips battle-only items, grids the client has locked (any nonzero lock
                    // check) and grids that are not idle, so an item already being used is not
                    // picked again.
                    continue;
                }

                // hp / sp 恢复药水，都有一个对应的物魔药水类型
                // 单段血药
                byte iMgdType = (byte)(eAttr == Game.Type.E_AttrKind.Hp ? (int)E_MagicBottleType.OneHp : (int)E_MagicBottleType.OneSp);

                // 双段血药
                byte iMgdType_Double = (byte)(eAttr == Game.Type.E_AttrKind.Hp ? (int)E_MagicBottleType.DoubleHp : (int)E_MagicBottleType.DoubleSp);

                // 物魔药水对应的药水栏索引
                byte iMgdBagIdx = (byte)(eAttr == Game.Type.E_AttrKind.Hp ? (int)E_MagicBottleType.OneHp : (int)E_MagicBottleType.OneSp);

                // IsMagicBottle gives a bottle-type code, which is compared against the single and
                // double bottle kinds for the wanted attribute.
                byte bMgdBagType = ItemData.IsMagicBottle(player.Thing[iGridIndex].ID);

                // A grid matches if it is a single bottle of the right kind, or a double bottle of
                // the right kind while EMagicBottleSaveNum at the single-kind index is above 0, or
                // any item that ItemData says adds the attribute.
                if(bMgdBagType == iMgdType
                   || (bMgdBagType == iMgdType_Double && player.EMagicBottleSaveNum[iMgdBagIdx] > 0)
                   || ItemData.IsAttrAddItem(player.Thing[iGridIndex].ID, eAttr) )
                {
                    bySelFindRet = (byte)iGridIndex;
                    break;
                }
            }

            return bySelFindRet;
        }

        /// <summary>
        /// 请求返回！！
        /// </summary>
        /// <param name="bSedGS"></param>
        private void DoSedReturn(bool bSedGS)
        {
            // Once a return has been sent, later calls do nothing until FisSendAutoGoBack is
            // cleared by OnFightOverDo or DoResetWorking. This keeps per-frame callers from
            // sending the return again and again.
            if (FisSendAutoGoBack)
            {
                return;
            }
            Cplayer player = WL.InGamePlayer;
            if (player == null)
            {
                return;
            }

            // For any team status other than None, a leave-team message carrying the leader ID is
            // sent before the walk-back message, so both requests go out in this order in the same
            // frame.
            if(player.TeamStatus != Game.Type.Role.E_TeamStatus.None)
            {
                // 退出队伍 - > 游戏里的UI上，点击处理是：返回
                WL.GameManager.FConnect.SedMessage((byte)MsgMainType.CM_Team, (byte)MsgDetail_Team.CM_LeaveTeam, Game.Connect.CBaseConnect.IntToChar(player.Team.LeaderID));
            }

            // Sends the walk-back request with an empty payload.
            WL.GameManager.FConnect.SedMessage((byte)MsgMainType.CM_Walk, (byte)MsgDetail_Walk.C_Back, String.Empty);
            
            //回家也要标志回家状态
            FisSendAutoGoBack = true;

            // Turns wandering off so UpdateBee stops giving new path targets after the player has
            // been sent home.
            IsAutoWalk = false;
        }

        /// <summary>
        /// Checks player HP, player SP, pet HP and pet SP in that order and sends at most one
        /// item-use request per frame, for the first stat below its threshold that has a matching
        /// item. If no request was sent, at least one stat was low with no item, and "leave when
        /// out of items" is on, it sends the player home instead.
        /// </summary>
        private void UpdateAutoEat()
        {
            if(!IsAutoEat)
            {
                return;
            }

            // 等上次吃完药
            if(IsSendEat)
            {
                // Waits while an eat request is pending. Within this class, only DoResetWorking or
                // the public IsSendEat setter clears the latch.
                return;
            }

            Cplayer player = WL.InGamePlayer;
            if(player == null)
            {
                return;
            }

            if(player.Thing == null)
            {
                return;
            }

            int iAttrVal;
            byte chCurrPlrPet;
            byte chFind = 0;

            int iGridStart = EatIdxStart;
            int iGridEnd = EatIdxEnd;

            // A reversed range is swapped, so start 40 and end 10 scans grids 10..40.
            if(iGridStart > iGridEnd)
            {
                iGridStart = EatIdxEnd;
                iGridEnd = EatIdxStart;
            }

            E_AttrKind eAttrKind = E_AttrKind.None;
            int iFailNum = 0;

            // 检查发送， 检查回程
            for(byte chLineIdx = (byte)E_StateCheckKind.PlayerHP; chLineIdx <= (byte)E_StateCheckKind.FNpcSP; ++chLineIdx)
            {
                // Ends the row loop once a request is pending. The send below also returns at
                // once, so this only matters if the flag is set some other way during the loop.
                if(IsSendEat)
                {
                    break;
                }

                chCurrPlrPet = 0;
                // Rows from FNpcHP onward belong to the pet. With no pet out, break skips all
                // remaining rows.
                if(chLineIdx >= (byte)E_StateCheckKind.FNpcHP)
                {
                    // 没有外卡，就跳
                    if(player.GoFightNpc == null)
                    {
                        break;
                    }

                    // The use target is 0 for the player rows and the pet's PosOrder for the pet
                    // rows.
                    chCurrPlrPet = player.GoFightNpc.PosOrder;
                }

                switch((E_StateCheckKind)chLineIdx)
                {
                    case E_StateCheckKind.PlayerHP:
                        iAttrVal = player.Hp;
                        break;

                    case E_StateCheckKind.PlayerSP:
                        iAttrVal = player.Sp;
                        break;

                    case E_StateCheckKind.FNpcHP:
                        iAttrVal = player.GoFightNpc.HP;
                        break;

                    case E_StateCheckKind.FNpcSP:
                        iAttrVal = player.GoFightNpc.SP;
                        break;

                    default:
                        continue;
                }

                // Thresholds come from m_iPercentToValueAry, which starts at 0 and is filled by
                // RefreshEatCheckValue. Until that runs, no stat is below its threshold. For
                // example, MaxHp 1000 at 50% gives a threshold of 500: Hp 499 triggers eating and
                // Hp 500 does not.
                if(iAttrVal >= m_iPercentToValueAry[chLineIdx])
                {
                    // 数据正常
                    continue;
                }

                switch((E_StateCheckKind)chLineIdx)
                {
                    case E_StateCheckKind.PlayerHP:
                    case E_StateCheckKind.FNpcHP:
                        eAttrKind = E_AttrKind.Hp;
                        break;

                    case E_StateCheckKind.PlayerSP:
                    case E_StateCheckKind.FNpcSP:
                        eAttrKind = E_AttrKind.Sp;
                        break;

                    default:
                        break;
                }

                // Searches the configured grid range for an HP or SP item that matches the low
                // stat.
                chFind = FindFoodIdx(iGridStart, iGridEnd, eAttrKind);               
                
                if(chFind > 0)
                {
                    // Requests use of the found grid item on the player or the pet given by
                    // chCurrPlrPet. Only one item is used per frame.
                    WL.GameManager.ThingManage.SedUseItem(chFind,  1
                                                          ,chCurrPlrPet
                                                          ,0,0);

                    // Sets the latch and leaves right away, so later rows wait until this request
                    // is done.
                    IsSendEat = true;
                    return;
                }

                // Counts rows that were below threshold but had no usable item. Rows above
                // threshold do not count.
                iFailNum++;
            }

            // 发送成功过，这里排除
            // 发现药品扣除失败次数
            if(WL.GameManager != null
                    && WL.GameManager.EventManage != null
                    && WL.GameManager.EventManage.DoingEvent == false 
                    && IsNoFoodLeave
                    && iFailNum > 0 
                    && !WL.IsFighting 
                    && !FisSendAutoGoBack
                )
            {
                // Reached only when no use request was sent this frame. Story events, fights and
                // an already-sent return all block it, and DoSedReturn also switches wandering
                // off.
                DoSedReturn(true);
                return;
            }
        }

        private void UpdateAutoReturn_DieCnt()
        {
            // 暂时不干预剧情
            if(WL.GameManager != null 
                    && WL.GameManager.EventManage != null 
                    && WL.GameManager.EventManage.DoingEvent == true
                )
            {
                // No automatic return happens while a story event is running.
                return;
            }

            // 全关闭 
            if(IsCheckDie_Player == false && IsCheckDie_FNpc == false)
            {
                return;
            }

            // The player limit is checked before the pet limit, and a limit of 0 disables its
            // check. For example, MaxPlayerDie 3 with PlayerDieCnt reaching 3 sends the return and
            // resets the count to 0. The count is reset even if DoSedReturn skipped the send
            // because a return was already pending.
            if(IsCheckDie_Player
                    && MaxPlayerDie > 0
                    && PlayerDieCnt >= MaxPlayerDie
                )
            {
                DoSedReturn(false);
                PlayerDieCnt = 0;
                return;
            }

            // Same rule for the pet death count. It is only reached when the player limit did not
            // fire this frame.
            if(IsCheckDie_FNpc     
                    && MaxFNpcDie > 0
                    && FNpcDieCnt >= MaxFNpcDie 
                )
            {
                DoSedReturn(false);
                FNpcDieCnt = 0;
                return;
            }
        }

        /// <summary>
        /// Takes off at most one equipment piece per frame whose Damage is 200 or more, for the
        /// player or the pet. It runs only in the general war style. It stops when the player's
        /// isDetectedOver flag is set or an unequip request is pending (isSendAutoUnFit).
        /// </summary>
        private void UpdateAutoRemoveBrokenEquip()
        {            
            if(!IsRemoveBrokenEquip)//允许卸损坏的装备
            {
                return;
            }

            if(null == WL.InGamePlayer)
            {
                return;
            }

            if(null == WL.GameManager)
            {
                return;
            }

            if(null == WL.GameManager.HumManage)
            {
                return;
            }
            if(WL.InGamePlayer.War_Style  != (byte)Game.Type.E_WarStyle.General)//是否一般状态
            {
                return;
            }
            if(WL.InGamePlayer.isDetectedOver)//是否已经检查过了
            {
                return;
            }
            if(WL.InGamePlayer.isSendAutoUnFit)//正在请求发送卸载装备
            {
                return;
            }
            if(WL.InGamePlayer.Equip == null)
            {
                return;
            }
            // usEmptyIndex receives a free bag grid from FindEmpty. 0 means there is no room.
            ushort usEmptyIndex = 0;
            Game.Type.Thing.TEquip[] player;
            Game.Type.Thing.TEquip[] npc = null;
            player = WL.InGamePlayer.Equip;
            if(WL.InGamePlayer.GoFightNpc != null)
            {
                npc = WL.InGamePlayer.GoFightNpc.Equips;
            }

            // Equipment slots 1..6 are checked. At each slot the player's piece is checked before
            // the pet's, so the player's slot 1 goes before the pet's slot 1, but the pet's slot 1
            // goes before the player's slot 2.
            for(int i = 1;i <= 6;i++)
            {
                if(player != null && player[i].ID > 0 && player[i].Damage >= 200)
                {
                    usEmptyIndex = WL.GameManager.ThingManage.FindEmpty(player[i].ID);
                    if(usEmptyIndex > 0)
                    {
                        // Marks the request pending and points UI_ItemForm.currentPlayer at the
                        // owner (0 for the player) before sending the unequip for slot i into the
                        // free grid.
                        WL.InGamePlayer.isSendAutoUnFit = true;
                        UIHandle.UI_ItemForm.currentPlayer = 0;
                        WL.GameManager.EquipManage.SedUnFitEquip(i,usEmptyIndex);//脱落
                    }
                    else
                    {
                        // With a broken piece but no free grid, scanning stops for good by setting
                        // isDetectedOver, instead of retrying every frame.
                        WL.InGamePlayer.isDetectedOver = true;
                    }
                    return;
                }
                else if(npc != null && npc[i].ID > 0 && npc[i].Damage >= 200)
                {
                    usEmptyIndex = WL.GameManager.ThingManage.FindEmpty(npc[i].ID);
                    if(usEmptyIndex > 0)
                    {
                        WL.InGamePlayer.isSendAutoUnFit = true;
                        // For the pet, currentPlayer is set to the pet's PosOrder so the unequip
                        // request targets the pet's equipment.
                        UIHandle.UI_ItemForm.currentPlayer = WL.InGamePlayer.GoFightNpc.PosOrder;
                        WL.GameManager.EquipManage.SedUnFitEquip(i,usEmptyIndex);//脱落
                    }
                    else
                    {
                        WL.InGamePlayer.isDetectedOver = true;
                    }
                    return;
                }
            }
            // Nothing broken was found, so the scan is marked done and is skipped on later frames
            // until something clears isDetectedOver.
            WL.InGamePlayer.isDetectedOver = true;
        }

        /// <summary>
        /// Gives the next wander target each time the player has arrived at the last one. Targets
        /// are BeePath offsets added to the map position saved when wandering was turned on. Team
        /// members (as opposed to leaders or solo players) do not wander.
        /// </summary>
        private void UpdateBee()
        {
            if(!IsAutoWalk)
            {
                return;
            }
            if(null == WL.GameManager)
            {
                return;
            }
            if(null == WL.GameManager.MapManage)
            {
                return;
            }
            if(null == WL.GameManager.HumManage)
            {
                return;
            }
            if(null == WL.InGamePlayer)
            {
                return;
            }
            if(null == WL.InGamePlayer.Role)
            {
                return;
            }
            // Waits until the current walk ends, so only one path is given per arrival.
            if(false == WL.InGamePlayer.Arrive)
            {
                return;
            }
            if(WL.InGamePlayer.TeamStatus == Game.Type.Role.E_TeamStatus.Member)
            {
                return;
            }
            // Cycles through indices 1..Length-1, never 0 or Length. With BeePath.Length 5,
            // starting from 2 (the value SetUseAutoWalk sets), the steps are 3, 4, 1, 2, 3, 4, 1,
            // and so on: 4%5+1 is 5, which equals Length and is changed to 1. From the field's
            // initial 0, the first step is 1.
            BeeWalkIndex = BeeWalkIndex % Game.Const.gConst.BeePath.Length + 1;
            if(BeeWalkIndex == Game.Const.gConst.BeePath.Length)
            {
                BeeWalkIndex = 1;
            }

            // The target is relative to mBeeMapPos, so the loop stays around where wandering
            // began.
            Vector3 v = mBeeMapPos + Game.Const.gConst.BeePath[BeeWalkIndex];
            WL.GameManager.MapManage.FindPathAndWalk(v);
        }

    #endregion

    #region 存储处理

        /// <summary>
        /// 根据百分比刷新指定项目的吃药阈值
        /// </summary>
        private void RefreshEatCheckValue(Game.Type.E_StateCheckKind eKind)
        {
            // Turns one row's percent into an absolute threshold in m_iPercentToValueAry. For
            // example, MaxSp 400 at 25 gives 100. For the pet rows with no pet out, the old
            // threshold is kept.
            Cplayer player = WL.InGamePlayer;
            if(player == null)
            {
                return;
            }

            switch(eKind)
            {
                case E_StateCheckKind.PlayerHP:
                    m_iPercentToValueAry[(byte)E_StateCheckKind.PlayerHP] = Mathf.CeilToInt((float)(player.MaxHp * EatPerHp_PPL / 100));
                    break;

                case E_StateCheckKind.PlayerSP:
                    m_iPercentToValueAry[(byte)E_StateCheckKind.PlayerSP] = Mathf.CeilToInt((float)(player.MaxSp * EatPerSp_PPL / 100));
                    break;

                case E_StateCheckKind.FNpcHP:
                    if(player.GoFightNpc == null)
                    {
                        return;
                    }

                    m_iPercentToValueAry[(byte)E_StateCheckKind.FNpcHP] = Mathf.CeilToInt((float)(player.GoFightNpc.MaxHp * EatPerHp_Npc / 100));
                    break;

                case E_StateCheckKind.FNpcSP:
                    if(player.GoFightNpc == null)
                    {
                        return;
                    }

                    m_iPercentToValueAry[(byte)E_StateCheckKind.FNpcSP] = Mathf.CeilToInt((float)(player.GoFightNpc.MaxSp * EatPerSp_Npc / 100));
                    break;
            }
        }

        /// <summary>
        /// Recalculates all four thresholds, but only while automation is working and auto-eat is
        /// on. The percent setters instead recalculate their own row whenever the value changes.
        /// </summary>
        public void RefreshEatCheckValue()
        {
            if (!IsWorking)
            {
                return;
            }
            if (!IsAutoEat)
            {
                return;
            }

            for (byte byRow = (byte)E_StateCheckKind.PlayerHP; byRow <= (byte)E_StateCheckKind.FNpcSP; ++byRow)
            {
                RefreshEatCheckValue((E_StateCheckKind)byRow);
            }
        }


        /// <summary>
        /// 各变量的存储策略
        /// </summary>
        private void CombineAllToSaveStr()
        {
            // Builds the save string in a fixed field order: version, flags 1..7, eat start, eat
            // end, four percents, IsNoFoodLeave, MaxPlayerDie, MaxFNpcDie, then each advanced
            // row's ToSaveStyle text. ReadFromSave must read the same order. Each basic field ends
            // with a comma, for example "1,True,False,...,1,50,50,50,50,50,False,3,3,".
            try
            {
                FMySaveStr = string.Empty;
                FMySaveStr += C_SaveVer.ToString() + C_SaveSplit;

                for (int iIndex = 1; iIndex <= 7; ++iIndex)
                {
                    FMySaveStr += m_bBaseAutoFlag[iIndex].ToString() + C_SaveSplit;
                }

                FMySaveStr += EatIdxStart.ToString() + C_SaveSplit;
                FMySaveStr += EatIdxEnd.ToString() + C_SaveSplit;

                // 通用修改
                for (int iIndex = 1; iIndex <= 4; ++iIndex)
                {
                    FMySaveStr += m_byCheckPercentAry[iIndex].ToString() + C_SaveSplit;
                }

                FMySaveStr += IsNoFoodLeave.ToString() + C_SaveSplit;
                FMySaveStr += MaxPlayerDie.ToString() + C_SaveSplit;
                FMySaveStr += MaxFNpcDie.ToString() + C_SaveSplit;

                for (int byRowIndex = 1; byRowIndex <= C_AdvSettingInfoNum; ++byRowIndex)
                {
                    FMySaveStr += m_AdvSettingInfoList[byRowIndex].ToSaveStyle();
                }
            }
            catch (System.Exception ex)
            {
                // On an exception the error is logged, and whatever was built up to that point
                // stays in FMySaveStr. Save then writes that.
                WL.DebugLog.AddErrLog(this, ex);
            }
        }

        /// <summary>
        /// 读取各变量的数值
        /// </summary>
        /// <param name="strSaveKey"></param>
        /// <returns></returns>
        private bool ReadFromSave(string strSaveKey)
        {
            // Resets everything first, so a missing key, an empty value or an exception leaves the
            // defaults from Reset. Reset also sets IsWorking to false, so loading stops any
            // automation in progress. Returns true only when every field was read.
            try
            {
                // 清掉之前的数值
                Reset();

                if (string.IsNullOrEmpty(strSaveKey))
                {
                    return false;
                }

                // PlayerPrefs.GetString returns an empty string for a key that does not exist,
                // which ends the read here.
                FMySaveStr = PlayerPrefs.GetString(strSaveKey);
                if (string.IsNullOrEmpty(FMySaveStr))
                {
                    return false;
                }

                // Fields are taken from the copy strTemp, so FMySaveStr keeps the whole stored
                // text. Load treats a non-empty FMySaveStr as "already loaded".
                string strTemp = FMySaveStr;
                FCurrSaveVer = (int)CAutoPlayManager.GetStrToVal<int>(ref strTemp);
                if (this.FCurrSaveVer != C_SaveVer)
                {
                    // 转换存储格式
                    TransOldSaveToNew();
                }

                for (int iIndex = 1; iIndex <= 7; ++iIndex)
                {
                    m_bBaseAutoFlag[iIndex] = (bool)CAutoPlayManager.GetStrToVal<bool>(ref strTemp);
                }

                // 修偏移量
                EatIdxStart = (byte)CAutoPlayManager.GetStrToVal<byte>(ref strTemp);
                EatIdxEnd = (byte)CAutoPlayManager.GetStrToVal<byte>(ref strTemp);

                // A zero or unreadable start becomes grid 1. A zero, unreadable or above-50 end
                // becomes grid 50, which keeps the range inside the 1..50 window that FindFoodIdx
                // accepts.
                if (EatIdxStart <= 0)
                {
                    EatIdxStart = 1;
                }
                if (EatIdxEnd <= 0 || EatIdxEnd > 50)
                {
                    EatIdxEnd = 50;
                }

                for (int iIndex = 1; iIndex <= 4; ++iIndex)
                {
                    // Percents come back as bytes, so any value over 255 in storage reads as 0.
                    m_byCheckPercentAry[iIndex] = (byte)CAutoPlayManager.GetStrToVal<byte>(ref strTemp);
                }

                // 新增的...
                IsNoFoodLeave = (bool)CAutoPlayManager.GetStrToVal<bool>(ref strTemp);
                // A missing death limit reads as 0, which turns off that death check in
                // UpdateAutoReturn_DieCnt.
                MaxPlayerDie = (byte)CAutoPlayManager.GetStrToVal<byte>(ref strTemp);
                MaxFNpcDie = (byte)CAutoPlayManager.GetStrToVal<byte>(ref strTemp);

                for (int byRowIndex = 1; byRowIndex <= C_AdvSettingInfoNum; ++byRowIndex)
                {
                    // Each advanced row takes its own fields from the rest of the string, in row
                    // order 1 then 2.
                    m_AdvSettingInfoList[byRowIndex].CopyFrom(ref strTemp);
                }

                return true;
            }
            catch (Exception ex)
            {
                WL.DebugLog.AddErrLog(this, ex);
            }

            return false;
        }

        /// <summary>
        /// 把旧的格式转为新的格式
        /// </summary>
        private void TransOldSaveToNew()
        {
        }

        /// <summary>
        /// 保存到本地
        /// </summary>
        public void Save()
        {
             // Needs a player with a positive ID, because the storage key is built from that ID.
             Cplayer player = WL.InGamePlayer;
             if (null == player || player.ID <= 0)
             { 
                 // 防止中间环节没包含，这里在次统一检查
                 return;
             }

            // An ID of 12345 gives the key "WLF_AutoPlay_12345", so each character's settings are
            // stored separately.
            string strSaveKey = string.Format(C_SaveKeyFmt, player.ID);

            // Rebuilds FMySaveStr from the current settings, writes it, and then flushes
            // PlayerPrefs to disk.
            CombineAllToSaveStr();
            PlayerPrefs.SetString(strSaveKey, FMySaveStr);

            PlayerPrefs.Save();
        }

        /// <summary>
        /// 从本地读取
        /// </summary>
        /// <param name="bForce"></param>
        public void Load(bool bForce)
        {
            // Reads the player's stored settings. Without bForce, nothing happens if FMySaveStr is
            // already filled from an earlier load or save, so calling it again does not overwrite
            // changes made during the session.
            Cplayer player = WL.InGamePlayer;

            if (player == null || player.ID <= 0)
            {
                return;
            }

            if (!bForce)
            {
                // 已经存储了的，就不再二次读取
                if(!string.IsNullOrEmpty(FMySaveStr))
                {
                    return;
                }
            }
            else
            { 
                // 强制时，要清掉之前的状态！！！
                DoResetWorking();
            }

            // ReadFromSave resets first, so a player with nothing saved ends up with the defaults
            // from Reset.
            ReadFromSave(string.Format(C_SaveKeyFmt, player.ID));
        }

        /// <summary>
        /// 修改标记存取.
        /// </summary>
        /// <param name="eKind"></param>
        /// <param name="bCheck"></param>
        public void ModifyCheckFlag(Game.Type.E_AutoFlags eKind, bool bCheck)
        {
            // Sets one base flag by its enum value. The value is the array index, so it must be
            // below m_bBaseAutoFlag's length of 8.
            if (eKind == E_AutoFlags.None)
            {
                return;
            }

            // Turning Walk on also records the current map position as the wander origin. Writing
            // IsAutoWalk or BaseFlags directly skips this step.
            if (eKind == E_AutoFlags.Walk)
            {
                SetUseAutoWalk(bCheck);
            }

            m_bBaseAutoFlag[(int)eKind] = bCheck;
        }

        private void SetUseAutoWalk(bool bNewValue)
        {
            // Starts the wander cycle at index 2, and uses the player's current MapX/MapY as the
            // origin with z 0. WL.InGamePlayer must be set when this is turned on. Turning it off
            // changes nothing here.
            if(bNewValue)
            {
                BeeWalkIndex = 2;
                mBeeMapPos = new Vector3(WL.InGamePlayer.MapX, WL.InGamePlayer.MapY, 0);
            }
        }

    #endregion

    #region adv setting auto walk

        /// <summary>
        /// Kinds above C_AdvSettingInfoNum get a fresh default instance instead of an index error.
        /// Only values up to 2 reach the stored rows.
        /// </summary>
        public Game.Type.rAdvSettingInfo GetAdvSettingInfo(E_AdvSettingKind eAdvSettingKind)
        {
            if((int)eAdvSettingKind > C_AdvSettingInfoNum)
            {
                return new Game.Type.rAdvSettingInfo();
            }

            return m_AdvSettingInfoList[(byte)eAdvSettingKind];
        }

        /// <summary>
        /// Copies the given values into the stored row instead of replacing the row object. Kinds
        /// out of range are ignored.
        /// </summary>
        public void SetAdvSettingInfo(E_AdvSettingKind eAdvSettingKind, Game.Type.rAdvSettingInfo advSettingInfo)
        {
            if((int)eAdvSettingKind > C_AdvSettingInfoNum)
            { 
                return;
            }

            m_AdvSettingInfoList[(byte)eAdvSettingKind].CopyFrom(advSettingInfo);
        }

    #endregion
        
    #region override for base

        /// <summary>
        /// 开启或者关闭.
        /// </summary>
        public bool IsWorking
        {
            get
            {
                return m_bIsWorking;
            }
            set
            {
                // Setting the current value again does nothing, so the UI refreshes and the reset
                // below run only on a real change.
                if(m_bIsWorking == value)
                {
                    return;
                }

                m_bIsWorking = value;
                // Turning off also switches off the fight UI's auto-fight.
                if(!m_bIsWorking && CFightUI.Instance != null)
                {
                    CFightUI.Instance.IsAutoFight = false;
                }
                // The main form hears about the change only outside a fight. The fight status
                // panel is refreshed whenever it exists.
                if(!WL.IsFighting && UIHandle.MainForm != null)
                {
                    UIHandle.MainForm.OnAutoSpriteStateChange();
                }
                if(CFightUI.Instance != null && CFightUI.Instance.FightStausUI != null)
                {
                    CFightUI.Instance.FightStausUI.RefreshAutoPlay();
                }

                // Turning on clears the counters and latches, so deaths and sent requests from an
                // earlier run do not carry over.
                if(m_bIsWorking)
                {
                    DoResetWorking();
                }
            }
        }

        public int AutoPlayIdx
        {
            get
            {
                return m_iAutoPlayThingIndex;
            }
            set
            {
                m_iAutoPlayThingIndex = value;
            }
        }

        /// <summary>
        /// 是否发送过补血.
        /// </summary>
        public bool IsSendEat
        {
            get
            {
                return m_bIsSendEat;
            }
            set
            {
                m_bIsSendEat = value;
            }
        }

        /// <summary>
        /// 玩家死亡次数有多少
        /// </summary>
        public int PlayerDieCnt
        {
            get
            {
                return m_iDiedCount_Player;
            }
            set
            {
                m_iDiedCount_Player = value;
            }
        }

        /// <summary>
        /// 宠物死亡次数
        /// </summary>
        public int FNpcDieCnt
        {
            get
            {
                return m_iDiedCount_Npc;
            }
            set
            {
                m_iDiedCount_Npc = value;
            }
        }


        /// <summary>
        /// 基本标记.
        /// </summary>
        public bool[] BaseFlags
        {
            // Returns the live array, not a copy. Writes through it change the settings at once
            // and skip ModifyCheckFlag's wander-origin step.
            get
            {
                return m_bBaseAutoFlag;
            }
        }


        /// <summary>
        /// 自动战斗
        /// </summary>
        public bool IsAutoFight
        {
            get
            {
                return m_bBaseAutoFlag[(byte)E_AutoFlags.Battle];
            }
            set
            {
                m_bBaseAutoFlag[(byte)E_AutoFlags.Battle] = value;
            }
        }

        /// <summary>
        /// 自动游荡
        /// </summary>
        public bool IsAutoWalk
        {
            get
            {
                return m_bBaseAutoFlag[(byte)E_AutoFlags.Walk];
            }
            set
            {
                m_bBaseAutoFlag[(byte)E_AutoFlags.Walk] = value;
            }
        }


        /// <summary>
        /// 自动吃药
        /// </summary>
        public bool IsAutoEat
        {
            get
            {
                return m_bBaseAutoFlag[(byte)E_AutoFlags.Eat];
            }
            set
            {
                m_bBaseAutoFlag[(byte)E_AutoFlags.Eat] = value;
            }
        }

        /// <summary>
        /// 吃药的开始.
        /// </summary>
        public int EatIdxStart
        {
            get
            {
                return m_iEatGridStart;
            }
            // Values of 0 or below become 1. There is no upper clamp here, and EatIdxEnd has no
            // clamp at all. FindFoodIdx returns nothing if the end goes above 50.
            set
            {
                m_iEatGridStart = value;
                if(m_iEatGridStart <= 0)
                {
                    m_iEatGridStart = 1;
                }
            }
        }

        /// <summary>
        /// 吃药的终点
        /// </summary>
        public int EatIdxEnd
        {
            get
            {
                return m_iEatGridEnd;
            }
            set
            {
                m_iEatGridEnd = value;
            }
        }

        /// <summary>
        /// 主人自动补血百分比.
        /// </summary>
        public byte EatPerHp_PPL
        {
            get
            {
                return m_byCheckPercentAry[(byte)E_StateCheckKind.PlayerHP];
            }
            set
            {
                // Only a changed percent updates the array and recalculates that row's threshold.
                // This happens even when automation is off, as long as a player exists.
                if(m_byCheckPercentAry[(byte)E_StateCheckKind.PlayerHP] != value)
                {
                    m_byCheckPercentAry[(byte)E_StateCheckKind.PlayerHP] = value;

                    // 修改阈值
                    RefreshEatCheckValue(E_StateCheckKind.PlayerHP);
                }
            }
        }

        /// <summary>
        /// 主人自动补蓝百分比.
        /// </summary>
        public byte EatPerSp_PPL
        {
            get
            {
                return m_byCheckPercentAry[(byte)E_StateCheckKind.PlayerSP];
            }
            set
            {
                if (m_byCheckPercentAry[(byte)E_StateCheckKind.PlayerSP] != value)
                {
                    m_byCheckPercentAry[(byte)E_StateCheckKind.PlayerSP] = value;

                    // 修改阈值
                    RefreshEatCheckValue(E_StateCheckKind.PlayerSP);
                }
            }
        }

        /// <summary>
        /// 外卡自动补血百分比.
        /// </summary>
        public byte EatPerHp_Npc
        {
            get
            {
                return m_byCheckPercentAry[(byte)E_StateCheckKind.FNpcHP];
            }
            set
            {
                if(m_byCheckPercentAry[(byte)E_StateCheckKind.FNpcHP] != value)
                {
                    m_byCheckPercentAry[(byte)E_StateCheckKind.FNpcHP] = value;

                    // 修改阈值
                    RefreshEatCheckValue(E_StateCheckKind.FNpcHP);
                }
            }
        }

        /// <summary>
        /// 外卡自动补蓝百分比.
        /// </summary>
        public byte EatPerSp_Npc
        {
            get
            {
                return m_byCheckPercentAry[(byte)E_StateCheckKind.FNpcSP];
            }
            set
            {
                if(m_byCheckPercentAry[(byte)E_StateCheckKind.FNpcSP] != value)
                {
                    m_byCheckPercentAry[(byte)E_StateCheckKind.FNpcSP] = value;
                    RefreshEatCheckValue(E_StateCheckKind.FNpcSP);
                }
            }
        }

        /// <summary>
        /// 药品不足直接返回.
        /// </summary>
        public bool IsNoFoodLeave
        {
            get
            {
                // The "leave when out of items" switch. UpdateAutoEat reads it, and ReadFromSave
                // restores it from its own field after the base flags.
                return m_bBaseAutoFlag[(byte)E_AutoFlags.NoPillPack_Back];
            }
            set
            {
                m_bBaseAutoFlag[(byte)E_AutoFlags.NoPillPack_Back] = value;
            }
        }

        /// <summary>
        /// 玩家死亡检查开关
        /// </summary>
        public bool IsCheckDie_Player
        {
            get
            {
                return m_bBaseAutoFlag[(byte)E_AutoFlags.AnyPlayerDied_LocalBack];
            }
            set
            {
                m_bBaseAutoFlag[(byte)E_AutoFlags.AnyPlayerDied_LocalBack] = value;
            }
        }

        /// <summary>
        /// 最大人物死亡次数
        /// </summary>
        public int MaxPlayerDie
        {
            get
            {
                return m_iPlayerDieLimit;
            }

            // 0 or less disables the player death check, because UpdateAutoReturn_DieCnt requires
            // a limit above 0.
            set
            {
                m_iPlayerDieLimit = value;
            }
        }

        /// <summary>
        /// 外卡死亡检查开关
        /// </summary>
        public bool IsCheckDie_FNpc
        {
            get
            {
                return m_bBaseAutoFlag[(byte)E_AutoFlags.FnpcDied_LocalBack];
            }
            set
            {
                m_bBaseAutoFlag[(byte)E_AutoFlags.FnpcDied_LocalBack] = value;
            }
        }

        /// <summary>
        /// 最大外卡死亡次数
        /// </summary>
        public int MaxFNpcDie
        {
            get
            {
                return m_iFNpcDieLimit;
            }

            set
            {
                m_iFNpcDieLimit = value;
            }
        }

        /// <summary>
        /// 自动卸下损坏的装备.
        /// </summary>
        public bool IsRemoveBrokenEquip
        {
            get
            {
                return m_bBaseAutoFlag[(byte)E_AutoFlags.AutoLoseBestEquip];
            }
            set
            {
                m_bBaseAutoFlag[(byte)E_AutoFlags.AutoLoseBestEquip] = value;
            }
        }

        /// <summary>
        /// 回家请求已发
        /// </summary>
        public bool FisSendAutoGoBack
        {
            get
            {
                return m_bFisSendAutoGoBack;
            }
            set
            {
                m_bFisSendAutoGoBack = value;
            }
        }


        public override void ResetOnLogout()
        {
            Reset();
        }

        /// <summary>
        /// 清掉之前的状态
        /// </summary>
        public void Reset()
        {
            // Turning IsWorking off first fires its UI updates if automation was running.
            IsWorking = false;

            FCurrSaveVer = 0;
            FMySaveStr = String.Empty;

            // Clears flags 1..7. Index 0 of the eight-slot array is left as it is.
            for (int iFlag = 1; iFlag <= 7; ++iFlag)
            {
                m_bBaseAutoFlag[iFlag] = false;
            }

            EatIdxStart = 1;
            EatIdxEnd = 50;

            // Percents go back to 50, but the thresholds already computed in m_iPercentToValueAry
            // stay until RefreshEatCheckValue runs again.
            for (int iFlag = (int)E_StateCheckKind.PlayerHP; iFlag <= (int)E_StateCheckKind.FNpcSP; ++iFlag)
            {
                m_byCheckPercentAry[iFlag] = 50;
            }

            IsNoFoodLeave = false;
            // After a reset both death limits are 0 (checks off), unlike the field initial value
            // of 3. The death counters themselves are not touched here.
            MaxPlayerDie = 0;
            MaxFNpcDie = 0;

            for (int iIndex = 1; iIndex <= C_AdvSettingInfoNum; ++iIndex )
            {
                m_AdvSettingInfoList[iIndex].Init();
            }
        }

        /// <summary>
        /// 战斗结束时做的内容
        /// </summary>
        public void OnFightOverDo()
        {
            // Clears the go-home latch after each fight, so DoSedReturn can send again later.
            FisSendAutoGoBack = false;
        }
    #endregion

    /// <summary>
    /// 自动战斗的一项行动
    /// </summary>
    public struct RAutoFightDo
    {
        /// <summary>
        /// 行动类型
        /// </summary>
        private Game.Type.E_HotKeyKind Kind;

        /// <summary>
        /// 行动的 ID
        /// </summary>
        private int ID;

        /// <summary>
        /// 目标类型
        /// </summary>
        private CAutoPlayManager.E_TargetType TarType;

        /// <summary>
        /// Reads three fields in order: kind as a byte, ID as an int, target as a byte. Missing or
        /// bad fields become 0, which is None for both enums' zero members.
        /// </summary>
        public RAutoFightDo(ref string strSave)
        {
            Kind = (Game.Type.E_HotKeyKind)(byte)CAutoPlayManager.GetStrToVal<byte>(ref strSave);
            ID = (int)CAutoPlayManager.GetStrToVal<int>(ref strSave);
            TarType = (CAutoPlayManager.E_TargetType)(byte)CAutoPlayManager.GetStrToVal<byte>(ref strSave);
        }

        public string ToSaveStr()
        {
            // Writes the same three fields in the constructor's order, separated by commas, with
            // no trailing comma.
            return ((byte)Kind).ToString() + C_SaveSplit + ID.ToString() + C_SaveSplit + ((byte)TarType).ToString();
        }
    }

    /// <summary>
    /// Who a fight action targets: a whole side (enemy or own), or the player or the pet. It is
    /// stored as a byte in RAutoFightDo's save text.
    /// </summary>
    private enum E_TargetType : byte
    {
        None = 0,

        Side_Enemy = 1,         // 敌方
        Side_Self = 2,          // 己方


        Player = 3,             // 玩家
        FNpc = 4,               // 宠物
    }

    /// <summary>
    /// 左侧列索引对应
    /// </summary>
    private enum E_FightFlags : int
    {
        None = 0,

        /// <summary>
        /// Values 1 to 5 match the C_Flag constants. Max also has the value 5, the same as
        /// SideDied, so it names the last flag and is not a count one past it.
        /// </summary>
        Skills = 1,
        Rounds = 2,

        /// <summary>
        /// 人物 HP <= value.
        /// </summary>
        HPLess = 3,

        /// <summary>
        /// 人物 SP <= value.
        /// </summary>
        SPLess = 4,

        /// <summary>
        /// 我方或敌方 角色死亡...
        /// </summary>
        SideDied = 5,

        /// <summary>
        /// 标记最大值.
        /// </summary>
        Max = 5,
    }
}
