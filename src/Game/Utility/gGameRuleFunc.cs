using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Game.Const;
using Game.Data;
using Game.Type;
using Game.Type.Role;
using Game.Type.Thing;
using UnityEngine;

// <summary>
// 遊戲建築&機制functions
// </summary>
namespace Game.Utility
{
    public static class gGameRuleFunc
    {
        /// <summary>
        /// 特殊訊息標示token
        /// 訊息要在最前面或最後面, IndexOf固定為0 or Length-Width
        /// #R, #B換前景色, #S播聲音, #P扣GCoin, #N玩家名稱, #E換行(inline顯示)
        /// 以tag出現配對視為功能啟用, 未配對視為單純字符出現
        ///     ex:要自訂文字一律/#r並且與#R配對使用為宜, 以避免非預期性的誤認特殊訊息
        /// 同一對tag會觸發相同功能, 大小寫視為不同tag ex:#B不會關閉#r發出的效果
        ///     優先序:執行token功能 > 自訂文字
        /// </summary>
        private static readonly RSymbolSetInfo[] C_MsgSymbols = new RSymbolSetInfo[]
        {
            // 前景變紅
            new RSymbolSetInfo(E_StringTransKind.EffRed, new string[] { "#r", "#R" }, new string[] { "/#r", "/#R" }), 
            // 文字加粗
            new RSymbolSetInfo(E_StringTransKind.EffBold, new string[] { "#b", "#B" }, new string[] { "/#b", "/#B" }),
            // 播音效
            new RSymbolSetInfo(E_StringTransKind.PlaySEB, new string[] { "#s", "#S" }, new string[] { "/#s", "/#S" }),
            // 扣GCoin
            new RSymbolSetInfo(E_StringTransKind.CostPoint, new string[] { "#p", "#P" }, new string[] { "/#p", "/#P" }),
            // 置換玩家名
            new RSymbolSetInfo(E_StringTransKind.PlayerName, new string[] { "#n", "#N" }, new string[] { "/#n", "/#N" }),
            // 置入換行(inline換行)
            new RSymbolSetInfo(E_StringTransKind.NewLine, new string[] { "#e", "#E" }, new string[] { "/#e", "/#E" }),
            
            // 氏族城堡持有者
            new RSymbolSetInfo(E_StringTransKind.CastleOwnerName, new string[] { "#g", "#G" }, new string[] { "/#g", "/#G" }),

            // 大頭貼系列訊息 (文字僅示意用途, 無實際作用) ex: 73#f#b不#b#r後果自#r負，這都是命啊！#f
            new RSymbolSetInfo(E_StringTransKind.FacePic, new string[] { "#f", "#F" }, new string[] { "/#f", "/#F" })
        };

        // <summary>
        // 容許行走的障礙物表列(以區塊來看)
        // </summary>
        static ArrayList FWayNoneAllow = new ArrayList { E_Block.None, E_Block.Water };
        static ArrayList FWayLandAllow = new ArrayList { default(E_Block) };
        static ArrayList FWaySeaAllow = new ArrayList { E_Block.Sea, E_Block.Water };
        static ArrayList FWaySkyAllow = new ArrayList { E_Block.None, E_Block.Land, E_Block.Sea, E_Block.Water };

        // <summary>
        // 根據行走路線取出關聯的障礙物表列(以區塊來看)
        // </summary>
        static Dictionary<E_TrafficWay, ArrayList> FCheckBlockMap = null;

        // <summary>
        // #region 檢查是否該顯示對方的角色
        // </summary>
        // <param name="cPPL"> 要檢查的人物</param>
        // <returns></returns>
        public static bool CanShowThisPlayer(CBasePlayer cPPL)
        {
            if (!cPPL) return false;


            int num = 0;

            if (cPPL == WL.InGamePlayer)
            {
                num++;
            }
            if (WL.AlwaysShowOtherPlayer)
            {
                num++;
            }
            else if (WL.GameManager != null)
            {
                num += ((WL.GameManager.TeamManager != null && WL.GameManager.TeamManager.IsInPlayerTeam(cPPL.ID)) ? 1 : 0);
                num += ((WL.GameManager.FriendManager != null && WL.GameManager.FriendManager.IsFriend(cPPL.ID)) ? 1 : 0);
                num += ((WL.GameManager.OrganManager != null && WL.GameManager.OrganManager.FindMemberIdx(cPPL.ID) > 0) ? 1 : 0);
                if (cPPL.TeamStatus == E_TeamStatus.Leader)
                {
                    num += ((WL.GameManager.FriendManager != null && WL.GameManager.FriendManager.IsFriendLeader(cPPL.ID)) ? 1 : 0);
                    num += ((WL.GameManager.OrganManager != null && WL.GameManager.OrganManager.IsMemberLeaderID(cPPL.ID)) ? 1 : 0);
                }
            }
            bool result = num > 0;

            return result;
        }

        public static int RoleIdToAid(int aid)
        {
            int result = aid;
            if (aid <= 0)
            {
                return result;
            }
            if (aid > 9000000)
            {
                return result;
            }
            if (aid > 4500000)
            {
                result = aid - 4500000;
            }
            return result;
        }

        public static string PlayStatusEnumToSceneName(E_GameScene eStatus)
        {
			string result;
            switch (eStatus)
            {
	            case E_GameScene.LoginScreen:
					result = "Login";
	                break;
	            case E_GameScene.GameScene:
					result = "Map";
	                break;
	            case E_GameScene.InHouse:
					result = "House";
	                break;
	            case E_GameScene.Fight:
					result = "Fight";
	                break;
	            default:
					result = String.Empty;
	                break;
			}
	        return result;
        }

        /// <summary>
        /// 取得目的座標相對於自己的角色朝向
        /// </summary>
        /// <returns></returns>
        public static E_Face GetDirection(E_Face eOldDir, float fSrcX, float fSrcY, float fTarX, float fTarY)
        {

            int SrcX = Convert.ToInt32(fSrcX);
            int SrcY = Convert.ToInt32(fSrcY);
            int TarX = Convert.ToInt32(fTarX);
            int TarY = Convert.ToInt32(fTarY);

            // y軸轉換成以下為負值
            if (SrcY < 0)
                SrcY = -SrcY;
            if (TarY < 0)
                TarY = -TarY;

            double fk = 0;          //用來做對應直線的斜率

            int xdisplace = Mathf.Abs(TarX - SrcX);
            int ydisplace = Mathf.Abs(TarY - SrcY);
            fk = ((float)ydisplace / ((float)xdisplace + 0.001));     //做除法時加上一個微小值 (0.001f)

            E_Face eFace = eOldDir;

            //對應直線的斜率做為判斷       
            if ((TarX < SrcX) && (TarY > SrcY) && fk > 0.25 && fk < 2)
            {
                eFace = E_Face.LeftDown;   //左下
            }
            else if ((TarX < SrcX) && (TarY < SrcY) && fk > 0.25 && fk < 2)
            {
                eFace = E_Face.LeftUp;   //左上
            }
            else if ((TarX > SrcX) && (TarY > SrcY) && fk > 0.25 && fk < 2)
            {
                eFace = E_Face.RightDown;     //右下
            }
            else if ((TarX > SrcX) && (TarY < SrcY) && fk > 0.25 && fk < 2)
            {
                eFace = E_Face.RightUp;   //右上
            }
            else if ((TarX > SrcX) && (fk <= 0.25))
            {
                eFace = E_Face.Right;   //右
            }
            else if ((TarX < SrcX) && (fk <= 0.25))
            {
                eFace = E_Face.Left;   //左
            }
            else if ((TarY > SrcY))
            {
                eFace = E_Face.Down;  //下
            }
            else if ((TarY < SrcY))
            {
                eFace = E_Face.Up;   //上
            }

            return eFace;
        }

        // <summary>
        // 把速度級別轉為真實速度值(256倍)並以double型態回傳
        // </summary>
        // <param name="aSpeedLevel">移動速度級別</param>
        // <param name="aBaseSpeed">移動速度基礎值</param>
        // <returns></returns>
        public static double SpeedLevelToReal(byte aSpeedLevel, double aBaseSpeed)
        {
            return aBaseSpeed * (aSpeedLevel / 8.0);
        }

        // <summary>
        // 輸入由檔名(數字形式)和變色資訊(byte[36])組成的檔名字串
        // </summary>
        // <param name="iNumber"></param>
        // <param name="strColorTab"></param>
        public static bool CombineNumAndColorToFileName(int iNumber, string strColorTab, out string strCombine)
        {
            strCombine = iNumber.ToString();
            if (strColorTab.Length != 36)
            {
                if (strColorTab.Length > 0 && WL.IsDebug)
                {
                    WL.DebugLog.AddWarningLog(string.Format("{0:G} 輸入的變色資訊長度未達標準({1:D}/{2:D})! 自動變更為無變色資訊! {3:G}"
                        , strCombine, strColorTab.Length, 36, g_Func.GetTraceMethodName(4)));
                }
                //Debug point, 初始化等問題 這裏先直接清掉
                strColorTab = string.Empty;
            }
            if (string.IsNullOrEmpty(strColorTab))
            {
                //無變色資訊 保留基底圖檔名
                return false;
            }
            //有設變色資訊就走這邊
            strCombine += "_" + strColorTab;

            return true;
        }

        public static bool IsGatherMapNpc(ushort wNpcID)
        {
            switch (wNpcID)
            {
                case 19052:
                case 19058:
                case 19059:
                case 19060:
                case 19061:
                case 19069:
                case 19070:
                case 19071:
                    return true;

                default:
                    return false;
            }
        }

