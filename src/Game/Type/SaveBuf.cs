using System;
using System.Runtime.InteropServices;

namespace Game.Type
{
	/// <summary>
	/// 伺服器存放物品的記錄結構 (依位元組直接轉換)
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct rThingBuf
	{
		public byte HeadIdx;		// 頭一格編號
		public ushort ID;			// 物品代號
		public byte Quant;			// 數量
		public byte Damage;			// 毀壞度
		public byte SerialVer;		// 序號版本
		public uint SerialNo;		// 序號
		public byte Element;		// 元素屬性
		public byte ElementValue;	// 元素攻擊值
		public ushort MagicSparId;	// 二彈物品代號
		public double AvailTime;	// 有效時間
		public byte BeatLv;			// 戰鬥力
		public byte Differ;			// 差異化
		public ushort Modeling;		// 樣態
		public byte UsedKind;		// 使用狀態
		public int Durable;			// 耐久
		public ushort Firing;		// 精靈力量值
		public byte CanUseNum;		// 可使用次數
		public ushort GetItemID;	// 物品履歷
		public byte GetItemQuant;	// 履歷數量

		public void initial()
		{
			this = default(rThingBuf);
		}
	}

	/// <summary>
	/// 伺服器存放隨從的記錄結構 (依位元組直接轉換)
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
	public struct FNpcRdBuf
	{
		public ushort ID;			// NpcID
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
		public string Name;			// 名字
		public int HP;
		public ushort SP;
		public ushort Int;
		public ushort Stg;
		public ushort Con;
		public ushort Agi;
		public ushort Wis;
		public byte Lv;
		public int Exp;
		public byte Died;			// 死亡
		public byte Faith;			// 忠誠
		public byte CanGrow;		// 成長類型
		public ushort SkillPot;		// 技能點
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public rdSkillInfo[] Skill;	// 技能 1~3
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
		public rThingBuf[] Equip;	// 裝備 1~6
		public byte SportExp;
		public byte Degree;
		public byte PotentialEnergy;
	}
}
