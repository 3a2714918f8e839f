/*
 * Plain data records for grid positions, paths, teams, friends, organizations, battle targets,
 * ranks, shop rows, items on the ground and crafting. TPoint is the only one with real behavior:
 * value equality, a hash, and shared size presets. Several records follow a 1-based array
 * convention, where index 0 is unused and valid entries run up to a separate count field. The
 * reset and Clear methods zero their records in place. Because these are structs, calling them on
 * a copy leaves the original unchanged.
 */
using System;
using Game.Type.Role;

namespace Game.Type {
	#region 座標
	//格子座標 / 物品尺寸
	public struct TPoint {
		public int x;
		public int y;

		/// <summary>
		/// Because these are static readonly struct fields, their coordinates cannot be assigned
		/// through the field, and any variable that reads them gets its own copy.
		/// </summary>
		public static readonly TPoint zero = new TPoint(0, 0);
		public static readonly TPoint _1X2 = new TPoint(1, 2);
		public static readonly TPoint _2X1 = new TPoint(2, 1);
		public static readonly TPoint _2X2 = new TPoint(2, 2);

		public TPoint(int iX, int iY) {
			x = iX;
			y = iY;
		}

		/// <summary>
		/// The casts truncate toward zero, so (1.9f, -1.9f) becomes (1, -1).
		/// </summary>
		public TPoint(float fX, float fY) {
			x = (int)fX;
			y = (int)fY;
		}

		/// <summary>
		/// Two points are equal only when both coordinates match. Structs get no == operator unless
		/// one is declared.
		/// </summary>
		public static bool operator ==(TPoint a, TPoint b) {
			return a.x == b.x && a.y == b.y;
		}

		public static bool operator !=(TPoint a, TPoint b) {
			return !(a == b);
		}

		public override bool Equals(object obj) {
			// Null, or a boxed value of any other type, gives false rather than throwing.
			return obj is TPoint && this == (TPoint)obj;
		}

		public override int GetHashCode() {
			// x is shifted into the high bits and XORed with y. For example, (1, 2) gives 65536 ^
			// 2 = 65538, and zero hashes to 0. Equal points always produce equal hashes.
			return (x << 16) ^ y;
		}
	}

	//事件移動的路徑
	public struct rd_ReParaNode {
		public byte PosNum;			//節點數
		/// <summary>
		/// Since the valid nodes run from 1 to PosNum, the array needs at least PosNum + 1 entries.
		/// </summary>
		public TPoint[] Position;	//1 ~ PosNum
	}
	#endregion

	#region 人物
	//遊戲畫面狀態
	public struct RGameStatus {
		public E_GameScene BeforeScene;
		public E_GameScene SceneStatus;
		public E_LoadingStatus LoadingStatus;
	}

	//隊伍
	public struct TCY_Team {
		public int LeaderID;
		public byte PartnerNum;
		/// <summary>
		/// As with Position, entries run from 1 to PartnerNum, so index 0 is unused.
		/// </summary>
		public TCY_Partner[] Partner;	//1 ~ PartnerNum
	}

	public struct TCY_Partner {
		public int ID;
	}

	//裝備附加屬性
	public struct rAttr {
		public int EAtkEx;
		public int EDefEx;
		public int ESpdEx;
		public int EMAtkEx;
		public int EMDefEx;
		public int EMHpEx;
		public int EMSpEx;
	}

	//技能等級與經驗
	public struct rdSkillInfo {
		public byte Lv;
		public int Exp;

		public rdSkillInfo(byte byLv, int iExp) {
			Lv = byLv;
			Exp = iExp;
		}

		/// <summary>
		/// Resets level and experience to zero in place; on a copy of the struct the original is
		/// unaffected.
		/// </summary>
		public void Clear() {
			Lv = 0;
			Exp = 0;
		}
	}

	//快捷列一格
	public struct THotKey {
		public ushort ID;
		public byte Kind;		//1道具 2技能
		public bool IsCanUse;
	}