        // <summary>
        // 把訊息字串中特定的符號轉換成其他特效或是輸出
        // </summary>
        // <param name="strOrigMsg">訊息</param>
        // <param name="rOutput">額外輸出值</param>
        // <returns></returns>
        public static string GetTransSymbolMsg(string strOrigMsg, out rMsgExtraOut rOutput)
        {
            rOutput = default(rMsgExtraOut);
            try
            {
                if (String.IsNullOrEmpty(strOrigMsg)) return String.Empty;

                // 從標示token中篩出本訊息中包含的token
                List<RSymbolSetInfo> lstUsingToken = new List<RSymbolSetInfo>();
                for (int i = 0; i < C_MsgSymbols.Length; ++i)
                {
                    if (C_MsgSymbols[i].CheckStrContainSymbol(strOrigMsg))
                        lstUsingToken.Add(C_MsgSymbols[i]);
                }
                // 未含特定訊息比對, 提早return
                if (lstUsingToken.Count <= 0) return strOrigMsg;

                // 把入參塞到output string
                string strOutput = strOrigMsg;

                // 由於會有不同種類的交叉tag, 只能一個個檢查原字串是否含有但留意query到的string index要蓋住鄰近檢查的部份
                for (int i = 0; i < lstUsingToken.Count; ++i)
                {
                    strOutput = lstUsingToken[i].TransStrToNew(strOutput, out rOutput);
                }

                return strOutput;
            }
            catch (System.Exception ex)
            {
#if UNITY_EDITOR
                UnityEngine.Debug.LogError(ex.Message + " : " + ex.StackTrace);
#endif
                WL.DebugLog.AddErrLog(g_Func.GetTraceMethodName(2) + " Error: " + ex.Message);
            }
            return strOrigMsg;
        }

        // <summary>
        // 計算實際等級
        // </summary>
        // <param name="aSaveLv"></param>
        // <param name="aDegree"></param>
        // <returns></returns>
        public static int CalcTrueLv(int iSaveLv, int iDegree)
        {
            if (iDegree <= 0)
            {
                return iSaveLv;
            }

            return (iDegree * 100 + iSaveLv);
        }

        /// <summary>
        /// 包含內功裝備的附加血量
        /// </summary>
        /// <param name="iLv">包含內功的真實等級(真實等級 = 等級 + 轉生 * 100)</param>
        /// <param name="wCon">體力值</param>
        /// <param name="iEMHp">內功附加血量</param>
        /// <param name="wSpringHp">泉水加血(固定值Heal.GDef.cMSHP_UpLimit)</param>
        /// <param name="iRideAddHp">坐騎的增加值</param>
        /// <returns></returns>
        public static int CalcMaxHp(int iLv, ushort wCon, int iEMHp, ushort wSpringHp, int iRideAddHp)
        {
            if (DataMgrs.FormulaData == null) return 0;
            COneFormulaData formulaData = DataMgrs.FormulaData.Current;
            double dResult = formulaData.aW32 * iLv + 
				formulaData.aW33 * wCon * Mathf.Pow(iLv, (float)formulaData.aW34) + 
				formulaData.aW35 * wCon + formulaData.aBaseHp + 
				iEMHp + wSpringHp + iRideAddHp;
            if (dResult < 0)
                dResult = 0;

            return Mathf.RoundToInt(Convert.ToSingle(dResult));
        }

        /// <summary>
        /// 包含內功裝備的附加魔力
        /// </summary>
        /// <param name="iLv">包含內功的真實等級(真實等級 = 等級 + 轉生 * 100)</param>
        /// <param name="wWis">智力值</param>
        /// <param name="iEMSp">內功附加魔力</param>
        /// <param name="wSpringSp">泉水加魔(固定值Heal.GDef.cMsp_UpLimit)</param>
        /// <param name="iRideAddSp">坐騎的增加值</param>
        /// <returns></returns>
        public static int CalcMaxSp(int iLv, ushort wWis, int iEMSp, ushort wSpringSp, int iRideAddSp)
        {
            if (DataMgrs.FormulaData == null) return 0;
            COneFormulaData formulaData = DataMgrs.FormulaData.Current;
            double dResult = formulaData.aW36 * iLv + 
				formulaData.aW37 * wWis * Mathf.Pow(iLv, (float)formulaData.aW38) + 
				formulaData.aW39 * wWis + formulaData.aBaseSp + 
				iEMSp + wSpringSp + iRideAddSp;
            if (dResult < 0)
                dResult = 0;

            return Mathf.RoundToInt(Convert.ToSingle(dResult));
        }

        /// <summary>
        /// 給等級回傳該等級總經驗
        /// </summary>
        /// <param name="byLV"></param>
        /// <returns></returns>
        public static double GetNeedTExp(byte byLv, byte byLineMode = 0)
        {
            double dTotal = 0;
            for (byte i = 1; i <= byLv; ++i)
            {
                dTotal += GetUpExp(i, byLineMode);
            }
            return dTotal;
        }

        /// <summary>
        /// 依等級判定升等所須經驗, legacy code.
        /// 用於角色主角經驗, 靈獸經驗, 生產經驗.
        /// 玩家等級 > 200, byLineMode = 1
        /// 玩家等級 <= 200, byLineMode = 0
        /// formula:    dExp = A * Lv ^ B + C, 
        ///                 if byLineMode = 1 and byLv > 150, 
        ///                 dExp = A * Lv ^ B + + (Lv-150) ^ D + E;
        /// </summary>
        /// <param name="byLv"></param>
        /// <param name="byLineMode"></param>
        /// <returns></returns>
        public static int GetUpExp(byte byLv, byte byLineMode = 0)
        {
            if (DataMgrs.FormulaData == null) return 0;
            COneFormulaData formulaData = DataMgrs.FormulaData.Current;
            double dExtraExp = 0, dB = 0;
            if (byLineMode == 0)
            {
                dB = formulaData.aW31;
                dExtraExp = formulaData.aExtraExp;
            }
            else
            {
                dB = 3.3d;
                dExtraExp = 50;
                if (byLv > 150) dExtraExp = Math.Pow(byLv - 150, 4.9d);
            }

            return Convert.ToInt32(Math.Round(Math.Pow(byLv, dB) + dExtraExp));
        }

        public static float GetExpBarPercent(int iCurrentExp, byte byLv, byte byDegree)
        {
            double dNeedExp = GetUpExp((byte)(byLv + 1), byDegree);
            double dTotalNeedExp = GetNeedTExp(byLv, byDegree);
            int iCurrentLvExp = iCurrentExp - (int)dTotalNeedExp;

            return (iCurrentLvExp / (float)dNeedExp);
        }

        public static int GetSkillLvNeedExp(byte byLv)
        {
            int dTotal = 0;
            for (int i = 1; i <= byLv; ++i)
            {
                dTotal += GetSkillUpExp((byte)i);
            }
            return dTotal;
        }

        public static int GetSkillUpExp(byte byLv)
        {
            int dResult = 0;
            COneFormulaData formulaData = DataMgrs.FormulaData.Current;
            if (byLv == 1)
            {
                dResult = 0;
                return dResult;
            }
            dResult = (int)Mathf.Round(Mathf.Pow(byLv, (float)formulaData.aW31)) + formulaData.aExtraExp;

            return dResult;
        }
        public static int GetMaxLv(int iDegree = 0)
        {
            if (iDegree > 0)
            {
                return 190;
            }

            return 199;
        }


        // <summary>
        // 此方法會重頭開始計算等級,且用於等級轉生版
        // </summary>
        // <param name="player"></param>
        // <param name="byNowLv"></param>
        // <returns></returns>
        public static int GetLv(CBasePlayer basePlayer, byte byNowLv = 1)
        {
            int iMaxCalCount = 0;
            while (GetNeedTExp(byNowLv, basePlayer.Degree) <= basePlayer.Exp)
            {
                if (byNowLv > GetMaxLv(basePlayer.Degree))
                {
                    break;
                }
                byNowLv++;

                if (++iMaxCalCount >= ushort.MaxValue)
                {
                    break;
                }
            }

            return (byNowLv - 1);
        }



        // <summary>
        // 此方法會重頭開始計算等級,且用於等級轉生版
        // </summary>
        // <param name="player"></param>
        // <param name="byIdx"></param>
        // <param name="byNowLv"></param>
        // <returns></returns>
        public static int GetLv(Cplayer player, byte byIdx = 0, byte byNowLv = 1)
        {
            int iExp = 0;
            byte byDegree = 0;
            if (byIdx == 0)
            {
                iExp = player.Exp;
                byDegree = player.Degree;
            }
            else if (player.Npc[byIdx] != null)
            {
                iExp = player.Npc[byIdx].Exp;
                byDegree = player.Npc[byIdx].Degree;
            }
            int iMaxCalCount = 0;
            while (GetNeedTExp(byNowLv, byDegree) <= iExp)
            {
                if (byNowLv > GetMaxLv(byDegree))
                {
                    break;
                }
                byNowLv++;

                if (++iMaxCalCount >= ushort.MaxValue)
                {
                    break;
                }
            }

            return (byNowLv - 1);
        }

        // <summary>
        // 此方法會重頭開始計算等級,且用於等級轉生版
        // </summary>
        // <param name="player"></param>
        // <param name="byNowLv"></param>
        // <returns></returns>
        public static int GetLv(int iExp, byte byLineMode = 0, byte byNowLv = 1)
        {
            int iMaxCalCount = 0;
            while (GetNeedTExp(byNowLv, byLineMode) <= iExp)
            {
                if (byNowLv > GetMaxLv(byLineMode))
                {
                    break;
                }

                byNowLv++;

                if (++iMaxCalCount >= ushort.MaxValue)
                {
                    break;
                }
            }
            return byNowLv - 1;
        }

        public static bool IsTrafficShowBody(int iItemID)
        {
            //Transport traffic
            switch (iItemID)
            {
                case 48030:
                case 48033:
                case 48034:
                case 48017:
                case 48018:
                case 48006:
                case 48012:
                case 48024:
                    return false;
            }
            return true;
        }

