/*
 * Reads the spell-effect formula data from the byte file Formula.dat into one COneFormulaData
 * value. CFormulaDataManager is a CDataBehaviour_Bytes that names the file. Its LoadDataFromBytes
 * first passes a bias to gDataFunc.SetReadDecrypt and then walks the loaded byte buffer from
 * offset zero. Each COneFormulaData constructor reads its fields in a fixed sequence and moves the
 * shared read position forward by reference, so the loop and the constructor together define the
 * record layout. The manager keeps the parsed result only in Current. Start creates an empty data
 * map and can trigger a local load.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Xml.Schema;

using Game;
using Game.Data;
using Game.Type;
using Game.Download;
using Game.Utility;
using Game.Utility.Data;

using StmInt = System.Int32;
using StmCrc = System.Int32;
using StmUint16 = System.UInt16;
using RTDATA = Game.Data.RTDATA;

//---------------------------------------------
// 法術效果計算公式資料
//---------------------------------------------
namespace Game.Data
{
// 單一個公式內容
[Serializable]
public struct COneFormulaData : IGameDataStruct
{
	// 混淆後資料格式紀錄
	[SerializeField]	public byte  aVer;

	// 周圍角色影響係數
	public double  aW1;
	public double  aW2;
	public double  aW3;
	public double  aW4;
	public double  aW5;

	// 已嘗試次數影響係數
	public double  aW6;
	public double  aW7;
	public double  aW8;
	public double  aW9;
	public double  aW10;

	public double  aW11;
	public double  aW12;
	public double  aW13;
	public double  aW14;
	public double  aW15;

	public double  aW16;
	public double  aW17;
	public double  aW18;
	public double  aW19;
	public double  aW20;

	public double  aW21;
	public double  aW22;
	public double  aW23;
	public double  aW24;
	public double  aW25;

	public double  aW26;
	public double  aW27;
	public double  aW28;
	public double  aW29;
	public double  aW30;

	public double  aW31;

	// 到害者角色影響係數
	public double  aW32;
	public double  aW33;
	public double  aW34;
	public double  aW35;
	public double  aW36;
	public double  aW37;
	public double  aW38;
	public double  aW39;

	public double  aW40;

	public double  aW41;
	public double  aW42;

	public double  aW45;

	// 基本角色影響係數
	public double  aW50;
	public double  aW51;

	// 角色額外能力影響係數
	public int     aExtraExp;
	public ushort  aBaseHp;
	public ushort  aBaseSp;
	public ushort  aAttAgiScope;

	// 亂數 : 本次抽籤給予亂數
	public byte    aRan;

	//----------------------------------------------------------------
	public byte    SpareByte1;
	public byte    SpareByte2;
	public byte    SpareByte3;
	public byte    SpareByte4;
	public byte    SpareByte5;

	public ushort  SpareWord1;
	public ushort  SpareWord2;
	public ushort  SpareWord3;
	public ushort  SpareWord4;
	public ushort  SpareWord5;

	public int     SpareInt1;
	public int     SpareInt2;
	public int     SpareInt3;
	public int     SpareInt4;
	public int     SpareInt5;
	//----------------------------------------------------------------

	// 一筆資料讀取
	public COneFormulaData(byte[] aryBytes, ref int iPos)
	{
		// Fields are read strictly in declaration order, and that order is the record layout in
		// the file. Moving, adding or removing any read here shifts every later field of this
		// record, and of every record after it, because iPos is shared across the whole buffer.
		try
		{
			// The version byte is only stored; nothing in this constructor branches on its value.
			gDataFunc.ReadData<byte>(aryBytes, ref iPos, out aVer, 0);

			// 周圍角色影響係數
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW1, 0);
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW2, 0);
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW3, 0);
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW4, 0);
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW5, 0);

			// 已嘗試次數影響係數
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW6, 0);
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW7, 0);
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW8, 0);
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW9, 0);
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW10, 0);

			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW11, 0);
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW12, 0);
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW13, 0);
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW14, 0);
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW15, 0);

			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW16, 0);
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW17, 0);
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW18, 0);
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW19, 0);
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW20, 0);

			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW21, 0);
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW22, 0);
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW23, 0);
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW24, 0);
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW25, 0);

			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW26, 0);
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW27, 0);
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW28, 0);
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW29, 0);
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW30, 0);

			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW31, 0);

			// 到害者角色影響係數
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW32, 0);
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW33, 0);
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW34, 0);
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW35, 0);
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW36, 0);
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW37, 0);
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW38, 0);
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW39, 0);

			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW40, 0);

			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW41, 0);
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW42, 0);

			// The stream goes from aW42 straight to aW45 and then to aW50 because only the
			// declared fields are read. aW43, aW44 and aW46 to aW49 occupy no bytes in the record.
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW45, 0);

			// 基本角色影響係數
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW50, 0);
			gDataFunc.ReadData<double>(aryBytes, ref iPos, out aW51, 0);

			// 角色額外能力影響係數
			gDataFunc.ReadData<int>(aryBytes, ref iPos, out aExtraExp, 0);
			// After the doubles the record switches to an int, three ushorts and then bytes. Keep
			// each call's type argument paired with the field it fills when editing.
			gDataFunc.ReadData<ushort>(aryBytes, ref iPos, out aBaseHp, 0);
			gDataFunc.ReadData<ushort>(aryBytes, ref iPos, out aBaseSp, 0);
			gDataFunc.ReadData<ushort>(aryBytes, ref iPos, out aAttAgiScope, 0);

			// 亂數 : 本次抽籤給予亂數
			gDataFunc.ReadData<byte>(aryBytes, ref iPos, out aRan, 0);

			//-----------------------------------
			// 以下為備用
			//-----------------------------------
			gDataFunc.ReadData<byte>(aryBytes, ref iPos, out SpareByte1, 0);
			// The spare bytes, words and ints belong to the record layout. They must be read so
			// that iPos ends at the start of the following record.
			gDataFunc.ReadData<byte>(aryBytes, ref iPos, out SpareByte2, 0);
			gDataFunc.ReadData<byte>(aryBytes, ref iPos, out SpareByte3, 0);
			gDataFunc.ReadData<byte>(aryBytes, ref iPos, out SpareByte4, 0);
			gDataFunc.ReadData<byte>(aryBytes, ref iPos, out SpareByte5, 0);

			gDataFunc.ReadData<ushort>(aryBytes, ref iPos, out SpareWord1, 0);
			gDataFunc.ReadData<ushort>(aryBytes, ref iPos, out SpareWord2, 0);
			gDataFunc.ReadData<ushort>(aryBytes, ref iPos, out SpareWord3, 0);
			gDataFunc.ReadData<ushort>(aryBytes, ref iPos, out SpareWord4, 0);
			gDataFunc.ReadData<ushort>(aryBytes, ref iPos, out SpareWord5, 0);

			gDataFunc.ReadData<int>(aryBytes, ref iPos, out SpareInt1, 0);
			gDataFunc.ReadData<int>(aryBytes, ref iPos, out SpareInt2, 0);
			gDataFunc.ReadData<int>(aryBytes, ref iPos, out SpareInt3, 0);
			gDataFunc.ReadData<int>(aryBytes, ref iPos, out SpareInt4, 0);
			gDataFunc.ReadData<int>(aryBytes, ref iPos, out SpareInt5, 0);
		}
		catch (Exception ex)	{	throw ex;	}
	}

	/// <summary>
	/// The struct holds only value-type fields, so there is nothing here to release.
	/// </summary>
	public void LargeMemoryClear()
	{
	}
}
}


//---------------------------------------------
//---------------------------------------------
namespace Game.Data
{
/// <summary>
/// Reads Formula.dat through its base class. LoadDataFromBytes uses sbAry_FCurrDataByte and
/// BytesSize, which this class does not declare.
/// </summary>
public class CFormulaDataManager : CDataBehaviour_Bytes
{
	private const byte   ByteCRC = 0x00;
	private const ushort WordCRC = 0x00;
	private const int    IntegerCRC = 0x00;

	//--------------------------------------------------
	private const byte FormulaDataBias = 0x00;

	//-------------------------
	public COneFormulaData	Current;

	//--------------------------------------------------
	protected override FuncAfterDownloadDo FKeepDnlRecMethod
	{
		// No after-download method is supplied for this data file.
		get	{	return null;	}
	}

	//-------------------------------------
	public override string DataFileName  { get { return "Formula.dat"; } }

	//---------------
	public CFormulaDataManager() { }

	//--------------------------------------------------
	void Start()
	{
		// 初始 MAP
		DataMap = new DataDictionary<StmUint16, IGameDataStruct>();

		// DataMap is created just above, so it exists before LoadLocalData runs.
		if (WL.IsDeveUseEditorData)	LoadLocalData();
	}

	//---------------------------------------------
	// 前, 選定載入專案 資料
	//---------------------------------------------
	public override bool LoadDataFromBytes()
	{
		try
		{
			// SetReadDecrypt is a call on gDataFunc itself, not on the buffer. It has to come
			// before the first constructor reads through gDataFunc.
			gDataFunc.SetReadDecrypt(FormulaDataBias);

			int iPos = 0;

			// Each constructor moves iPos past one record, and Current is overwritten on every
			// pass, so after the loop it holds the last record in the buffer. With a BytesSize of
			// zero the loop does not run, Current keeps its previous value, and the method still
			// returns true.
			while (iPos < BytesSize)
				Current = new COneFormulaData(sbAry_FCurrDataByte, ref iPos);

			return true;
		}
		catch (Exception ex)
		{
			// Any exception from a record read, including one rethrown by the constructor, is
			// logged against this component and reported as false.
			WL.DebugLog.AddErrLog(this, ex);
			return false;
		}
	}
}
}
