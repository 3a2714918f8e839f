/*
 * Declares plain value-type records for movie playback, ground and role movement, role ordering,
 * item attributes and the fishing item tables. Assigning one copies its fields, but array fields
 * such as Yube, ItemAry and LevelAry copy only the reference, so both copies share one array; a
 * default instance leaves them null.
 */
using System;
using Game.Const;
using Game.Type;
using UnityEngine;


namespace Game.Data{
public struct CFT_Movie_ObjectInfo
{
    public int Total_step;
    public int Now_alpha;
    public Boolean IsUseMap;
    public Boolean isShowBath;
    public Boolean IsShowJRPMovie;
    public int Total_Role;
}

public struct RGround_Tcoordinates
{
    public int x;		// x軸位置
    public int y;		// y軸位置
    public Boolean arrive;		   // 已經到達位置	
    public int Move_speed;  // 移動速度
    public int RI;			// 位置資料
    public int MusicNo;
    public Boolean MusicLoop;
    public int JkChidx;
    public Byte[] Yube;

}


public struct RRole_Tcoordinates
{
    public int direction;		// 面向
    public int x;				// x軸位置
    public int y;				// y軸位置
    public Boolean arrive;			// 已經到達位置	
    public int Move_speed;		// 移動速度
    public int Move_state;		// 移動狀態
    public int ride;			//移動工具
    public int RI;				// 位置資料
    public int Residual;
    public int MusicNo;
    public Boolean MusicLoop;
    public int JkChidx;
    public Byte[] Yube;
}

public struct RTRole_Sort
{
    public int kind;			//Type
    public int index;
}

// 屬性附加 物品用
public struct rItemAttr
{
    public UInt16 Attr_Kind;	//  同SAttribute 的Attr_Kind
    public Byte Attr_Item;	//  同SAttribute 的 Attr_Item  
    public int Value;	//  值 
}

public struct rUpStatsArray
{
    public UInt16 ItemIdx;
    public Byte Lv;
}

public struct rdFishgetItem
{
    public UInt16 ItemIdx;
}

public struct rdFishgetItemKindAry
{
    public rdFishgetItem[] ItemAry;
    /// <summary>
    /// ItemNum is a separate count not tied to ItemAry.Length by this struct, so code that fills
    /// one has to keep the other consistent.
    /// </summary>
    public UInt16 ItemNum;
}

public struct rdFishgetItemLevelAry
{
    public rdFishgetItemKindAry[] LevelAry;
}

public struct rdSkillToItem
{
    public UInt16 SkillId;
    public UInt16 ItemId;
}
}