        public static E_TrafficKind GetTrafficKind(int iItemID)
        {
            E_TrafficKind eKind = E_TrafficKind.None;

            switch (iItemID)
            {
                case 48017:
                case 48033:
                    eKind = E_TrafficKind.Submarine;
                    break;
                case 48018:
                case 48034:
                    eKind = E_TrafficKind.LandingCraft;
                    break;


                case 48007:
                case 48025:
                    eKind = E_TrafficKind.Motor;
                    break;
                case 48008:
                case 48026:
                    eKind = E_TrafficKind.Blanket;
                    break;
                case 48009:
                case 48027:
                    eKind = E_TrafficKind.Car;
                    break;
                case 48010:
                case 48016:
                case 48028:
                    eKind = E_TrafficKind.Raft;
                    break;
                case 48003:
                case 48021:            //獨木舟
                    eKind = E_TrafficKind.Canoe;
                    break;
                case 48001:
                case 48019:
                    eKind = E_TrafficKind.Balloon;
                    break;
                case 48002:
                case 48020:
                    eKind = E_TrafficKind.Aircraft;
                    break;
                case 48004:
                case 48022:
                    eKind = E_TrafficKind.AirPlane;
                    break;
                case 48005:
                case 48023:
                    eKind = E_TrafficKind.SailBoat;
                    break;
                case 48006:
                case 48024:
                    eKind = E_TrafficKind.SteamBoat;
                    break;
                case 48011:
                case 48029:
                    eKind = E_TrafficKind.Convertible;
                    break;
                case 48012:
                case 48030:
                    eKind = E_TrafficKind.Yacht;
                    break;
                case 48013:
                case 48031:
                    eKind = E_TrafficKind.UFO;
                    break;
                case 48014:
                case 48032:
                    eKind = E_TrafficKind.Robot;
                    break;
                case 48015:
                    eKind = E_TrafficKind.LifeBoat;
                    break;
            }
            return eKind;
        }

        public static E_TrafficWay GetTrafficWayKind(ushort wItemID)
        {
            return GetTrafficWayKind(GetTrafficKind(wItemID));
        }

        public static E_TrafficWay GetTrafficWayKind(E_TrafficKind eTraffickind)
        {
            E_TrafficWay eResult = E_TrafficWay.None;
            switch (eTraffickind)
            {
                case E_TrafficKind.Motor:        //機車
                case E_TrafficKind.Blanket:      //飛天神毯
                case E_TrafficKind.Car:          //汽車
                case E_TrafficKind.Convertible:  //我寶貝摩托車
                case E_TrafficKind.Robot:        //特務機器人
                    eResult = E_TrafficWay.Land;
                    break;

                case E_TrafficKind.Raft:         //無敵救生舟
                case E_TrafficKind.Canoe:        //獨木舟
                case E_TrafficKind.SailBoat:     //帆船
                case E_TrafficKind.SteamBoat:    //蒸汽船
                case E_TrafficKind.Yacht:        //魔王遊艇
                case E_TrafficKind.LifeBoat:    //強劫號
                case E_TrafficKind.Submarine:    //水瑟
                    eResult = E_TrafficWay.Sea;
                    break;

                case E_TrafficKind.Balloon:      //熱氣球
                case E_TrafficKind.Aircraft:     //飛行器
                case E_TrafficKind.AirPlane:     //小飛機
                case E_TrafficKind.UFO:          //UFO
                case E_TrafficKind.LandingCraft: //登陸艇
                    eResult = E_TrafficWay.Sky;
                    break;
            }

            return eResult;
        }

        public static bool GetHasCoverPic(E_TrafficKind eTraffickind)
        {
            switch (eTraffickind)
            {
                case E_TrafficKind.Motor:       //機車
                case E_TrafficKind.Car:         //汽車
                case E_TrafficKind.Balloon:     //熱氣球
                case E_TrafficKind.SailBoat:    //帆船
                case E_TrafficKind.Aircraft:    //飛行器
                case E_TrafficKind.AirPlane:    //小飛機
                case E_TrafficKind.Convertible: //我寶貝摩托車
                case E_TrafficKind.UFO:         //UFO
                case E_TrafficKind.Robot:       //特務機器人
                case E_TrafficKind.LifeBoat:    //強劫號
                    return true;

                case E_TrafficKind.Blanket:     //飛天神毯
                case E_TrafficKind.Raft:        //無敵救生舟
                case E_TrafficKind.Canoe:       //獨木舟
                case E_TrafficKind.SteamBoat:   //蒸汽船
                case E_TrafficKind.Yacht:       //魔王遊艇
                case E_TrafficKind.Submarine:    //水瑟
                case E_TrafficKind.LandingCraft:    //登陸艇
                    return false;

                default:
                    return false;
            }
        }

        #region 交通工具定位

        // <summary>
        // 人物乘坐交通工具時移動座標,朝向正面
        // </summary>
        // <param name="aSex"></param>
        // <param name="aRj"></param>
        // <param name="aTrafficKind"></param>
        // <returns></returns>
        public static TPoint FindTrafficXYBiasFront(byte aSex, byte aRj, E_TrafficKind aTrafficKind)
        {
            TPoint tResult;
            tResult = new TPoint();
            int i = aRj - 17;
            switch (aTrafficKind)
            {
                case E_TrafficKind.Motor:
                case E_TrafficKind.UFO:
                case E_TrafficKind.Robot:
                    i = aRj - 17;
                    break;
                case E_TrafficKind.Blanket:
                case E_TrafficKind.Car:
                case E_TrafficKind.Raft:
                case E_TrafficKind.Canoe:
                case E_TrafficKind.Balloon:
                case E_TrafficKind.SailBoat:
                case E_TrafficKind.Aircraft:
                case E_TrafficKind.AirPlane:
                case E_TrafficKind.SteamBoat:
                case E_TrafficKind.Convertible:
                case E_TrafficKind.Yacht:
                case E_TrafficKind.LifeBoat:
                case E_TrafficKind.Submarine:
                case E_TrafficKind.LandingCraft:
                    i = aRj - 45;
                    break;
            }
            if (i < 0)
            { return new TPoint(); }

            switch (aTrafficKind)
            {
                case E_TrafficKind.Motor:
                    tResult.x = gTrafficToolConst.MotorcycleX[aSex, i];
                    tResult.y = gTrafficToolConst.MotorcycleY[aSex, i];
                    break;
                case E_TrafficKind.Blanket:
                    tResult.x = gTrafficToolConst.BlanketX[aSex, i];
                    tResult.y = gTrafficToolConst.BlanketY[aSex, i];
                    break;
                case E_TrafficKind.Car:
                    tResult.x = gTrafficToolConst.CarX[aSex, i];
                    tResult.y = gTrafficToolConst.CarY[aSex, i];
                    break;
                case E_TrafficKind.Raft:
                    tResult.x = gTrafficToolConst.RaftX[aSex, i];
                    tResult.y = gTrafficToolConst.RaftY[aSex, i];
                    break;
                case E_TrafficKind.Canoe:
                    tResult.x = gTrafficToolConst.CanoeX[aSex, i];
                    tResult.y = gTrafficToolConst.CanoeY[aSex, i];
                    break;
                case E_TrafficKind.Balloon:
                    tResult.x = gTrafficToolConst.BalloonX[aSex, i];
                    tResult.y = gTrafficToolConst.BalloonY[aSex, i];
                    break;
                case E_TrafficKind.SailBoat:
                    tResult.x = gTrafficToolConst.SailBoatX[aSex, i];
                    tResult.y = gTrafficToolConst.SailBoatY[aSex, i];
                    break;
                case E_TrafficKind.Aircraft:
                    tResult.x = gTrafficToolConst.AircraftX[aSex, i];
                    tResult.y = gTrafficToolConst.AircraftY[aSex, i];
                    break;
                case E_TrafficKind.AirPlane:
                    tResult.x = gTrafficToolConst.AirplaneX[aSex, i];
                    tResult.y = gTrafficToolConst.AirplaneY[aSex, i];
                    break;
                case E_TrafficKind.Convertible:
                    tResult.x = gTrafficToolConst.Convertiblex[aSex, i];
                    tResult.y = gTrafficToolConst.ConvertibleY[aSex, i];
                    break;
                case E_TrafficKind.Yacht:
                    tResult.x = gTrafficToolConst.YachtX[aSex, i];
                    tResult.y = gTrafficToolConst.YachtY[aSex, i];
                    break;
                case E_TrafficKind.UFO:
                    tResult.x = gTrafficToolConst.UFOX[aSex, i];
                    tResult.y = gTrafficToolConst.UFOY[aSex, i];
                    break;
                case E_TrafficKind.Robot:
                    tResult.x = gTrafficToolConst.RobotX[aSex, i];
                    tResult.y = gTrafficToolConst.RobotY[aSex, i];
                    break;
                case E_TrafficKind.LifeBoat:
                    tResult.x = gTrafficToolConst.LifeBoatX[aSex, i];
                    tResult.y = gTrafficToolConst.LifeBoatY[aSex, i];
                    break;
                case E_TrafficKind.Submarine:
                    tResult.x = gTrafficToolConst.SubmarineX[aSex, i];
                    tResult.y = gTrafficToolConst.SubmarineY[aSex, i];
                    break;
                case E_TrafficKind.LandingCraft:
                    tResult.x = gTrafficToolConst.LandingCraftX[aSex, i];
                    tResult.y = gTrafficToolConst.LandingCraftY[aSex, i];
                    break;
            }
            return tResult;
        }


