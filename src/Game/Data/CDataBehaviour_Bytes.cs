/*
 * Base for the game data managers: it fetches a data file from the download area, or from
 * Resources in the editor, and fills DataMap through the subclass's LoadDataFromBytes. The raw
 * bytes sit in a static field only for the length of that call, so LoadTextTable and BytesSize
 * work only from inside LoadDataFromBytes. Lookups through FindData never return null.
 */
using System;
using UnityEngine;

using Game.Type;
using Game.Download;

namespace Game.Data
{
	//---------------------------------------------
	// 遊戲資料管理的共同基底 : 由下載區的 Data/ 取得資料檔, 讀入 DataMap
	//---------------------------------------------
	public abstract class CDataBehaviour_Bytes : MonoBehaviour
	{
		// 資料檔在下載區的目錄
		public const string C_DataSubDir = "Data/";

		// 正在讀取的資料內容 (同一時間只讀一個檔)
		protected static byte[] sbAry_FCurrDataByte = null;

		// 資料內容
		public DataDictionary<ushort, IGameDataStruct> DataMap;

		// 資料檔名
		public abstract string DataFileName { get; }

		// 讀取資料內容
		public abstract bool LoadDataFromBytes();

		// 讀取完成後, 需要保留下載紀錄時的處理
		protected virtual FuncAfterDownloadDo FKeepDnlRecMethod { get { return null; } }

		// 是否已經讀入資料
		public bool IsLoaded { get; private set; }

		/// <summary>
		/// Outside a load the buffer is null, so this is 0.
		/// </summary>
		protected int BytesSize { get { return (sbAry_FCurrDataByte == null) ? 0 : sbAry_FCurrDataByte.Length; } }

		//---------------------------------------------
		// 向下載區要求資料檔
		//---------------------------------------------
		public virtual void DoDownload()
		{
			WL.CallDownload(DataFileName, C_DataSubDir, E_DownloadType.DataBytesPackage, false, 0);
		}

		//---------------------------------------------
		// 下載完成 : 讀入資料
		//---------------------------------------------
		public bool LoadFromDownload(COneDownloadRec cDnl)
		{
			if ((cDnl == null) || (cDnl.CompleteWWW == null))	return false;

			if (!LoadBytes(cDnl.CompleteWWW.bytes))	return false;
			// The keep-record hook runs only after a successful load.
			if (FKeepDnlRecMethod != null)	FKeepDnlRecMethod(cDnl);
			return true;
		}

		//---------------------------------------------
		// 編輯器模式 : 讀取專案內的資料檔 (Resources/Data/)
		//---------------------------------------------
		protected bool LoadLocalData()
		{
			// Drops the extension for Resources.Load, so Compound2Data.txt loads the asset
			// Data/Compound2Data.
			TextAsset asData = Resources.Load(C_DataSubDir + System.IO.Path.GetFileNameWithoutExtension(DataFileName)) as TextAsset;
			if (asData == null)	return false;
			return LoadBytes(asData.bytes);
		}

		//---------------
		private bool LoadBytes(byte[] aryBytes)
		{
			if (aryBytes == null)	return false;

			if (DataMap == null)	DataMap = new DataDictionary<ushort, IGameDataStruct>();
			// The old contents are cleared before parsing, so a failed load leaves an empty or
			// partly filled map and IsLoaded false.
			DataMap.Clear();

			// Shared by all subclasses; it is cleared right after the call so a later load cannot
			// see stale bytes.
			sbAry_FCurrDataByte = aryBytes;
			IsLoaded = LoadDataFromBytes();
			sbAry_FCurrDataByte = null;

			if (WL.IsDebug)	WL.DebugLog.AddLog(DataFileName + " 讀入 " + DataMap.Count + " 筆");
			return IsLoaded;
		}

		//---------------------------------------------
		// 文字資料表 : 每一列由 tReadOne 產生一筆紀錄, 以第一欄編號存入
		//---------------------------------------------
		protected bool LoadTextTable(Func<RTDATA, IGameDataStruct> tReadOne)
		{
			try
			{
				RTDATA tTable = new RTDATA(sbAry_FCurrDataByte, BytesSize);
				while (tTable.NextRow())
					DataMap[tTable.RowKey] = tReadOne(tTable);

				// A later row with the same key replaces the earlier one.
				return true;
			}
			catch (Exception ex)
			{
				WL.DebugLog.AddErrLog(this, ex);
				// Rows read before the exception stay in DataMap.
				return false;
			}
		}

		//---------------------------------------------
		// 找一筆紀錄, 找不到時為空紀錄
		//---------------------------------------------
		protected T FindData<T>(int iID) where T : IGameDataStruct, new()
		{
			// Ids outside 0..65535 cannot be ushort keys, so they get the empty record instead of
			// wrapping around.
			if ((DataMap == null) || (iID < 0) || (iID > ushort.MaxValue))	return new T();
			return (T)DataMap.FindOne((ushort)iID, new T());
		}
	}
}
