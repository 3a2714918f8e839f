/*
 * Creates each game-data manager as a component on this GameObject and publishes it through a
 * static property. Awake registers every manager except GroundData in a list. Update waits for the
 * pre-login downloads to finish, then starts each listed manager's download once. Finished
 * downloads come back through DoLoadFromDownload, which routes each one by file name. GroundData
 * is added outside the list, so it is neither started nor matched here.
 */
using System.Collections.Generic;
using UnityEngine;

using Game.Download;

namespace Game.Data
{
	//---------------------------------------------
	// 所有遊戲資料的管理 : 掛在 DataManagerObj 上
	//---------------------------------------------
	public class DataMgrs : MonoBehaviour
	{
		public static DataMgrs Handler { get; set; }

		public static CItemDataManager			ItemData { get; private set; }
		public static CNpcDataManager			NpcData { get; private set; }
		public static CSkillDataManager			SkillData { get; private set; }
		public static CSceneDataManager			SceneData { get; private set; }
		public static CMarkDataManager			MarkData { get; private set; }
		public static CMotionDataManager		MotionData { get; private set; }
		public static CFormulaDataManager		FormulaData { get; private set; }
		public static CCompound2DataManager		Compound2Data { get; private set; }
		public static CTalkDataManager			TalkData { get; private set; }
		public static CTransferPointDataManager	TransferPointData { get; private set; }
		public static CFightLightDataManager	FightLightData { get; private set; }
		public static CGroundDataManager		GroundData { get; private set; }

		// 伺服器清單在登入前就由 CGame 取得
		public static CServerIPData SerIPData { get { return (WL.GameManager != null) ? WL.GameManager.SerIPData : null; } }

		// 下載讀入的資料管理
		private List<CDataBehaviour_Bytes> m_tDataList = new List<CDataBehaviour_Bytes>();
		/// <summary>
		/// Set once the downloads have been started and never reset, so Update does nothing after
		/// that.
		/// </summary>
		private bool m_bDownloadCalled = false;

		//--------------------------------------------------
		void Awake()
		{
			Handler = this;

			ItemData = AddData<CItemDataManager>();
			NpcData = AddData<CNpcDataManager>();
			SkillData = AddData<CSkillDataManager>();
			SceneData = AddData<CSceneDataManager>();
			MarkData = AddData<CMarkDataManager>();
			MotionData = AddData<CMotionDataManager>();
			FormulaData = AddData<CFormulaDataManager>();
			Compound2Data = AddData<CCompound2DataManager>();
			TalkData = AddData<CTalkDataManager>();
			TransferPointData = AddData<CTransferPointDataManager>();
			FightLightData = AddData<CFightLightDataManager>();

			GroundData = gameObject.AddComponent<CGroundDataManager>();
		}

		//---------------
		private T AddData<T>() where T : CDataBehaviour_Bytes
		{
			// Managers join m_tDataList in creation order, which is also the order Update starts
			// their downloads in.
			T cData = gameObject.AddComponent<T>();
			m_tDataList.Add(cData);
			return cData;
		}

		//--------------------------------------------------
		// 登入前的下載 (下載路徑, 版本) 完成後, 才開始下載資料檔
		//--------------------------------------------------
		void Update()
		{
			if (m_bDownloadCalled || (WL.GameManager == null))	return;
			// A null pre-login handler is treated as finished, while an existing one must report
			// every download complete.
			if ((WL.GameManager.BeforeGameStartDownloadHandler != null) && !WL.GameManager.BeforeGameStartDownloadHandler.IsAllComplete)	return;

			m_bDownloadCalled = true;
			for (int i = 0; i < m_tDataList.Count; i++)
				m_tDataList[i].DoDownload();
		}

		//--------------------------------------------------
		void OnDestroy()
		{
			m_tDataList.Clear();
			// Every copy clears its own list, but only the published Handler resets the static
			// properties, so destroying a stray copy keeps the live managers reachable.
			if (Handler != this)	return;

			Handler = null;
			ItemData = null;
			NpcData = null;
			SkillData = null;
			SceneData = null;
			MarkData = null;
			MotionData = null;
			FormulaData = null;
			Compound2Data = null;
			TalkData = null;
			TransferPointData = null;
			FightLightData = null;
			GroundData = null;
		}

		//--------------------------------------------------
		// 資料檔下載完成 : 交給對應的資料管理讀入
		//--------------------------------------------------
		public bool DoLoadFromDownload(COneDownloadRec cDnl)
		{
			// A record whose DownloadFileName matches no listed manager's DataFileName is rejected
			// with false.
			CDataBehaviour_Bytes cData = FindByFileName(cDnl);
			if (cData == null)	return false;

			return cData.LoadFromDownload(cDnl);
		}

		//--------------------------------------------------
		public void OnFailedOneDownload(COneDownloadRec cDnl)
		{
			// This only logs the failure; nothing here retries or removes the record.
			if (cDnl != null)	WL.DebugLog.AddErrLog("資料檔下載失敗: " + cDnl.DownloadFileName);
		}

		//---------------
		private CDataBehaviour_Bytes FindByFileName(COneDownloadRec cDnl)
		{
			if (cDnl == null)	return null;

			for (int i = 0; i < m_tDataList.Count; i++)
			{
				if (m_tDataList[i].DataFileName == cDnl.DownloadFileName)	return m_tDataList[i];
			}
			return null;
		}
	}
}