        // <summary>
        // 人物乘坐交通工具時移動座標,朝向背面
        // </summary>
        // <param name="aSex"></param>
        // <param name="aRj"></param>
        // <param name="aTrafficKind"></param>
        // <param name="aPoseKind"></param>
        // <returns></returns>
        public static TPoint FindTrafficXYBiasBack(byte aSex, byte aRj, E_TrafficKind aTrafficKind, byte aPoseKind)
        {
            TPoint tResult;
            tResult = new TPoint();
            int i = aRj - 17;
            switch (aTrafficKind)
            {
                case E_TrafficKind.Motor:
                case E_TrafficKind.UFO:
                case E_TrafficKind.Robot:
                    i = aRj - 17;
                    break;
                case E_TrafficKind.Blanket:
                case E_TrafficKind.Car:
                case E_TrafficKind.Raft:
                case E_TrafficKind.Canoe:
                case E_TrafficKind.Balloon:
                case E_TrafficKind.SailBoat:
                case E_TrafficKind.Aircraft:
                case E_TrafficKind.AirPlane:
                case E_TrafficKind.SteamBoat:
                case E_TrafficKind.Convertible:
                case E_TrafficKind.Yacht:
                case E_TrafficKind.LifeBoat:
                case E_TrafficKind.Submarine:
                case E_TrafficKind.LandingCraft:
                    i = aRj - 45;
                    break;
            }
            if (i < 0)
            { return new TPoint(); }

            switch (aTrafficKind)
            {
                case E_TrafficKind.Motor:
                    tResult.x = gTrafficToolConst.MotorcycleXB[aSex, i];
                    tResult.y = gTrafficToolConst.MotorcycleYB[aSex, i];
                    break;
                case E_TrafficKind.Blanket:
                    tResult.x = gTrafficToolConst.BlanketXB[aSex, i];
                    tResult.y = gTrafficToolConst.BlanketYB[aSex, i];
                    break;
                case E_TrafficKind.Car:
                    tResult.x = gTrafficToolConst.CarXB[aSex, i];
                    tResult.y = gTrafficToolConst.CarYB[aSex, i];
                    break;
                case E_TrafficKind.Raft:
                    tResult.x = gTrafficToolConst.RaftXB[aSex, i];
                    tResult.y = gTrafficToolConst.RaftYB[aSex, i];
                    break;
                case E_TrafficKind.Canoe:
                    tResult.x = gTrafficToolConst.CanoeXB[aSex, i];
                    tResult.y = gTrafficToolConst.CanoeYB[aSex, i];
                    break;
                case E_TrafficKind.Balloon:
                    tResult.x = gTrafficToolConst.BalloonXB[aSex, i];
                    tResult.y = gTrafficToolConst.BalloonYB[aSex, i];
                    break;
                case E_TrafficKind.SailBoat:
                    tResult.x = gTrafficToolConst.SailBoatXB[aSex, i];
                    tResult.y = gTrafficToolConst.SailBoatYB[aSex, i];
                    break;
                case E_TrafficKind.Aircraft:
                    tResult.x = gTrafficToolConst.AircraftXB[aSex, i];
                    tResult.y = gTrafficToolConst.AircraftYB[aSex, i];
                    break;
                case E_TrafficKind.AirPlane:
                    tResult.x = gTrafficToolConst.AirplaneXB[aSex, i];
                    tResult.y = gTrafficToolConst.AirplaneYB[aSex, i];
                    break;
                case E_TrafficKind.Convertible:
                    switch (aPoseKind)
                    {
                        case 2:
                            tResult.x = gTrafficToolConst.ConvertibleXB[aSex, i];
                            tResult.y = gTrafficToolConst.ConvertibleYB[aSex, i];
                            break;
                        case 3:
                            tResult.x = gTrafficToolConst.ConvertibleXB2[aSex, i];
                            tResult.y = gTrafficToolConst.ConvertibleYB2[aSex, i];
                            break;
                        case 4:
                            tResult.x = gTrafficToolConst.ConvertibleXB3[aSex, i];
                            tResult.y = gTrafficToolConst.ConvertibleYB3[aSex, i];
                            break;
                    }

                    break;
                case E_TrafficKind.Yacht:
                    switch (aPoseKind)
                    {
                        case 2:
                            tResult.x = gTrafficToolConst.YachtXB[aSex, i];
                            tResult.y = gTrafficToolConst.YachtYB[aSex, i];
                            break;
                        case 3:
                            tResult.x = gTrafficToolConst.YachtXB2[aSex, i];
                            tResult.y = gTrafficToolConst.YachtYB2[aSex, i];
                            break;
                        case 4:
                            tResult.x = gTrafficToolConst.YachtXB3[aSex, i];
                            tResult.y = gTrafficToolConst.YachtYB3[aSex, i];
                            break;
                    }

                    break;
                case E_TrafficKind.UFO:
                    tResult.x = gTrafficToolConst.UFOX[aSex, i];
                    tResult.y = gTrafficToolConst.UFOY[aSex, i];
                    break;
                case E_TrafficKind.Robot:
                    tResult.x = gTrafficToolConst.RobotX[aSex, i];
                    tResult.y = gTrafficToolConst.RobotY[aSex, i];
                    break;
                case E_TrafficKind.LifeBoat:
                    tResult.x = gTrafficToolConst.LifeBoatX[aSex, i];
                    tResult.y = gTrafficToolConst.LifeBoatY[aSex, i];
                    break;
                case E_TrafficKind.Submarine:
                    tResult.x = gTrafficToolConst.SubmarineX[aSex, i];
                    tResult.y = gTrafficToolConst.SubmarineY[aSex, i];
                    break;
                case E_TrafficKind.LandingCraft:
                    tResult.x = gTrafficToolConst.LandingCraftX[aSex, i];
                    tResult.y = gTrafficToolConst.LandingCraftY[aSex, i];
                    break;
            }
            return tResult;
        }

        /// <summary>
        /// 人物乘坐交通工具時移動座標
        /// </summary>
        /// <param name="aSex"> 性別</param>
        /// <param name="aRj"> 姿勢</param>
        /// <param name="aPoseKind"> 交通工具動作</param>
        /// <param name="aTrafficKind"> 交通工具種類</param>
        /// <param name="aShowX"> X座標</param>
        /// <param name="aShowY"> Y座標</param>
        /// <returns></returns>
        public static TPoint SetTrafficPositon(byte aSex, byte aRj, byte aPoseKind, E_TrafficKind aTrafficKind, int aShowX, int aShowY)
        {
            int wCoordinateX = 0;
            int wCoordinateY = 0;
            TPoint pnRetVal;
            pnRetVal = new TPoint();
            switch (aPoseKind)
            {
                case 1:
                    pnRetVal = FindTrafficXYBiasFront(aSex, aRj, aTrafficKind);
                    break;
                case 2:
                case 3:
                case 4:
                    pnRetVal = FindTrafficXYBiasBack(aSex, aRj, aTrafficKind, aPoseKind);
                    break;
            }
            wCoordinateX = aShowX + pnRetVal.x;
            wCoordinateY = aShowY + pnRetVal.y;
            pnRetVal.x = wCoordinateX;
            pnRetVal.y = wCoordinateY;
            return pnRetVal;
        }
        #endregion

        /// <summary>
        /// 取得交通工具最大耐久值
        /// </summary>
        /// <param name="wItemID"></param>
        /// <returns></returns>
        public static int GetTrafficDurable(ushort wItemID)
        {
            if (wItemID <= 0 || DataMgrs.ItemData == null)
            { return 0; }
            byte byLv = DataMgrs.ItemData.GetLevel(wItemID);
            int iDurable = 1800 * Mathf.CeilToInt(Mathf.Pow(byLv, 1.3f));
            return iDurable;
        }

        // <summary>
        // 判斷該區塊障礙是否為該行動路線能通過的(一次一)
        // </summary>
        // <param name="eTrafficKind"></param>
        // <param name="eChk"></param>
        public static bool CheckBlockPass(E_TrafficWay eTrafWay, E_Block eChk)
        {
            if (FCheckBlockMap == null)
            {
                FCheckBlockMap = new Dictionary<E_TrafficWay, ArrayList>();
                FCheckBlockMap.Add(E_TrafficWay.None, FWayNoneAllow);
                FCheckBlockMap.Add(E_TrafficWay.Land, FWayLandAllow);
                FCheckBlockMap.Add(E_TrafficWay.Sea, FWaySeaAllow);
                FCheckBlockMap.Add(E_TrafficWay.Sky, FWaySkyAllow);
            }

            return (FCheckBlockMap[eTrafWay].Contains(eChk));
        }

        public static ArrayList GetBlockPassList(E_TrafficWay eTrafWay)
        {
            ArrayList lstResult = null;
            if (FCheckBlockMap == null)
                CheckBlockPass(E_TrafficWay.None, E_Block.None);
            bool bResult = FCheckBlockMap.TryGetValue(eTrafWay, out lstResult);

            return lstResult;
        }

        // <summary>
        // 由區塊座標轉為圖層座標 (true:中心點/p:左上點)
        // </summary>
        // <param name="fBlockX"> </param>
        // <param name="fBlockY"> </param>
        public static Vector3 BlockToMapPos(float fBlockX, float fBlockY, bool bUseCenter = true)
        {
            float fRatio = 10f;
            if (!bUseCenter)
                fRatio = 0;

            int iBlkX = Mathf.FloorToInt(fBlockX);
            int iBlkY = Mathf.FloorToInt(fBlockY);

            return new Vector3(Mathf.FloorToInt(iBlkX * 20) - fRatio, -(Mathf.FloorToInt(iBlkY * 20) - fRatio));
        }

        public static Vector3 BlockToMapPos(Vector3 v3Block, bool bUseCenter = true)
        {
            return BlockToMapPos(v3Block.x, v3Block.y, bUseCenter);
        }

        // <summary>
        // 由圖層座標轉為區塊座標 (以區塊座標回傳 非像素)
        // </summary>
        // <param name="fMapX"> </param>
        // <param name="fMapY"> </param>
        public static Vector3 MapToBlockPos(float fMapX, float fMapY)
        {
            if (fMapY < 0) fMapY *= -1;
            Vector3 v3Map = new Vector3(Mathf.CeilToInt(fMapX / 20f),
                Mathf.CeilToInt(fMapY / 20f));
            return v3Map;
        }

        public static Vector3 MapToBlockPos(Vector3 v3MapPos)
        {
            return MapToBlockPos(v3MapPos.x, v3MapPos.y);
        }

        public static Vector3 MapToBlockMap(float fMapX, float fMapY)
        {
            Vector3 v3Block = MapToBlockPos(fMapX, fMapY);
            return BlockToMapPos(v3Block.x, v3Block.y, true);
        }

        public static Vector3 MapToBlockMap(Vector3 v3MapPos)
        {
            return MapToBlockMap(v3MapPos.x, v3MapPos.y);
        }

        #region iTween
        public static void ValueToWithItween<T>(T from, T to, float speed, GameObject target)
        {
            Hashtable values = new Hashtable();
            values.Add("from", from);
            values.Add("to", to);
            values.Add("easetype", iTween.EaseType.linear);
            values.Add("speed", speed);

            values.Add("onstart", "OniTweenStart");
            values.Add("onupdate", "OniTweenUpdate");
            values.Add("oncomplete", "OniTweenComplete");

            values.Add("ignoretimescale", true);

            iTween.ValueTo(target, values);
        }