	//好友名單一筆
	public struct TOneFriend {
		public int ID;
		public string Name;
		public string Nickname;
		public string OrgName;
		public byte LV;
		public E_CareerType Job;
		public byte Degree;
		public byte Element;
		public byte Sex;
		public byte Face;
		public byte HeadStyle;
		public int Palette1;
		public int Palette5;
		public rPallet PlayerPallet;
		public int PKWinNum;
		public byte ConnectStatus;	//上線狀態 (同 E_OnState)
	}
	#endregion

	#region 組織
	//組織權限
	public struct TTH_authority {
		public bool organize;		//組織
		public bool InviteJoin;		//邀請加入
		public bool WarehouseView;	//倉庫檢視
		public bool WarehouseUse;	//倉庫使用
		public bool EditEmblem;		//編輯會徽
	}

	//組織成員一筆
	public struct TSe_ArmyMember {
		public int ID;
		public string Name;
		public string Nickname;
		public byte Lv;
		public byte Job;
		public byte Degree;
		public byte Element;
		public byte Sex;
		public byte Face;
		public byte HeadStyle;
		public int Palette1;
		public int Palette5;
		public int DonateValue;		//貢獻值
		public byte OnState_Kind;	//上線狀態 (同 E_OnState)
		public TTH_authority authority;
	}

	//推薦的組織一筆
	public struct TNJ_SuggestOrg {
		public uint OrgSerialNo;
		public string OrgName;
		public int OrgMemberCount;
		public byte OrgLv;
		public string ChiefName;
	}

	//申請加入組織的玩家一筆
	public struct TNJ_ApplyJoinOrgInfo {
		public int ID;
		public string Name;
		public byte Lv;
		public byte Element;
		public byte Sex;
		public byte HeadStyle;
		public int Pall1;
		public int Pall5;
	}
	#endregion

	#region 戰鬥
	//戰鬥目標
	public struct TOneTargetInfo {
		public byte Col;
		public byte Row;
	}

	//自動戰鬥的一個行動
	public struct rAutoPlaySkillInfo {
		public E_IDKind EIDKind;
		public ushort ID;
		public E_ToWho EToWho;
	}

	//PK 排行一筆
	public struct T_OnePkRankStr {
		public int ID;
		public string Name;
		public int WinNum;
		public byte Lv;
		public byte Sex;
		public byte HeadStyle;
		public int Pall1;
		public int Pall5;

		/// <summary>
		/// Returns the row to defaults, except that Name becomes string.Empty rather than null.
		/// </summary>
		public void reset() {
			ID = 0;
			Name = string.Empty;
			WinNum = 0;
			Lv = 0;
			Sex = 0;
			HeadStyle = 0;
			Pall1 = 0;
			Pall5 = 0;
		}
	}
	#endregion

	#region 物品
	//商城物品一筆
	public struct THL_rdImgShopItemInfo {
		public ushort Id;
		public byte Quant;
		public ushort Money;
		public ushort OriMoney;		//原價
		public byte Rebate;			//折扣
		public byte LogKind;		//E_LogKindKind
		public byte Item_Kind;		//E_ThingKind
		public ushort SIdx;			//商城索引
		public bool bVisible;
	}

	//地上的物品一筆
	public struct TOneGoodItemInfo {
		public byte Kind;
		public ushort Idx;
		public int ItemID;
		public ushort X;
		public ushort Y;
		public int BaseOffSetY;
	}

	//製作中的物品
	public struct rMakingThingData {
		public ushort Id;
		public uint PassTime;		//已經過的時間(毫秒)
		public byte Quant;
		public bool bMaking;
		public int MakerId;
	}

	//訊息轉換的額外輸出
	public struct rMsgExtraOut {
		public E_MsgSyntaxExtraKind Kind;
		public string Detail;
	}
	#endregion
}
