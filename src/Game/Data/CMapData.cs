/*
 * Parses one downloaded map file into a COneGroundData component and manages fetching the next
 * map. CGroundDataManager starts a download of the numbered .map file with PrepareNextGround. When
 * OnCompleteDownloadDo receives the bytes, it either hands them straight to the registered CMap or
 * keeps a copy until LoadPreparedToGround passes it to COneGroundData.LoadGround. LoadGround
 * reads, in order: the header, the block grid, the wave, element and obstacle records, the place
 * name, the GM coordinates, the colour and an optional supply-camp grid. It then creates one
 * CElmDataCtrl per element. The small record structs each read their fixed fields through
 * gDataFunc, moving the caller's read position forward.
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
using StmUint8 = System.Byte;
using StmUint16 = System.UInt16;
using StmUint32 = System.UInt32;
using StmSint16 = System.Int16;
using StmSint32 = System.Int32;
using RTDATA = Game.Data.RTDATA;

//---------------------------------------------
// 地圖 波紋動態
//---------------------------------------------
namespace Game.Data
{
// 地圖 : 波紋事件
[Serializable]
public struct rWaveRecord
{
	//---------------------
	[SerializeField]
	public StmUint16	WaveBlockX;
	public StmUint16	WaveBlockY;
	public StmUint8		WaveNo;
	public StmUint8		WaveDist;

	public void ReadData(byte[] aryData, ref int iReadPos)
	{
		// The caller's read position runs across the whole map buffer, so the order of these four
		// reads is part of the file layout.
		gDataFunc.ReadData<StmUint16>(aryData, ref iReadPos, out WaveBlockX, 0, true);	// 一般性讀取
		gDataFunc.ReadData<StmUint16>(aryData, ref iReadPos, out WaveBlockY, 0, true);	// 一般性讀取
		gDataFunc.ReadData<StmUint8>(aryData, ref iReadPos, out WaveNo, 0, true);	// 一般性讀取
		gDataFunc.ReadData<StmUint8>(aryData, ref iReadPos, out WaveDist, 0, true);	// 一般性讀取
	}
}

// 地圖 : 傢俱
[Serializable]
public struct rElmInfo
{
	//---------------------
	[SerializeField]
	public StmUint32	uiName;
	public StmSint16	shLeft;
	public StmSint16	shTop;

	public void ReadData(byte[] aryData, ref int iReadPos)
	{
		// uiName is stored as a number; SetElement later passes it through ToString as the
		// element's name.
		gDataFunc.ReadData<StmUint32>(aryData, ref iReadPos, out uiName, 0, true);	// 一般性讀取
		gDataFunc.ReadData<StmSint16>(aryData, ref iReadPos, out shLeft, 0, true);	// 一般性讀取
		gDataFunc.ReadData<StmSint16>(aryData, ref iReadPos, out shTop, 0, true);	// 一般性讀取
	}
}

// 地圖 : 簡易障礙區域資料
[Serializable]
public struct rGeolRecord
{
	//---------------------
	[SerializeField]
	public StmUint8 Attr;
	public StmUint16 Left;
	public StmUint16 Top;
	public StmUint16 Right;
	public StmUint16 Bottom;

	public void ReadData(byte[] aryData, ref int iReadPos)
	{
		gDataFunc.ReadData<StmUint8>(aryData, ref iReadPos, out Attr, 0, true);
		gDataFunc.ReadData<StmUint16>(aryData, ref iReadPos, out Left, 0, true);
		gDataFunc.ReadData<StmUint16>(aryData, ref iReadPos, out Top, 0, true);
		gDataFunc.ReadData<StmUint16>(aryData, ref iReadPos, out Right, 0, true);
		gDataFunc.ReadData<StmUint16>(aryData, ref iReadPos, out Bottom, 0, true);
	}
}

// 地圖 : 地圖色調
[Serializable]
public struct rRGBInfo
{
	//---------------------
	[SerializeField]
	public StmUint8	Red;
	[SerializeField]
	public StmUint8	Green;
	[SerializeField]
	public StmUint8	Blue;

	public void ReadData(byte[] aryData, ref int iReadPos)
	{
		gDataFunc.ReadData<StmUint8>(aryData, ref iReadPos, out Red, 0, true);	// 一般性讀取
		gDataFunc.ReadData<StmUint8>(aryData, ref iReadPos, out Green, 0, true);	// 一般性讀取
		gDataFunc.ReadData<StmUint8>(aryData, ref iReadPos, out Blue, 0, true);	// 一般性讀取
	}
}

// 地圖 : 補給站 blocks 資料
[Serializable]
public struct rMazeElmInfo
{
	//---------------------
	[SerializeField]
	public StmUint16	GroundID;
	[SerializeField]
	public StmUint16	BlockID;
	public StmUint8		GroundKind;
	public StmUint8		BlockIndex;
	public StmUint8		BlockKind;
	public StmSint32	BaseY;

	public void ReadData(byte[] aryData, ref int iReadPos)
	{
		gDataFunc.ReadData<StmUint16>(aryData, ref iReadPos, out GroundID, 0, true);	// 一般性讀取
		gDataFunc.ReadData<StmUint16>(aryData, ref iReadPos, out BlockID, 0, true);		// 一般性讀取
		gDataFunc.ReadData<StmUint8>(aryData, ref iReadPos, out GroundKind, 0, true);	// 一般性讀取
		gDataFunc.ReadData<StmUint8>(aryData, ref iReadPos, out BlockIndex, 0, true);	// 一般性讀取
		gDataFunc.ReadData<StmUint8>(aryData, ref iReadPos, out BlockKind, 0, true);	// 一般性讀取
		gDataFunc.ReadData<StmSint32>(aryData, ref iReadPos, out BaseY, 0, true);		// 一般性讀取
	}
}

// 地圖 單一個地圖 : 需求
public class COneGroundData : MonoBehaviour
{
	/// <summary>
	/// Becomes true only after LoadGround has read every section and created the elements; Awake
	/// resets it to false.
	/// </summary>
	[SerializeField]		private bool		m_bCompleteLoad;
	CMap	m_cMasterMap;

	int mMapWidth;
	int mMapHeight;
	StmUint8	mbySum;
	StmUint16	mNewID;
	StmUint16	mNewX;
	StmUint16	mNewY;
	StmUint16	mBlockWidth;
	StmUint16	mBlockHeight;

	#region > 原始資料檔 > 波紋動態 資料紀錄區
	StmUint16 mWavCnt;
	public StmUint16 uWaveCount { get { return mWavCnt; } }
	#endregion 原始資料檔 > 波紋動態 資料紀錄區

	// 每一地圖資料分筆存取需求
	public StmUint8[,] arybyTempBlock;

	// 坮波動畫資料
	public rWaveRecord[] aryWaveRecord;

	#region > 原始資料檔 > 地圖物件資料
	StmUint16	m_wElmCount;
	public StmUint16 ElmNum { get { return m_wElmCount; } }
	public rElmInfo[] aryElmInfo;
	#endregion 原始檔 : 地圖物件資料

	#region > 原始資料檔 > 簡易障礙區域資料
	// 每一物件障礙數量相關
	StmUint8	mGarNpcCnt;
	public StmUint8 byGarNpcCount { get { return mGarNpcCnt; } }

	// 物件障礙 區域 : 預設attr
	StmUint8	mGeolBaseAtt;
	public StmUint8 byGeolBaseAtt { get { return mGeolBaseAtt; } }

	// 物件障礙 筆數
	StmUint8	mGeolCnt;
	public StmUint8 byGeolCount { get { return mGeolCnt; } }

	// 物件障礙 array
	public rGeolRecord[] aryGeolRecord;
	#endregion 原始資料檔 > 簡易障礙區域資料

	#region 補給站(營地) 新增資料
	StmUint8	mMazeKind;
	public StmUint8 byMazeKind { get { return mMazeKind; } }

	StmUint8	mMazeCol;
	public StmUint8 byMazeColmCount { get { return mMazeCol; } }

	StmUint8	mMazeRow;
	public StmUint8 byMazeRowCount { get { return mMazeRow; } }
	#endregion 補給站(營地) 新增資料

	#region 地圖資訊
	/// <summary>
	/// This is the only field read with a length argument (10) and a final flag of false; every
	/// other map field passes true.
	/// </summary>
	string PlaceName;	// need > 10 bytes
	int iGM_MapX;
	int iGM_MapY;

	// 地圖色調
	rRGBInfo RGB;
	#endregion 地圖資訊

	// 地圖 : 補給站 blocks 資料
	public rMazeElmInfo[,] aryMazeElmInfo;

	// 格子物件 資料內容
	CElmDataCtrl[]	m_aryElmData;

	//-------------------
	public int iMapWidth { get { return mMapWidth; } }
	public int iMapHeight { get { return mMapHeight; } }
	public StmUint8 bySum { get { return mbySum; } }
	public StmUint16 uNewID { get { return mNewID; } }
	public StmUint16 uNewX { get { return mNewX; } }
	public StmUint16 uNewY { get { return mNewY; } }
	public StmUint16 uBlockArrayWidth { get { return mBlockWidth; } }
	public StmUint16 uBlockArrayHeight { get { return mBlockHeight; } }

	public CElmDataCtrl[] ElmDataAry { get { return m_aryElmData; } private set { m_aryElmData = value; } }

	//-------------------
	private CMap MasterMap
	{
		get
		{
			// The CMap is looked up lazily from the same GameObject and cached, so AddElement
			// works even if nothing has assigned MasterMap.
			if (m_cMasterMap == null)	m_cMasterMap = gameObject.GetComponent<CMap>();

			return	m_cMasterMap;
		}
		set { m_cMasterMap = value; }
	}

	//-------------------
	public bool	IsCompleteLoaded { get { return	m_bCompleteLoad; } }

	//--------------------------------------------------
	// Method
	//--------------------------------------------------
	void Awake()
	{
		m_bCompleteLoad = false;
	}

	//--------------------------------------------------
	void OnDestroy()
	{
		// The element controllers are ScriptableObject instances created in AddElement, so they
		// are destroyed one by one here and their slots cleared.
		if ((m_aryElmData != null) && (m_aryElmData.Length > 0))
		{
			for (int jj = 0; jj < m_aryElmData.Length; jj++)
			{
				g_Func.DestroyAndGC(m_aryElmData[jj]);
				m_aryElmData[jj] = null;
			}
		}
		m_cMasterMap = null;
		arybyTempBlock = null;
		aryWaveRecord = null;
		aryElmInfo = null;
	}

	//--------------------------------------------------
	//--------------------------------------------------
	public bool LoadGround(byte[] aryBytes, int iSize)
	{
		try
		{
			int  iReadPos = 0;
			// iStrPos stays at zero, so the later format check reduces to comparing iReadPos with
			// iSize.
			int  iStrPos = iReadPos;
			// The reader is initialised once, before the first field of this map is read.
			gDataFunc.InitReadDecrypt();

			gDataFunc.ReadData<int>(aryBytes, ref iReadPos, out mMapWidth, 0, true);	// 自動解密
			gDataFunc.ReadData<int>(aryBytes, ref iReadPos, out mMapHeight, 0, true);	// 自動解密
			gDataFunc.ReadData<byte>(aryBytes, ref iReadPos, out mbySum, 0, true);		// 自動解密
			// bySum triples of ID, X and Y follow, and each pass overwrites the same three fields.
			// With bySum 3, nine ushorts are read and only the third triple is kept.
			for (int ii = 0; ii < bySum; ii++)
			{
				gDataFunc.ReadData<ushort>(aryBytes, ref iReadPos, out mNewID, 0, true);	// 自動解密
				gDataFunc.ReadData<ushort>(aryBytes, ref iReadPos, out mNewX, 0, true);	// 自動解密
				gDataFunc.ReadData<ushort>(aryBytes, ref iReadPos, out mNewY, 0, true);	// 自動解密
			}
			gDataFunc.ReadData<ushort>(aryBytes, ref iReadPos, out mBlockWidth, 0, true);	// 自動解密
			gDataFunc.ReadData<ushort>(aryBytes, ref iReadPos, out mBlockHeight, 0, true);	// 自動解密

			// for temp > block map 資料
			arybyTempBlock = new byte[900, 900];

			#region 【分筆讀取地圖】
			// 依寬度高度讀取區塊地圖
			for (int jj = 1; jj <= uBlockArrayWidth; jj++)
			{
				for (int kk = 1; kk <= uBlockArrayHeight; kk++)
				{
					// The grid is filled from index 1, leaving row and column 0 unused. With a
					// width of 4 and a height of 3, twelve bytes land in [1..4, 1..3],
					// width-major. Because the array is fixed at 900 by 900, a width or height
					// above 899 does not fit.
					gDataFunc.ReadData<byte>(aryBytes, ref iReadPos, out arybyTempBlock[jj,kk], 0, true);	// 自動解密
				}
			}
			#endregion 【分筆讀取地圖】

			#region > 原始資料檔 > 波紋動態 資料紀錄區
			// 讀取坮波動畫資料總量
			gDataFunc.ReadData<ushort>(aryBytes, ref iReadPos, out mWavCnt, 0, true);	// 自動解密

			// 讀取坮波動畫資料的內容
			aryWaveRecord = new rWaveRecord[mWavCnt];
			// A count of zero gives an empty array and no reads; the same holds for the element
			// and obstacle counts below.
			for (int ii = 0; ii < mWavCnt; ii++)
			{
				aryWaveRecord[ii].ReadData(aryBytes, ref iReadPos);
			}
			#endregion 原始資料檔 > 波紋動態 資料紀錄區

			#region > 原始資料檔 > 地圖物件資料
			gDataFunc.ReadData<ushort>(aryBytes, ref iReadPos, out m_wElmCount, 0, true);		// 自動解密
			aryElmInfo = new rElmInfo[m_wElmCount];
			for (int ii = 0; ii < m_wElmCount; ii++)
			{
				aryElmInfo[ii].ReadData(aryBytes, ref iReadPos);
			}
			#endregion 原始檔 : 地圖物件資料

			#region > 原始資料檔 > 簡易障礙區域資料
			// 地圖 : 設障和設障區域
			gDataFunc.ReadData<byte>(aryBytes, ref iReadPos, out mGarNpcCnt, 0, true);	// 自動解密
			gDataFunc.ReadData<byte>(aryBytes, ref iReadPos, out mGeolBaseAtt, 0, true);	// 自動解密
			gDataFunc.ReadData<byte>(aryBytes, ref iReadPos, out mGeolCnt, 0, true);		// 自動解密

			// 地圖 : 設障和設障區域
			aryGeolRecord = new rGeolRecord[byGeolCount];
			// Only mGeolCnt sizes the obstacle array; mGarNpcCnt and mGeolBaseAtt are just stored.
			for (int ii = 0; ii < byGeolCount; ii++)
			{
				aryGeolRecord[ii].ReadData(aryBytes, ref iReadPos);
			}
			#endregion 原始資料檔 > 簡易障礙區域資料

			// 取得地圖名稱
			gDataFunc.ReadData<string>(aryBytes, ref iReadPos, out PlaceName, 10, false);	// 手動讀取解密

			// GM 編號
			gDataFunc.ReadData<int>(aryBytes, ref iReadPos, out iGM_MapX, 0, true);	// 自動解密
			gDataFunc.ReadData<int>(aryBytes, ref iReadPos, out iGM_MapY, 0, true);	// 自動解密

			// 色調色調
			RGB.ReadData(aryBytes, ref iReadPos);

			// Camp values are reset before the format check. A file that ends right after the
			// colour therefore reports zero kind, columns and rows and a default 37 by 37 grid.
			mMazeKind = 0;
			mMazeCol = 0;
			mMazeRow = 0;
			aryMazeElmInfo = new rMazeElmInfo[37, 37];

			// 判定有無新資料格式
			if (iReadPos < iStrPos + iSize)
			{
				#region 取得補給領域部分
				// Bytes remaining after the colour signal the supply-camp section: kind, column
				// count, row count, then the grid records.
				gDataFunc.ReadData<byte>(aryBytes, ref iReadPos, out mMazeKind, 0, true);	// 自動解密
				gDataFunc.ReadData<byte>(aryBytes, ref iReadPos, out mMazeCol, 0, true);	// 自動解密
				gDataFunc.ReadData<byte>(aryBytes, ref iReadPos, out mMazeRow, 0, true);	// 自動解密

				// 取得地圖大小
				aryMazeElmInfo = new rMazeElmInfo[mMazeCol + 1, mMazeRow + 1];

				// 取出補給站資料
				for (int ii = 1; ii <= mMazeCol; ii++)
				{
					// The grid is one larger in each direction and filled from index 1. For
					// example, 3 columns and 2 rows give a 4 by 3 array and six record reads.
					for (int jj = 1; jj <= mMazeRow; jj++)
					{
						aryMazeElmInfo[ii, jj].ReadData(aryBytes, ref iReadPos);
					}
				}
				#endregion
			}

			// 地圖 : 產生地圖物件
			SetElement(ElmNum, ref aryElmInfo);

			// 正式做完資料讀取
			m_bCompleteLoad = true;
		}
		catch (Exception ex){ throw ex; }

		// The method returns only after m_bCompleteLoad has been set, so its result is always
		// true. Any failure leaves through the rethrow instead.
		return m_bCompleteLoad;
	}

	//-----------------------------------
	// handle : 地圖物件 : 檢查輸入參數是否正確 > 依次產生物件 > 移動到場景地圖座標處等待物件自我控制
	//-----------------------------------
	bool SetElement(StmUint16 wMax, ref rElmInfo[] rElm)
	{
		// The array is sized to wMax, but AddElement fills only indices below 350, so any slots
		// from 350 upward stay null.
		m_aryElmData = new CElmDataCtrl[wMax];
		for (int ii = 0; ii < wMax; ii++)
			AddElement(ref this.m_aryElmData, rElm[ii].shLeft, rElm[ii].shTop, rElm[ii].uiName.ToString(), ii);

		return true;
	}

	//-----------------------------------
	// 真正產生出地圖物件
	//-----------------------------------
	void AddElement(ref CElmDataCtrl[] fVar, StmSint16 PostionX, StmSint16 PostionY, string strElmName, int iCount)
	{
		// Indices outside 0 to 349 are skipped and leave their slot untouched.
		if ((iCount < 0) || (iCount >= 350))	return;

		fVar[iCount] = ScriptableObject.CreateInstance<CElmDataCtrl>();
		// Each controller receives the owning CMap, its index, the signed position from rElmInfo
		// and the numeric name as a string.
		fVar[iCount].DoInit(MasterMap, iCount, PostionX, PostionY, strElmName);
	}
}

// 地圖 全部地圖 的控制
public class CGroundDataManager : MonoBehaviour
{
	const int C_ClearToGCCount		= 5;

	// 共通
	int m_iNextGroundNum = 0;	// 下一個地圖的號碼
	int m_iDataSize = 0;		// 資料量大小
	byte[] m_aryNextGroundData;	// 預讀地圖存取位置
	CMap m_cMapDataHandler;		// 進行地圖資料載入的 handler :
	int	m_iLoadCount = 0;		// 資料讀取次數

	//--------------------------------------------------
	void OnDestroy()
	{
		if (m_aryNextGroundData != null) { m_aryNextGroundData = null; }
	}

	//--------------------------------------------------
	// Use : 清除預讀地圖資料
	void DoClear()
	{
		// The scene number is reset to 0, so the next PrepareNextGround has no pending file to
		// cancel. The handler is dropped as well and must be passed again.
		m_iNextGroundNum = 0;
		m_iDataSize = 0;
		m_aryNextGroundData = null;
		m_cMapDataHandler = null;

		// m_iLoadCount is never reset. From the fifth clear onward, every clear also calls
		// DoOnceTryReleaseMem: clears 1 to 4 do not, while clears 5, 6 and later do.
		if ((++m_iLoadCount) >= C_ClearToGCCount)	g_Func.DoOnceTryReleaseMem();
	}

	//----------------------------------------------------
	// 啟動下一個地圖取得
	//----------------------------------------------------
	public bool PrepareNextGround(int iSceneNum, CMap cHandle = null)
	{
		// The pre-loading indicator is removed before a new request starts.
		if (WL.GameManager && WL.GameManager.NowLoadingPicMgr)	WL.GameManager.NowLoadingPicMgr.NeedShowLoadRemove("PreNowLoading");

		string strNowLoadingName = null;
		// A pending download for a different map number is cancelled, while a repeat of the same
		// number keeps it. For example, asking for 7 while 5 is pending cancels 5.map.
		if (m_iNextGroundNum != 0 && (m_iNextGroundNum != iSceneNum))
		{
			strNowLoadingName = m_iNextGroundNum + ".map";
			WL.CancelDownload(strNowLoadingName);
		}
		m_iNextGroundNum = iSceneNum;
		// The number is stored, and zero or negative is rejected only after any cancel, so a call
		// with 0 stops the pending download.
		if (m_iNextGroundNum <= 0) return false;
		// Passing no handler keeps whatever handler an earlier call registered.
		if (cHandle != null)	m_cMapDataHandler = cHandle;

		strNowLoadingName = m_iNextGroundNum + ".map";
		// The file is requested from Data/Map/ by number; for example, scene 12 asks for 12.map. A
		// null result from CallDownload returns false without showing the loading indicator.
		if (WL.CallDownload(strNowLoadingName, "Data/Map/", E_DownloadType.SinglePrefab, true, 28) != null)
		{
			if (WL.GameManager && WL.GameManager.NowLoadingPicMgr)	WL.GameManager.NowLoadingPicMgr.NeedShowLoadAdd(this);
			return true;
		}
		return false;
	}

	//-------------------------------------
	public void OnFailedDownloadDo()
	{
		// On failure the indicator is removed and the map-data scene need is decremented with
		// true, where the success path passes false.
		if (WL.GameManager)
		{
			if (WL.GameManager.NowLoadingPicMgr)	WL.GameManager.NowLoadingPicMgr.NeedShowLoadRemove(this);
			WL.GameManager.DecChangePlayerGameSceneNeed(E_ChangePlrSceneNeed.MapData, true);
		}
	}

	//-------------------------------------
	public void OnCompleteDownloadDo(COneDownloadRec cDnl)
	{
		try
		{
			if (WL.GameManager && WL.GameManager.NowLoadingPicMgr)	WL.GameManager.NowLoadingPicMgr.NeedShowLoadRemove(this);

			// When the download record, its WWW or its bundle is missing, the method returns
			// before unloading the bundle and before decrementing the map-data scene need.
			if ((cDnl == null) || (cDnl.CompleteWWW == null) ||
				(cDnl.CompleteWWW.assetBundle == null))	{	return;	}

			#region for Complete 地圖
			TextAsset asMap = cDnl.CompleteWWW.assetBundle.Load(cDnl.DownloadFileName) as TextAsset;

			if (asMap != null)
			{
				byte[] byData = asMap.bytes;
				m_iDataSize = Buffer.ByteLength(byData);

				// 繼續讀取地圖
				if (m_cMapDataHandler != null)
				{
					// With a CMap handler registered, the bytes are loaded at once and the manager
					// is cleared. Otherwise a copy waits in m_aryNextGroundData for
					// LoadPreparedToGround.
					m_cMapDataHandler.DoCompleteMapDataLoad(byData, m_iDataSize);
					DoClear();
				}
				else
				{
					m_aryNextGroundData = null;
					m_aryNextGroundData = new byte[m_iDataSize];
					// m_aryNextGroundData gets its own array of m_iDataSize bytes, filled from the
					// asset's data.
					Buffer.BlockCopy(byData, 0,	m_aryNextGroundData, 0,	m_iDataSize);
				}

				byData = null;
			}
			cDnl.CompleteWWW.assetBundle.Unload(true);
			#endregion for Complete 地圖

			if (WL.GameManager)	WL.GameManager.DecChangePlayerGameSceneNeed(E_ChangePlrSceneNeed.MapData, false);
		}
		catch (Exception ex)	{	WL.DebugLog.AddErrLog(this, ex); }
	}

	//--------------------------------------------------
	// Use : 用於地圖尚未讀取完畢, 但場景已經宣告要使用此地圖
	//--------------------------------------------------
	public bool LoadPreparedToGround(COneGroundData cGnd)
	{
		// Returns false when no map has been buffered, for instance when OnCompleteDownloadDo
		// already passed the data to a handler.
		if ((m_aryNextGroundData == null) || (m_iDataSize <= 0))	return false;

		// 執行地圖讀取作業
		cGnd.LoadGround(m_aryNextGroundData, m_iDataSize);

		DoClear();
		return true;
	}
}
}