        public static void MovePathWithItween(Vector3[] path, float speed, string strStratCallBack, string strOnUpdateCallBack, string strFinishCallBack, GameObject target)
        {
            Hashtable values = new Hashtable();
            values.Add("path", path);
            values.Add("movetopath", false);
            values.Add("islocal", true);
            values.Add("easetype", iTween.EaseType.linear);
            values.Add("speed", speed);


            if (!string.IsNullOrEmpty(strStratCallBack))
                values.Add("onstart", strStratCallBack);

            if (!string.IsNullOrEmpty(strOnUpdateCallBack))
                values.Add("onupdate", strOnUpdateCallBack);

            if (!string.IsNullOrEmpty(strFinishCallBack))
                values.Add("oncomplete", strFinishCallBack);

            values.Add("ignoretimescale", true);

            iTween.MoveTo(target, values);
        }

        public static float GetiTweenCurveSpeedRationV3(Vector3[] path)
        {
            float fPathLength = iTween.PathLength(path);              //path總長度
            float fDirectDistance = Vector3.Distance(path[0], path[path.Length - 1]) / 2; //起點到終點直線距離

            if (fDirectDistance < 1)
                return 1;

            float fItweenRatio = fPathLength / fDirectDistance;         //算出iTween移動速度的比率

            return fItweenRatio;
        }
        #endregion

        /// <summary>
		/// 判斷輸入字串中是否存在某些禁止字串
		/// </summary>
		/// <param name="AryStr">禁止字串陣列</param>
		/// <param name="strCheck">待檢查字串</param>
		/// <param name="bFullEqual">「完全相等」or「部份相符」</param>
		/// <returns>true:表示輸入字串包含禁止之字, false:表示輸入字串合法</returns>
        private static bool CheckStrInArray(string[] AryStr, string strCheck, bool bFullEqual = true)
        {
            strCheck = strCheck.Trim();     //去除左右空白

            bool bCheckResult = false;
            
            //完全相符
            if (bFullEqual)
            {
                for (int i = 0; i < AryStr.Length; ++i)
                {
                    if (string.Equals(strCheck, AryStr[i], StringComparison.OrdinalIgnoreCase))
                    {
                        bCheckResult = true;
                        break;
                    }
                }
            }
            
            //部份相符
            else
            {
                string pnStrTemp;
                for (int i = 0; i < AryStr.Length; ++i)
                {
                    pnStrTemp = AryStr[i];
                    if (!string.IsNullOrEmpty(pnStrTemp))
                    {
                        if (strCheck.IndexOf(pnStrTemp) >= 0)
                        {
                            bCheckResult = true;
                            break;
                        }
                    }
                }
            }
            return bCheckResult;
        }

        /// <summary>
        /// 檢查無效的技能
        /// </summary>
        public static ushort[] CheckInvalidSkillAry = new ushort[501];
        public static ushort CheckInvalidSkillCount = 0;
        public static void CheckInvalidSkillAndShow(int iElement, ushort[] AttrList)
        {
            CheckInvalidSkillAry.Initialize();
            CheckInvalidSkillCount = 0;
            ushort wSkillID = 0, wAttrValue = 0;
            COneSkillData cOne = new COneSkillData();

            Cplayer InPlayer = WL.InGamePlayer;
            if (InPlayer == null)
                return;

            if (iElement <= 0 || iElement > 4)
            {
                return;
            }

            if (AttrList.Length < 6)
            {
                return;
            }

            for (int i = 0; i < 6; i++)
            {
                wSkillID = gSkillConst.SkillTreeData[iElement, i, 0];
                cOne = DataMgrs.SkillData.FindOne(wSkillID);

                if (cOne.ID == 0)
                {
                    continue;
                }
                
                if (cOne.Key == 0)
                {
                    continue;
                }

                if (InPlayer.Skill[cOne.Key].Lv == 0)
                {
                    continue;
                }
                for (int j = 1; j < 6; j++)
                {
                    wAttrValue = gSkillConst.SkillTreeData[iElement, i, j];
                    if (wAttrValue == 0)
                    {
                        continue;
                    }
                    if (AttrList[j] < wAttrValue)
                    {
                        break;
                    }
                }
            }

        }
        /// <summary>
        /// 判斷不雅字串是否是有效的字串(合法性係數低)
        /// 只比對不雅用語, 不比對黑名單用語
        /// Check In 1, Check White Table可接受susbstring
        /// </summary>
        /// <param name="strCheck"></param>
        /// <returns>true: 可使用, false: 禁用</returns>
        public static bool IsValidStr(string strCheck)
        {
            if (String.IsNullOrEmpty(strCheck)) return true;

            bool bCheckResult = CheckStrInArray(gString.Str_50063, strCheck, false);

            if (!bCheckResult)  //false表示沒有出現過不雅字
                bCheckResult = CheckStrInArray(gString.Str_50052, strCheck, true);

            if (!bCheckResult)
                bCheckResult = CheckStrInArray(gString.Str_70006, strCheck, true);

            return !bCheckResult;
        }

        /// <summary>
        /// 判斷不雅字串是否是有效的字串(合法性係數高)
        /// Check In 1
        /// </summary>
        /// <param name="strCheck"></param>
        /// <returns>true: 可使用, false: 禁用</returns>
        public static bool IsValidStr2(string strCheck)
        {
            if (String.IsNullOrEmpty(strCheck)) return true;

            return !CheckStrInArray(gString.Str_70006, strCheck, true);
        }

        // <summary>
        // 判斷角色,氏族,隊伍名稱中的不雅字
        // </summary>
        // <param name="strCheck"></param>
        // <returns></returns>
        public static bool IsTalkValidStr(string strCheck)
        {
            return !(CheckStrInArray(gString.Str_50062, strCheck, false));
        }

        public static ushort CheckNewSkill(ushort wSkillID)
        {
            switch (wSkillID)
            {
                case 12049:
                case 12051:
                case 12053:
                case 11075:
                case 11076:
                case 11077:
                case 11078:
                case 15038:
                case 15039:
                case 15040:
                case 15041:
                case 11182:
                case 11183:
                case 12036:
				case 15060:
                    return 15003;
                default:
                    return wSkillID;
            }
        }

        // <summary>
        // 判斷是否為一頁的技能
        // </summary>
        // <param name="iSkillID"></param>
        // <returns></returns>
        public static bool isFirstSkill(int iSkillID)
        {
            bool bRet = false;
            if (iSkillID == 15041 || iSkillID == 12036 ||
                iSkillID == 11075 || iSkillID == 15040 ||
                iSkillID == 12053 || iSkillID == 15038 ||
                iSkillID == 11076 || iSkillID == 12051 ||
                iSkillID == 12049 || iSkillID == 11078 ||
                iSkillID == 11077 || iSkillID == 15039 ||
				iSkillID == 15060 || iSkillID == 11182 || iSkillID == 11183)
            {
                bRet = true;
            }
            return bRet;
        }

        // <summary>
        // 依角色的性別及髮型取得初始裝備Index
        // </summary>
        // <param name="bSex"> </param>
        // <param name="bHeadStyle"> </param>
        //裝備Index對應gRoleConst.InitialEquip
        public static int GetInitialEquipIdx(byte bSex, byte bHeadStyle)
        {
            switch ((RoleSex)bSex)
            {
                case RoleSex.Role_Boy:
                    switch (bHeadStyle)
                    {
                        case 0:
                            return (int)E_InitialEquipIndex.Boy_BadHair;

                        default:
                            return (int)E_InitialEquipIndex.Boy_Hair;
                    }
                case RoleSex.Role_Girl:
                    switch (bHeadStyle)
                    {
                        case 0:
                            return (int)E_InitialEquipIndex.Girl_Hair1;

                        case 1:
                            return (int)E_InitialEquipIndex.Girl_Hair2;
                    }
                    break;
                case RoleSex.Role_Man:
                    switch (bHeadStyle)
                    {
                        case 0:
                            return (int)E_InitialEquipIndex.Man_ExtraLongHair;

                        case 1:
                            return (int)E_InitialEquipIndex.Man_RoundHair;

                        case 2:
                            return (int)E_InitialEquipIndex.Man_ThinHair;

                        case 3:
                            return (int)E_InitialEquipIndex.Man_SideShortHair;
                    }
                    break;
                case RoleSex.Role_Woman:
                    switch (bHeadStyle)
                    {
                        case 0:
                            return (int)E_InitialEquipIndex.Woman_LongHair;

                        case 1:
                            return (int)E_InitialEquipIndex.Woman_WaveHair;

                        case 2:
                            return (int)E_InitialEquipIndex.Woman_ThinHair;

                        case 3:
                            return (int)E_InitialEquipIndex.Woman_Bow;

                        case 4:
                            return (int)E_InitialEquipIndex.Woman_BadWomenHair;

                        case 5:
                            return (int)E_InitialEquipIndex.Woman_ThreeHair;

                        case 6:
                            return (int)E_InitialEquipIndex.Woman_OneLongHair;

                        case 7:
                            return (int)E_InitialEquipIndex.Woman_BigBow;
                    }
                    break;
            }
            return 0;
        }

        // <summary>
        // 依部位,性別及髮型取得ID
        // </summary>
        // <param name="bSex"></param>
        // <param name="bHeadStyle"></param>
        // <returns></returns>
        public static ushort GetInintialEquip(byte byShowPart, byte bSex, byte bHeadStyle)
        {

            if (byShowPart > 6)
            {
                return 0;
            }
            int iEquipIdx = GetInitialEquipIdx(bSex, bHeadStyle);
            return gRoleConst.InitialEquip[iEquipIdx, (int)byShowPart];
        }

        // <summary>
        // 檢查特定武器類型可否發動此技能
        // </summary>
        // <param name="eWeaponKind"></param>
        // <param name="wSkillID"></param>
        // <returns></returns>
        public static bool CheckSpecSkill(E_WeaponKind eWeaponKind, ushort wSkillID)
        {
            ushort ushtValue = CheckNewSkill(wSkillID);
            if (ushtValue == 15003)
            {
                ushort wLeftWeaponID = GetInintialEquip(2, WL.InGamePlayer.Sex, WL.InGamePlayer.HeadStyle);
                if (wLeftWeaponID != WL.InGamePlayer.Equip[2].ID)
                {
                    return false;
                }
            }

            CH_TMotionInfo_RunTime pnInfo = DataMgrs.MotionData.FindOneData(wSkillID);
            if (pnInfo.WeaponKind == null)
            {
                return false;
            }
            
            switch (eWeaponKind)
            {
                case E_WeaponKind.Knife:
                case E_WeaponKind.Sword:
                case E_WeaponKind.Spear:
                case E_WeaponKind.Claw:
                case E_WeaponKind.Axe:
                    if (pnInfo.WeaponKind[(int)E_SkillWeaponTypeIndex.SwordsMan] != 1)
                    {
                        return false;
                    }
                    break;
                case E_WeaponKind.Empty:   //空手歸於棍棒類
                case E_WeaponKind.Fist:
                case E_WeaponKind.Stick:
                    if (pnInfo.WeaponKind[(int)E_SkillWeaponTypeIndex.StickMan] != 1)
                    {
                        return false;
                    }
                    break;
                case E_WeaponKind.Cane:
                case E_WeaponKind.Magic:
                    if (pnInfo.WeaponKind[(int)E_SkillWeaponTypeIndex.MagicMan] != 1)
                    {
                        return false;
                    }
                    break;
                case E_WeaponKind.Bow:
                    if (pnInfo.WeaponKind[(int)E_SkillWeaponTypeIndex.BowMan] != 1)
                    {
                        return false;
                    }
                    break;
                case E_WeaponKind.Gun:
                    if (pnInfo.WeaponKind[(int)E_SkillWeaponTypeIndex.GunMan] != 1)
                    {
                        return false;
                    }
                    break;
            }
            return true;
        }

        // <summary>
        // 判斷該專精ID是否等於六大魔法專精
        // </summary>
        // <param name="aEle"></param>
        // <returns></returns>
        public static bool IsMagicSparDbSet(int aEle)
        {
            bool bIsMgDb = false;

            if (aEle >= 7 && aEle <= 12)
            {
                bIsMgDb = true;
            }
            return bIsMgDb;
        }

        // <summary>
        // 判斷專精是否符合職業
        // </summary>
        // <param name="aEle"></param>
        // <param name="aJob"></param>
        // <returns></returns>
        public static bool IsSetEquipMatchCareer(int aEle, Game.Type.E_CareerType aJob)
        {
            bool bIsMatch = false;

            switch (aJob)
            {
                case E_CareerType.Asn:
                    if (aEle == 7)
                    {
                        bIsMatch = true;
                    }
                    break;
                case E_CareerType.Samurai:
                    if (aEle == 8)
                    {
                        bIsMatch = true;
                    }
                    break;
                case E_CareerType.Knight:
                    if (aEle == 9)
                    {
                        bIsMatch = true;
                    }
                    break;
                case E_CareerType.Sage:
                    if (aEle == 10)
                    {
                        bIsMatch = true;
                    }
                    break;
                case E_CareerType.Clergyman:
                    if (aEle == 11)
                    {
                        bIsMatch = true;
                    }
                    break;
                case E_CareerType.Prophet:
                    if (aEle == 12)
                    {
                        bIsMatch = true;
                    }
                    break;
            }
            return bIsMatch;
        }


        // <summary>
        // 是否為艾琳NPC
        // </summary>
        // <param name="uID"></param>
        // <returns></returns>
        public static bool IsNpcElin(ushort uID)
        {
            bool bRetVal = false;
            if (uID == 14230)
            {
                bRetVal = true;
            }
            return bRetVal;
        }

        // <summary>
        // 是否為新艾琳NPC
        // </summary>
        // <param name="uID"></param>
        // <returns></returns>
        public static bool IsNewNpcElin(ushort uID)
        {
            bool bRetVal = false;
            if (uID == 31029)
            {
                bRetVal = true;
            }
            return bRetVal;
        }

        public static int GetMaxExp(int iDegree = 0)
        {
            int iVal = 656110389;
            if (iDegree > 0)
            {
                iVal = 1995558935;
            }
            return iVal;
        }
        // <summary>
        // 依武器類型返回普通攻擊ID
        // </summary>
        // <param name="byWeaponKind"></param>
        // <returns></returns>
        public static ushort GetNormalSkill(byte byWeaponKind, byte byHumKind)
        {
            switch ((E_WeaponKind)byWeaponKind)
            {
                case E_WeaponKind.Empty:
                    return 10001;
                case E_WeaponKind.Knife:
                case E_WeaponKind.Sword:
                case E_WeaponKind.Claw:
                case E_WeaponKind.Axe:
                    return 10002;
                case E_WeaponKind.Fist:
                case E_WeaponKind.Stick:
                    return 10003;
                case E_WeaponKind.Cane:
                case E_WeaponKind.Magic:
                    return 10004;
                case E_WeaponKind.Bow:
                    if (byHumKind == (byte)E_HumKind.Man)
                    {
                        return 10019;
                    }
                    if (byHumKind == (byte)E_HumKind.Woman)
                    {
                        return 10020;
                    }
                    return 0;
                case E_WeaponKind.Gun:
                    if (byHumKind == (byte)E_HumKind.Man)
                    {
                        return 10007;
                    }
                    if (byHumKind == (byte)E_HumKind.Woman)
                    {
                        return 10018;
                    }
                    return 0;
                case E_WeaponKind.Bazooka:
                    if (byHumKind == (byte)E_HumKind.Man)
                    {
                        return 10026;
                    }
                    if (byHumKind == (byte)E_HumKind.Woman)
                    {
                        return 10027;
                    }
                    return 0;
                case E_WeaponKind.Spear:
                    return 10005;
                default:
                    return 0;
            }
        }

        // <summary>
        // 判斷是否為儲物櫃的場景號碼
        // </summary>
        // <param name="uSceneNum"></param>
        // <returns></returns>
        public static bool IsFurSysSceneNum(ushort uSceneNum)
        {
            if (uSceneNum < 63501 || uSceneNum > 65500)
            {
                return false;
            }

            return true;

        }

        // <summary>
        // 判斷是否為儲物櫃一般層數
        // </summary>
        // <param name="aFloorIdx"></param>
        // <returns></returns>
        public static bool IsFurNormalFloor(int aFloorIdx)
        {
            bool bRetVal = false;
            if (aFloorIdx >= 0 && aFloorIdx <= 1)
            {
                bRetVal = true;
            }
            return bRetVal;
        }
        // <summary>
        // 判斷儲物櫃特殊層數
        // </summary>
        // <param name="iFloorIdx"></param>
        // <returns></returns>
        public static ushort IsFurSpecFloor(int iFloorIdx)
        {
            ushort uRetVal = 0;
            switch (iFloorIdx)
            {
                case 2:
                    uRetVal = 10081;
                    break;
                case 3:
                    uRetVal = 10083;
                    break;
                case 4:
                    uRetVal = 10084;
                    break;
            }
            return uRetVal;
        }

        // <summary>
        // 有限制瞬間移動場景
        // </summary>
        // <param name="wSceneID"></param>
        // <returns></returns>
        public static bool IsSpecTransRestrainScene(ushort wSceneID)
        {
            bool result = true;

            if (IsGPSRestrainScene(wSceneID))
            {
                return result;
            }

            if (IsFurSysSceneNum(wSceneID))
            {
                return result;
            }

            if ((DataMgrs.SceneData.FindLimitType(wSceneID) & 4) != 0)
            {
                return result;
            }

            if (IsTreasureScene(wSceneID))
            {
                return result;
            }
            
            if (IsTreasureScene2(wSceneID))
            {
                return result;
            }

            if (IsTowerSceneNum(wSceneID))
            {
                return result;
            }

            if (WL.GameManager != null && WL.GameManager.CastleManage != null && WL.GameManager.CastleManage.IsInOrgAllScene(wSceneID))
            {
                return result;
            }


            if (IsQGameScene(wSceneID))
            {
                return result;
            }

            result = false;
            return result;
        }

        // <summary>
        // 判斷是否為尋寶戰鬥場景
        // </summary>
        // <param name="uSceneNum"></param>
        // <returns></returns>
        public static bool IsTreasureScene(ushort uSceneNum)
        {
            if (uSceneNum >= 10073 && uSceneNum <= 10078)
            {
                return true;
            }
            return false;
        }

        // <summary>
        // 紅魔女夜舞場景
        // </summary>
        // <param name="uSceneNum"></param>
        // <returns></returns>
        public static bool IsTreasureScene2(ushort uSceneNum)
        {
            if (uSceneNum == 13030)
            {
                return true;
            }
            return false;
        }

        // <summary>
        // 判斷是否為神秘塔場景
        // </summary>
        // <param name="uSceneNum"></param>
        // <returns></returns>
        public static bool IsTowerSceneNum(ushort uSceneNum)
        {
            if (uSceneNum >= 10041 && uSceneNum <= 10052  //幻彩塔
                || uSceneNum >= 10054 && uSceneNum <= 10056     //超新星彡上
                || uSceneNum >= 10104 && uSceneNum <= 10108)    //龍彡之試煉塔
            {
                return true;
            }
            return false;
        }

        // <summary>
        // 判斷是否為Q版遊戲場景
        // </summary>
        // <param name="uSceneNum"></param>
        // <returns></returns>
        public static bool IsQGameScene(ushort uSceneNum)
        {
            if (uSceneNum == 10079 ||
                uSceneNum == 10095)
            {
                return true;
            }

            return false;
        }

        // <summary>
        // 判斷是否為GPS傳送限制場景
        // <summary>
        // <param name="uSceneNum"></param>
        // <returns></returns>
        public static bool IsGPSRestrainScene(ushort uSceneNum)
        {
            if (uSceneNum == 10009 || uSceneNum == 10004 || uSceneNum == 12064)
            {
                return true;
            }

            return false;
        }

        // <summary>
        // 漂流者島scene判定
        // </summary>
        // <param name="scn"></param>
        // <returns></returns>
        public static bool IsDrifterScene(ushort uSceneNum)
        {
            if (uSceneNum == 10096 ||
                uSceneNum == 10097 ||
                uSceneNum == 10099 ||
                uSceneNum == 10100 ||
                uSceneNum == 10101 ||
                uSceneNum == 10102 ||
                uSceneNum == 10103)
            {
                return true;
            }

            return false;
        }

        // <summary>
        // 武遊中某部件呈顯圖ID
        // </summary>
        // <param name="player"></param>
        // <param name="i"></param>
        // <returns></returns>
        public static ushort GetEquipShowID(Game.Type.Role.CBasePlayer player, int i)
        {
            ushort wID = 0;
            if (player.Equip[i].Modeling > 0)
            {
                wID = player.Equip[i].Modeling;
            }
            else if (player.Equip[i].Modeling == 0)
            {
                wID = player.Equip[i].ID;
            }

            return wID;
        }

        // <summary>
        // 依照輸入之中心點編號 及對話場景尺寸 回傳編號為X之鄰近格子
        // <summary>
        public static byte GetNearIdx(byte aCenterIdx, byte aMaxRowIdx, byte aMaxColIdx, byte aNearIdx)
        {
            byte byRetVal = 0;
            byte byOrgRowIdx = 0;
            byte byOrgColIdx = 0;

            int iColIdxChg = 0;
            int iRowIdxChg = 0;

            if (aNearIdx < 1 || aNearIdx > 9)
            {
                return byRetVal;
            }
            // 處理中心點 可直接傳回編號
            if (aNearIdx == 5)
            {
                byRetVal = aCenterIdx;
                return byRetVal;
            }
            byOrgRowIdx = (byte)((aCenterIdx - 1) / 5 + 1);
            byOrgColIdx = (byte)(aCenterIdx - (byOrgRowIdx - 1) * 5);
            // 原始編號有誤 直接傳回無
            if (byOrgRowIdx < 1 || byOrgRowIdx > aMaxRowIdx)
            {
                return byRetVal;
            }
            // 原始編號有誤 直接傳回無
            if (byOrgColIdx < 1 || byOrgColIdx > aMaxColIdx)
            {
                return byRetVal;
            }

            switch (aNearIdx)
            {
                // 左上
                case 1:     
                    iColIdxChg = -1;
                    iRowIdxChg = -1;
                    break;
                // 中上
                case 2:     
                    iColIdxChg = 0;
                    iRowIdxChg = -1;
                    break;
                // 右上
                case 3:     
                    iColIdxChg = 1;
                    iRowIdxChg = -1;
                    break;
                // 左中
                case 4:     
                    iColIdxChg = -1;
                    iRowIdxChg = 0;
                    break;
                // 中點
                case 5:     
                    byRetVal = aCenterIdx;
                    return byRetVal;
                // 右中
                case 6:     
                    iColIdxChg = 1;
                    iRowIdxChg = 0;
                    break;
                // 左下
                case 7:     
                    iColIdxChg = -1;
                    iRowIdxChg = 1;
                    break;
                // 中下
                case 8:     
                    iColIdxChg = 0;
                    iRowIdxChg = 1;
                    break;
                // 右下
                case 9:     
                    iColIdxChg = 1;
                    iRowIdxChg = 1;
                    break;
            }

            // 檢查橫排超出活動範圍
            if (byOrgColIdx + iColIdxChg < 1 || byOrgColIdx + iColIdxChg > aMaxColIdx)
            {
                return byRetVal;
            }
            // 檢查直排超出活動範圍
            if (byOrgRowIdx + iRowIdxChg < 1 || byOrgRowIdx + iRowIdxChg > aMaxRowIdx)
            {
                return byRetVal;
            }

            byRetVal = (byte)((byOrgRowIdx + iRowIdxChg - 1) * 5 + (byOrgColIdx + iColIdxChg));

            return byRetVal;
        }

        // <summary>
        // 由主角導師編號轉換為性別及髮型
        // </summary>
        // <param name="byMasterID"></param>
        // <param name="bySex"></param>
        // <param name="byHeadStyle"></param>
        // <returns></returns>
        public static byte GetSexAndHeadStyle(byte byMasterID, ref byte bySex, ref byte byHeadStyle)
        {
            switch (byMasterID)
            {
                case 1:
                    bySex = 2;
                    byHeadStyle = 0;
                    break;

                case 2:
                    bySex = 2;
                    byHeadStyle = 1;
                    break;

                case 3:
                    bySex = 1;
                    byHeadStyle = 0;
                    break;

                case 4:
                    bySex = 4;
                    byHeadStyle = 2;
                    break;

                case 5:
                    bySex = 4;
                    byHeadStyle = 1;
                    break;

                case 6:
                    bySex = 3;
                    byHeadStyle = 0;
                    break;

                case 7:
                    bySex = 3;
                    byHeadStyle = 1;
                    break;

                case 8:
                    bySex = 4;
                    byHeadStyle = 4;
                    break;

                case 9:
                    bySex = 4;
                    byHeadStyle = 5;
                    break;

                case 10:
                    bySex = 4;
                    byHeadStyle = 0;
                    break;

                case 11:
                    bySex = 4;
                    byHeadStyle = 6;
                    break;

                case 12:
                    bySex = 3;
                    byHeadStyle = 2;
                    break;

                case 13:
                    bySex = 4;
                    byHeadStyle = 3;
                    break;
            }
            return 255;
        }


        // <summary>
        // 判斷是否無法跨場景的場景
        // </summary>
        // <param name="wSceneNum"></param>
        // <returns></returns>
        public static bool IsCantTransMoveScene(ushort wSceneNum)
        {
            switch (wSceneNum)
            {
                case 13030:
                case 13224:
                    return true;

                default:
                    return false;
            }
        }
        //人物寫真變色調色
        public static void ChangeMaterialColor(UISprite targetSprite, E_ColorRegion eColorRegion, string strValue)
        {
            if (targetSprite == null)
            {
                return;
            }

            if (targetSprite.atlas == null)
            {
                return;
            }

            if (targetSprite.atlas.spriteMaterial == null)
            {
                return;
            }

            Vector3 v3Value = ProcessDataValueToColor(strValue);
            string strColorType = string.Empty;
            switch (eColorRegion)
            {
                case E_ColorRegion.Skin: strColorType = "_SkinColor"; break;
                case E_ColorRegion.Hair: strColorType = "_HairColor"; break;
                case E_ColorRegion.Clothes: strColorType = "_ClothesColor"; break;
                case E_ColorRegion.Eye: strColorType = "_EyeColor"; break;
            }

            if (string.IsNullOrEmpty(strColorType))
            { return; }

            try
            {
                targetSprite.atlas.spriteMaterial.SetFloat(strColorType + "R", v3Value.x);
                targetSprite.atlas.spriteMaterial.SetFloat(strColorType + "G", v3Value.y);
                targetSprite.atlas.spriteMaterial.SetFloat(strColorType + "B", v3Value.z);

                bool Vis = targetSprite.gameObject.activeSelf;
                g_Func.SetGOActive(targetSprite.gameObject, false);
                g_Func.SetGOActive(targetSprite.gameObject, Vis);
            }
            catch (System.Exception ex)
            {
                UnityEngine.Debug.LogWarning(ex.Message + " : " + ex.StackTrace);
            }
        }

        //把伺服器換傳來的string數值，轉換htmlcolor
        public static Vector3 ProcessDataValueToColor(string strValue)
        {
            if (strValue.Length != 3)
                return Vector3.zero;

            string strR = strValue.Substring(0, 1);
            string strG = strValue.Substring(1, 1);
            string strB = strValue.Substring(2, 1);

            float fR = ((float.Parse(strR) * 25) - 100) / 255f;
            float fG = ((float.Parse(strG) * 25) - 100) / 255f;
            float fB = ((float.Parse(strB) * 25) - 100) / 255f;
            return new Vector3(fR, fG, fB);
        }

        public static UIAtlas SetShowInfoHeadPic(UISprite headPic, rPallet playerPallet, bool bNeedDuplicate)
        {
            if (headPic == null ||
                headPic.atlas == null ||
                headPic.atlas.spriteMaterial == null)
            { return null; }

            string skin = playerPallet.DermaColorA.ToString() + playerPallet.DermaColorB + playerPallet.DermaColorC;
            string eye = playerPallet._Orna1ColorA.ToString() + playerPallet._Orna1ColorB + playerPallet._Orna1ColorC;
            string hair = playerPallet.HairColorA.ToString() + playerPallet.HairColorB + playerPallet.HairColorC;

            UIAtlas pnAtlas = null;
            if (bNeedDuplicate)
            {
                pnAtlas = CDupFunc.DuplicateAtlasAndMat(headPic);
            }

            ChangeMaterialColor(headPic, E_ColorRegion.Skin, skin);
            ChangeMaterialColor(headPic, E_ColorRegion.Eye, eye);
            ChangeMaterialColor(headPic, E_ColorRegion.Hair, hair);
            return pnAtlas;
        }

        public static bool CheckPosIsFar(Vector2 v2DestPos, Vector2 v2SrcPos)
        {
            bool bIsFar = false;

            float fDiffx = Mathf.Abs(v2DestPos.x - v2SrcPos.x);
            float fDiffy = Mathf.Abs(v2DestPos.y - v2SrcPos.y);
            if (fDiffx > 170f || fDiffy > 170f)
            {
                WL.GameManager.FlyMsgManager.AddMsg("距離太遠");
                bIsFar = true;
            }

            return bIsFar;
        }


        // <summary>
        // 依照中文個數設定字串需添加的空白
        // </summary>
        // <param name="str"> 輸入的字串</param>
        // <param name="strRet"> 輸出由中文補空格後的字串</param>
        public static string ClipFixedWordNum(ref string str, byte byCharNum)
        {
            int i, j;
            string strRet = string.Empty;
            int length = GTransWordsFunc.GetLength(str);
            if (length <= byCharNum)
            {
                strRet = str;
                str = string.Empty;
                return strRet + '\n';
            }
            else
            {
                i = 0;
                j = 0;
                strRet = string.Empty;
                char[] aryChars = str.ToCharArray();
                while (i < str.Length)
                {
                    if (System.Text.Encoding.UTF8.GetBytes(aryChars, i, 1).Length == 1)//如果是單位元計算
                    {
                        j += 1;
                        strRet += str[i];
                        i++;
                        if (j == byCharNum)
                        {
                            str = str.Remove(0, i);
                            return strRet + '\n';
                        }
                    }
                    else//如果是雙位元計算
                    {
                        if (j + 2 > byCharNum)
                        {
                            str = str.Remove(0, i);
                            return strRet + '\n';
                        }
                        else
                        {
                            j += 2;
                            strRet += str[i];
                            i++;
                        }
                    }
                }
                return strRet + '\n';
            }
        }

        // <summary>
        // 判斷是否為潛艇類道具
        // </summary>
        // <param name="wItemID"></param>
        // <returns></returns>
        public static E_TransmiKind IsTransmiTool(ushort wID)
        {
            switch (wID)
            {
                case 48013:
                case 48031:
                    return E_TransmiKind.UFO;

                case 48017:
                case 48033:
                    return E_TransmiKind.Submarine;

                case 48018:
                case 48034:
                    return E_TransmiKind.LandingCraft;


            }
            return E_TransmiKind.None;
        }

        // <summary>
        // 判斷是否可傳送
        // </summary>
        public static bool CanDoTransmi()
        {
            if ((WL.InGamePlayer.Traffic != null)
            && (WL.InGamePlayer.Traffic.ThingIdx > 0 && WL.InGamePlayer.Traffic.ThingIdx <= 50))
            {
                int iThingDu = 1800 * UnityEngine.Mathf.CeilToInt(UnityEngine.Mathf.Pow(DataMgrs.ItemData.GetLevel(WL.InGamePlayer.TrafficID), 1.3f));
                int iDur = iThingDu - WL.InGamePlayer.Thing[WL.InGamePlayer.Traffic.ThingIdx].Durable;
                if ((WL.InGamePlayer.Thing[WL.InGamePlayer.Traffic.ThingIdx].Firing + iDur) <= 500)
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// 判斷是否為水場景
        /// </summary>
        /// <returns></returns>
        public static bool IsInWaterScene()
        {
            if (DataMgrs.SceneData.GetLandType(WL.InGamePlayer.SceneNum) == E_LandType.InWater)
            {
                return true;
            }

            return false;
        }

        // <summary>
        // 過濾對話字串中的敏感字
        // </summary>
        // <param name="word"> 要過濾的字條</param>
        // <returns></returns>
        public static string SubChinaTalkStr(string Str)
        {
            int length = 0;
            string strTemp = "";
            System.Text.StringBuilder sbTemp = new System.Text.StringBuilder();
            strTemp = Str;
            Str = Str.Trim();
            if (string.IsNullOrEmpty(Str))
            {
                return strTemp;
            }

            for (int i = 0; i <= gString.Str_70006.GetUpperBound(0); i++)
            {
                if (!string.IsNullOrEmpty(gString.Str_70006[i])
                 && Str.Contains(gString.Str_70006[i]))
                {
                    sbTemp.Remove(0, sbTemp.Length);
                    length = GTransWordsFunc.ToBytes(gString.Str_70006[i]).Length;
                    for (int j = 0; j < length; j++)
                    {
                        sbTemp.Append("*");
                    }
                    Str = Str.Replace(gString.Str_70006[i], sbTemp.ToString());
                }
            }

            strTemp = Str;
            return strTemp;
        }

        public static void SetItemPic(UISprite ItemPic, ushort wItemID)
        {
            SetItemPic(ItemPic, wItemID, Vector3.one);
        }

        public static void SetItemPic(UISprite ItemPic, CThing cthing, Vector3 v3Size)
        {
            if (cthing == null)
            { return; }

            if (ItemPic == null)
            { return; }

            ushort wItemID = cthing.ID;
            if (cthing.Modeling > 0)
            {
                wItemID = cthing.Modeling;
            }

            SetItemPic(ItemPic, wItemID, v3Size);

        }
        public static void SetItemPic(UISprite ItemPic, ushort wItemID, Vector3 v3Size)
        {
            if (ItemPic == null)
            {
                return;
            }
            ushort wItemShowID = DataMgrs.ItemData.GetItemSmallPic(wItemID);

            ItemPic.atlas = WL.GameManager.AtlasManager.GetAtlas_Item(ItemPic, wItemShowID, null);
            ItemPic.spriteName = wItemShowID.ToString();
            ItemPic.MakePixelPerfect();
            if (ItemPic.transform.localScale != v3Size)
            {
                ItemPic.transform.localScale = v3Size;
            }
        }

        ///<summary>十進位轉二進位</summary>
        ///<param name="字串">要轉換的參數</param>        
        private static string DECtoBIN_Trans10to2(byte Value)
        {
            string Bin = "";
            if (Value == 1 || Value == 0)
                Bin = "";
            else
                Bin = DECtoBIN_Trans10to2((byte)(Value / 2));
            Bin = Bin + (Value % 2).ToString();
            return Bin;
        }
        /// <summary>
        /// 8位數的bit
        /// </summary>
        /// <param name="Value"></param>
        /// <returns></returns>
        public static string DECtoBIN(byte Value)
        {
            string Bin = DECtoBIN_Trans10to2(Value);
            int temp = Bin.Length;
            for (int i = 1; i <= (8 - temp); i++)
                Bin = '0' + Bin;
            return Bin;
        }
        // <summary>
        // 判別某伺服器場景是否為春泉之里
        // </summary>
        // <param name="iSceneID"></param>
        // <returns></returns>
        public static bool CheckIsSpringGround(int iSceneID)
        {
            return gDataConst.C_ArySpringIdList.Contains((ushort)iSceneID);
        }

        #region(gGameRuleFunc.MsgSymbol規則引擎)

        private enum E_StringTransKind
        {
            None = 0,
            EffRed,
            EffBold,
            PlaySEB,
            CostPoint,
            PlayerName,
            NewLine,
            CastleOwnerName,
            FacePic,
        }

        private struct RSymbolSetInfo
        {
            internal E_StringTransKind Kind;
            private string[] StartSymbols;
            private string[] EndSymbols;

            internal RSymbolSetInfo(E_StringTransKind eKind, string[] aryStartSymbols, string[] aryEndSymbols)
            { Kind = eKind; StartSymbols = aryStartSymbols; EndSymbols = aryEndSymbols; }

            // <summary>
            // 檢查字串是否含有本規則
            // </summary>
            internal bool CheckStrContainSymbol(string strCheck)
            {
                bool bCheckResult = false;

                // 檢查字串是否含有StartSymbol
                for (int i = 0; i < StartSymbols.Length; ++i)
                {
                    if (strCheck.Contains(StartSymbols[i]))
                    {
                        bCheckResult = true;

                        // 同上 檢查是否有EndSymbols
                        bool bCheckEnd = false;
                        for (int j = 0; j < EndSymbols.Length; ++j)
                        {
                            if (strCheck.Contains(EndSymbols[j]))
                            {
                                bCheckEnd = true;
                                break;
                            }
                        }
                        // 沒出現終結token 配對失敗
                        if (!bCheckEnd)
                            bCheckResult = false;
                        else
                            break;
                    }
                } 
                return bCheckResult;
            }

            internal string TransStrToNew(string strOrig, out rMsgExtraOut rOut)
            {
                rOut = default(rMsgExtraOut);
                string strOutput = strOrig;

                string transRed = "is NOT VALID";
                string transEnd = "is NOT VALID";
                switch (Kind)
                {
                    case E_StringTransKind.EffBold:
                    case E_StringTransKind.CostPoint:
                        transRed = string.Empty;
                        transEnd = string.Empty;
                        break;

                    case E_StringTransKind.EffRed:
                        transRed = "[FF0000]";
                        transEnd = "[-]";
                        break;

                    case E_StringTransKind.NewLine:
                        transRed = "\n";
                        transEnd = string.Empty;
                        break;

                    case E_StringTransKind.PlayerName:
                        if (WL.InGamePlayer != null)
                            transRed = WL.InGamePlayer.Name;
                        else
                            transRed = string.Empty;
                        
                        transEnd = string.Empty;
                        break;

                    case E_StringTransKind.CastleOwnerName:
                        if (WL.GameManager != null && WL.GameManager.CastleManage != null)
                            transRed = WL.GameManager.CastleManage.OwnerOrgName;
                        else
                            transRed = string.Empty;

                        transEnd = string.Empty;
                        break;

                    case E_StringTransKind.PlaySEB:
                    case E_StringTransKind.FacePic:
                        string strDetail = null;
                        string strSep = string.Empty;

                        // 取出指定標記的訊息
                        for (int iToken = 0; iToken < StartSymbols.Length; ++iToken)
                        {
                            int iMatched = -1;
                            int iFind = -1;
                            while (true)
                            {
                                if ((iMatched = strOutput.IndexOf(StartSymbols[iToken])) < 0)
                                    break;
                                if (iFind == iMatched)
                                    break;

                                for (int i = 0; i < EndSymbols.Length; ++i)
                                {
                                    int iFindEnd = strOutput.IndexOf(EndSymbols[i]);
                                    if (iFindEnd >= 0)
                                    {
                                        // 把目標字串轉入暫存, output剩下雜音&訊息
                                        strSep = g_Func.CutStrBeforeKey(ref strOutput, EndSymbols[i]);
                                        // 取出暫存訊息後半
                                        strDetail = g_Func.CutStrAfterKey(ref strSep, StartSymbols[iToken]);
                                        // 把雜音放回output
                                        strOutput = strSep + strOutput;
                                        break;
                                    }
                                }
                                iFind = iMatched;
                            }
                        }

                        // 決定給出的output種類
                        if (!String.IsNullOrEmpty(strDetail))
                        {
                            rOut.Detail = strDetail;
                            switch (Kind)
                            {
                                case E_StringTransKind.PlaySEB:
                                    rOut.Kind = E_MsgSyntaxExtraKind.PlaySEB;
                                    break;

                                case E_StringTransKind.FacePic:
                                    rOut.Kind = E_MsgSyntaxExtraKind.BigFace;
                                    break;

                                default:
#if UNITY_EDITOR
                                    UnityEngine.Debug.LogError("Unknow Extra output Kind!");
#endif
                                    WL.DebugLog.AddErrLog("Unknow Extra output Kind!");
                                    break;
                            }
                        }

                        break;
                }

                // 處理結尾類型tag
                if (!String.Equals(transEnd, "is NOT VALID"))
                {
                    for (int i = 0; i < EndSymbols.Length; ++i)
                        strOutput = strOutput.Replace(EndSymbols[i], transEnd);
                }

                // 加入 起頭類型tag
                if (!String.Equals(transRed, "is NOT VALID"))
                {
                    for (int i = 0; i < StartSymbols.Length; ++i)
                        strOutput = strOutput.Replace(StartSymbols[i], transRed);
                }

                // 傳回結果
                return strOutput;
            }
        }
        #endregion
    }
}
