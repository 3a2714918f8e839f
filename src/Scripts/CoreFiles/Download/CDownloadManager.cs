/*
 * Runs a frame-driven download queue with Unity's WWW class, keyed by file name so that each name
 * has at most one active record and at most one waiting entry. StartNewDownload either starts a
 * WWW at once or hands the request to a CWaitDownloadManager on the same GameObject when new
 * downloads are paused or the active count has reached the cap. Each Update first polls the
 * records, then fires the success or failure callbacks given to Initialize, then destroys finished
 * records, and finally promotes waiting requests into the freed slots. Failed downloads are
 * retried up to a per-file limit, and names that keep failing can be kept out of later requests
 * for the rest of the session.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Game.Type;
using Game.Utility;
using Game.Data;

namespace Game.Download
{
    public class CDownloadManager : MonoBehaviour
    {
        #region EDIT FOR RELEASE

        private const string C_Default_DownloadPath = @"http://203.0.113.56/forDownloads/";
        /// <summary> 下載的資料類型 各平台的檔案位置 設定為不同的檔名區隔 </summary>
        private const string C_DownPathAdd_ANDROID = @"Android/";
        /// <summary>
        /// Only the Android folder is appended to URLs by DefineHackedSubDir, so this and the PC
        /// folder below are not part of any built URL.
        /// </summary>
        private const string C_DownPathAdd_IPHONE = @"iPhone/";
        private const string C_DownPathAdd_PC = @"PC/";
        /// <summary> 影片下載路徑差異 </summary>
        public const string C_DownPathAdd_ANDROID_mp4 = @"mp4/";
        /// <summary> bundle 的結尾一定是依造平台作法不一樣 </summary>
        private const string C_Default_UnityDownNameTail = @".unity3d";
        /// <summary> 有下載無版本檔 -- 嘗試下載重試次數 </summary>
        private const byte  C_ZeroVerFileRetryNum = 1;
        /// <summary> 下載進度最大可顯示為 99% - 避免出現 100% </summary>
        private const float C_MaxShowDownloadProgress = 99f;
        /// <summary> 本次同時最大下載數的預設值 </summary>
        private const int C_MaxDownloadPerManager = 30;
        /// <summary> 多次重新下載都無法成功 - 最高可重新下載次數 </summary>
        private const int C_MaxNotFileExistsRedownload = 30;

        #endregion

        #region LOCAL VAR
           
            // -------------------------------------------------------
            // 下載中 Info
            // -------------------------------------------------------
            // 下載中物件 (以檔名為 Key)
            private Dictionary<string, COneDownloadRec> m_tDownloadingMap = null;
            // 等待最大同時下載數 : 當下載最大數目已到而又有新的 Request 時啟用
            private CWaitDownloadManager m_cWaitingDownloadMgr = null;

            // -------------------------------------------------------
            // 暫存用
            // -------------------------------------------------------
            private List<string> m_tTempRecList = null;
            /// <summary>
            /// Shared enumerator reused by every loop over the active map; each loop takes a fresh
            /// one and disposes it, so two of these loops must never be nested.
            /// </summary>
            private Dictionary<string, COneDownloadRec>.Enumerator FEnuList;

            // -------------------------------------------------------
            // 暫存永不下載的檔名
            // -------------------------------------------------------
            private List<string> m_aryFailedNames = null;
            /// <summary>
            /// Names that AddOneFileNameToNeverDownloadList must never add to the failed list;
            /// filled by SignToAlwaysDownload.
            /// </summary>
            private List<string> m_aryAlwaysDownloadNames = null;

            // -------------------------------------------------------
            // 下載路徑
            // -------------------------------------------------------
            private string m_strDevelopUrlPath;
            /// <summary>
            /// Both URL roots come from LoadUrlPathFromFile or SetInUseUrlPath, and
            /// WL.IsDeveDownloadUrl picks one of them in DownloadUrlPath.
            /// </summary>
            private string m_strOfficialUrlPath;
            /// <summary>
            /// Lazily fetched from WL.GameManager through UsedURLData, so it stays null until a
            /// game manager exists.
            /// </summary>
            private CDownloadUrlPathData m_cDataScript = null;

            // -------------------------------------------------------
            // 重新下載次數
            // -------------------------------------------------------
            private byte m_byRedownloadAllowTimes;
            // -------------------------------------------------------
            // 下載數量
            // -------------------------------------------------------
    
            private ushort m_wMaxDownloadPerOnceUpdate = C_MaxDownloadPerManager;

            /// <summary> 暫停新下載 </summary>
            private bool m_bPauseUpWaitToDownload = false;

            /// <summary> 暫存刪除用 </summary>
            private List<string> m_tDelNameList = null;
            /// <summary> 一次完成數 多核心用 </summary>
            private int m_iDoCompletePerOnceUpd = 1; 
            /// <summary> 下載進度 </summary>
            private float m_fDownloadProgress = 0f;

            //處理下載完成的事後呼叫
            FuncAfterDownloadDo m_tHandleAfterDownload = null;
            /// <summary>
            /// Called once for each record that failed and could not be retried, just before
            /// ClearFinished destroys it.
            /// </summary>
            FuncAfterDownloadDo m_tHandleAfterFailureDownload = null;

        #endregion

        #region GET SET

            /// <summary>
            /// Retries the lookup on each read until it finds a value, so a game manager created
            /// later is still picked up.
            /// </summary>
            private CDownloadUrlPathData UsedURLData { get { 
                if(m_cDataScript == null && WL.GameManager != null) {
                     m_cDataScript = WL.GameManager.DownloadUrlPathData;
                }
                return m_cDataScript; } }


            /// <summary>
            /// 依平台決定
            /// </summary>
            private string DefineHackedSubDir { get {  return C_DownPathAdd_ANDROID; } }

            /// <summary>
            /// Created on first use, so this getter never returns null and the null checks made on
            /// it elsewhere never take effect.
            /// </summary>
            private Dictionary<string, COneDownloadRec> DownloadingMap { 
                get { 
                    if(m_tDownloadingMap == null){
                        m_tDownloadingMap = new Dictionary<string, COneDownloadRec>();
                        m_tDownloadingMap.Clear();
                    }
                    return m_tDownloadingMap; } }
            /// <summary> 統一使用這個變數存取刪除準備用的 (Read Only)</summary>
            protected List<string> DelNameList {  get { if(m_tDelNameList == null){m_tDelNameList = new List<string>();}return m_tDelNameList;} }

            /// <summary> 暫停新下載 </summary>
            public bool PauseNewDownload {   
                get { return m_bPauseUpWaitToDownload; } 
                set { m_bPauseUpWaitToDownload = value; }   
            }
            /// <summary>
            /// 下載時的資料夾路徑
            /// </summary>
            public string DownloadUrlPath{ get {
                // Builds the full folder URL, for example a root "base" becomes "base/Android/",
                // while a root already ending in "/" gets no second slash.
                string strPath=null;
                    if(WL.IsDeveDownloadUrl){
                        strPath = m_strDevelopUrlPath;
                    }else{
                        strPath = m_strOfficialUrlPath;
                    }
                    if(strPath.LastIndexOf(@"/") != strPath.Length - 1){ strPath+=@"/"; }
                    strPath += DefineHackedSubDir;
                    return strPath;
                }}

            /// <summary>
            /// 同時最大下載數 - Public Read Only
            /// </summary>
            public ushort MaxDownloadPerOnceUpdate{ 
                get { return m_wMaxDownloadPerOnceUpdate; } 
                // Written only through SetMaxDownloadPerOnceUpdate, which limits the value to
                // 1..30.
                private set { if(m_wMaxDownloadPerOnceUpdate != value){m_wMaxDownloadPerOnceUpdate = value;}  }
            }
            public int NowDownloadingCount { get { return DownloadingMap == null ? 0 : DownloadingMap.Count; } }
            /// <summary> 取得下載管理器總數 </summary>
            public int MgrTotalCount { get { 
                    // Counts both active records and queued requests, so a name moved from the
                    // queue into the active map is counted only once.
                    int iRex = NowDownloadingCount;
                     if (NowWaitingManager != null) { iRex += NowWaitingManager.WaitingCount; }
                    return iRex;
                    } }
            public CWaitDownloadManager NowWaitingManager {  get { if(m_cWaitingDownloadMgr == null) { m_cWaitingDownloadMgr = gameObject.GetComponent<CWaitDownloadManager>(); } return m_cWaitingDownloadMgr; } }

            /// <summary>
            /// 下載進度
            /// </summary>
            public float DownloadProgress {
                // Clamped only when read, so the value shown never passes 99 even when every
                // active record reports full progress.
                get{ return Mathf.Min(m_fDownloadProgress, C_MaxShowDownloadProgress); }
                private set{ m_fDownloadProgress = value; }
            }
            
            /// <summary>
            /// 允許重新下載次數 - PUBLIC READ ONLY
            /// </summary>
            public byte TryReDownloadLimit {   
                get { return m_byRedownloadAllowTimes; } 
                private set { m_byRedownloadAllowTimes = value; }   
            }

        #endregion

        #region Unity Messages

        /// <summary>
        /// 基本計算 - 依 CPU 核心數決定一次完成數
        /// </summary>
        private void Awake() {
             // Sets how many finished downloads DownloadFinishFuncCall may handle per frame: 8
             // cores give 4, while 1 core gives 0, which is raised to 1.
             m_iDoCompletePerOnceUpd = Mathf.Max(1, SystemInfo.processorCount / 2); //除2 大於 1 的整數
        }

        #endregion

        #region Base Methods

        /// <summary>
        /// 初始化 -
        /// </summary>
        public void Initialize(byte byMaxRedownload, FuncAfterDownloadDo tAfterFunc, FuncAfterDownloadDo tFailureDownFunc){
            // Must run before the first StartNewDownload, because the name lists created here are
            // read there and in Update without being created on demand.
            TryReDownloadLimit = byMaxRedownload;
            m_tHandleAfterDownload = tAfterFunc;
            m_tHandleAfterFailureDownload = tFailureDownFunc;

            // Adds the waiting-queue component to this GameObject; NowWaitingManager later finds
            // it through GetComponent once this cached field is lost.
            m_cWaitingDownloadMgr = gameObject.AddComponent<CWaitDownloadManager>() as CWaitDownloadManager;
            m_aryFailedNames = new List<string>();
            m_aryAlwaysDownloadNames = new List<string>();
            m_tTempRecList = new List<string>();
            LoadUrlPathFromFile();
            ClearDownloadingObj();
        }


        /// <summary>
        /// 當物件刪除後清除中所佔用清單
        /// </summary>
        private void OnDestroy(){
            ClearDownloadingObj();
            if(m_tDownloadingMap != null){
                m_tDownloadingMap = null;
            }
            if(m_tTempRecList != null){
                m_tTempRecList.Clear();
                m_tTempRecList = null;
            }
            if(m_aryFailedNames != null){
                m_aryFailedNames.Clear();
                m_aryFailedNames = null;
            }
            if(m_aryAlwaysDownloadNames != null){
                m_aryAlwaysDownloadNames.Clear();
                m_aryAlwaysDownloadNames = null;
            }
            // Runs after the active records have been destroyed and all the name lists released.
            CGame.LeaveScreenPermentMsg(this);
        }

        /// <summary>
        /// 刪除所有暫存物件
        /// </summary>
        private void ClearDownloadingObj(){
            // Destroys every active record, including ones not yet finished, without firing the
            // success or failure callbacks.
            if(DownloadingMap == null || DownloadingMap.Count <= 0){ return; }
            FEnuList = DownloadingMap.GetEnumerator();
            COneDownloadRec cDown = null;
            while(FEnuList.MoveNext()){
                cDown = FEnuList.Current.Value; 
                g_Func.DestroyAndGC(cDown, false, false, false);
                cDown = null;
            }
            FEnuList.Dispose();
            m_tTempRecList.Clear();   
            DownloadingMap.Clear();
        }


        /// <summary>
        /// 讀取下載目錄
        /// </summary>
        private void LoadUrlPathFromFile(){
            // When no URL data is available, or it fails to initialise, both roots stay as they
            // were until SetInUseUrlPath provides them.
            if(UsedURLData == null){ return; }

            if(!UsedURLData.Initialize()){return;}
            m_strDevelopUrlPath = UsedURLData.GetDownloadUrlPath(E_UrlPathAreaType.DEVELOP);
            // Only the development and HK area roots are loaded here.
            m_strOfficialUrlPath = UsedURLData.GetDownloadUrlPath(E_UrlPathAreaType.HK);
            DoLogMsg("Set Official path = " + m_strOfficialUrlPath);

        }

        #endregion

        #region Private Methods
        #region External Wrapping Calls

        /// <summary>
        /// 取得WWW 需要的完整檔名
        /// </summary>
        private string GetFileFullUrlName(string strFileName, string strUrlSubDir, bool bIsFullPath, bool bPacked){
            // Builds the URL passed to WWW: for a file "a", sub folder "x/" and root
            // "base/Android/", the result is "base/Android/x/a", and ".unity3d" is added when
            // bPacked is set.
            string strRedVal = strFileName;
            if(strUrlSubDir == null){strUrlSubDir = string.Empty;}

            // Names that already contain the folder URL, or are flagged as full paths, are used as
            // given, so a retried name does not get the root prefixed twice.
            if((!bIsFullPath) && strRedVal.IndexOf(DownloadUrlPath) < 0){
                strRedVal = DownloadUrlPath + strUrlSubDir + strRedVal;
                if(WL.IsDeveLogDownload){
                    if(WL.IsDebug){
                        WL.DebugLog.AddLog(strFileName + " 下載路徑=" + DownloadUrlPath + strUrlSubDir);
                    }
                }
            }
            // The bundle suffix is only added when missing, so names that already carry it are
            // left alone.
            if(bPacked && strRedVal.IndexOf(C_Default_UnityDownNameTail) < 0){ strRedVal += C_Default_UnityDownNameTail; }
            return strRedVal;
        }

        /// <summary>
        /// 取得下載中的物件 -- [已下載結束-但還在慢慢處理中的下載物件]
        /// </summary>
        private COneDownloadRec FindDownloading(string strFileName){
            // Only the active map is searched; queued requests are found through
            // FindOneInDownloadSystem or gGetDownloadingObj.
            if(DownloadingMap == null){ return null; }
            if(!DownloadingMap.ContainsKey(strFileName)){return null;}
            return DownloadingMap[strFileName];
        }
        /// <summary>
        /// 尋找所有下載物件
        /// </summary>
        private CBaseDownloadObj FindOneInDownloadSystem(string strFileName){
            // The active record takes priority over a queued entry with the same name.
            CBaseDownloadObj cRex = FindDownloading(strFileName);
            if(cRex == null && NowWaitingManager != null){
                cRex = NowWaitingManager.FindOne(strFileName);
            }
            return cRex;
        }

        /// <summary>
        /// 放置下載等待
        /// </summary>
        private CBaseDownloadObj AddOneToWaitingRec(string strFileName, string strSubDir, E_DownloadType eType, bool bPacked, int iUseType, bool bUseCache, bool bIsFullPath) {
            // The queue keeps every setting of the request, so DoUpNowWaitingToDownload can later
            // start it exactly as StartNewDownload would have.
            return NowWaitingManager.AddOneWaiting(strFileName, strSubDir, eType, bPacked, iUseType, bUseCache, bIsFullPath);
        }
        #endregion

        /// <summary>
        /// 執行下載
        /// </summary>
        private COneDownloadRec DoDownloadOne(string strFileName, string strUrlSubDir, E_DownloadType eDType, bool bPacked, int iUseType, bool bUseCache, bool bIsFullPath) {
            // Starts one WWW and records it in the active map, or returns the record already
            // active under that name so that no duplicate transfer starts.
            if (string.IsNullOrEmpty(strFileName)) { return null; } //沒東西下載 null;

            COneDownloadRec tRecDown = FindDownloading(strFileName);
            if (tRecDown != null) { return tRecDown; }

            WWW tWWWDown = null;
            try {
                string strFullUrlName = GetFileFullUrlName(strFileName, strUrlSubDir, bIsFullPath, bPacked);
                if (!bUseCache) {
                    DoLogMsg("開始下載(遠端): " + strFileName);
                    // Without cache, each call fetches from the server; with cache, the version
                    // from GetFileVersion lets Unity reuse a stored copy of that same version.
                    tWWWDown = new WWW(strFullUrlName);
                }else{
                    // Becomes 1 when no package version manager exists.
                    int iNowFileVer = GetFileVersion(strFileName);
                    DoLogMsg("開始下載(快取): " + strFileName + ", 版本號:" + iNowFileVer);
                    tWWWDown = WWW.LoadFromCacheOrDownload(strFullUrlName, iNowFileVer);
                }
            } catch (Exception E) {
                // URL building or WWW creation can throw; the partly created request is disposed
                // and null is returned, so nothing is added to the map.
                DoLogMsg(E);
                if (tWWWDown != null) {
                    tWWWDown.Dispose();
                    tWWWDown = null;
                }
                return null;
            }
            if (tWWWDown != null) { 
                tRecDown = COneDownloadRec.Create(strFileName, strUrlSubDir, tWWWDown, eDType, iUseType, bUseCache, bPacked, bIsFullPath);
                // The map key is the plain file name, not the full URL, so the same name under two
                // sub folders cannot be active at once.
                DownloadingMap.Add(strFileName, tRecDown);
            }
            return tRecDown;
        }
        
        /// <summary>
        /// Overload for names that always need the download folder prefixed.
        /// </summary>
        private COneDownloadRec DoDownloadOne(string strFileName, string strSubDir, E_DownloadType eDType, bool bPacked, int iUseType, bool bUseCache) {
            return DoDownloadOne(strFileName, strSubDir, eDType, bPacked, iUseType, bUseCache, false);
        }

        /// <summary>
        /// 永不要重新下載的檔名清單
        /// </summary>
        private void AddOneFileNameToNeverDownloadList(COneDownloadRec cRec) {
            // Decides whether a failed name is blocked for the rest of the session, which makes
            // CheckOneNoMoreDo and StartNewDownload refuse it.
            if (cRec == null) { return; }
            string strName = cRec.DownloadFileName;


            // Names marked by SignToAlwaysDownload are never blocked; their record's redownload
            // flags are cleared instead.
            if(m_aryAlwaysDownloadNames.IndexOf(strName) >= 0){
                cRec.DoForceClearCanRedownloadFlags();
                return;
            }

            // A name is blocked only once it reaches the not-found limit or the 30-retry cap; with
            // a limit of 3, a record with 2 not-found results and 5 retries is left unblocked.
            if (cRec.FileNotFoundCount < TryReDownloadLimit && cRec.RedownloadCount < C_MaxNotFileExistsRedownload){ return; }

            // Checks the list first so that each name appears in it only once.
            if (m_aryFailedNames.IndexOf(strName) < 0) {
                m_aryFailedNames.Add(strName);
                DoLogMsg(@"檔案" + strName + "已經列入本次遊戲永不下載清單");
            }
        }
        private void DoLogMsg(object message) {
            // Writes only when both the download-log flag and the debug flag are on; otherwise the
            // message is dropped.
            if (!WL.IsDeveLogDownload) { return; } //相關除錯資訊關閉
            if (WL.IsDebug) { WL.DebugLog.AddLog(message.ToString()); }
        }

        /// <summary>
        /// 取得檔案版本號
        /// </summary>
        private int GetFileVersion(string strDownloadFileName) {
            // Falls back to version 1 when no version manager exists; a version of 0 or less
            // lowers the retry limit in TryRedownloadFailed to one attempt.
            if (WL.GameManager.PackageVersionManager == null) { return 1; }
            return WL.GameManager.PackageVersionManager.GetPackageVersion(strDownloadFileName);
        }
        #endregion

        #region Update
        /// <summary>
        /// The order matters: statuses are polled to fill m_tTempRecList, callbacks consume that
        /// list, ClearFinished destroys the records only after their callbacks have run, and only
        /// then are waiting requests started in the freed slots.
        /// </summary>
        private void Update(){
            UpdateAllObjStatus();
            DownloadFinishFuncCall();
            ClearFinished();
            DoUpNowWaitingToDownload();
        }

        /// <summary>
        /// 更新所有物件狀態 - 若有從 "未完成中"轉換到"其他狀態"時 會列入下個處理 Call清單中
        /// </summary>
        /// <returns></returns>
        private bool UpdateAllObjStatus() {
            // Returns true when at least one record is Complete or Error, or has just left
            // NotFinish/Unknown; those names go into m_tTempRecList for DownloadFinishFuncCall.
            if (NowDownloadingCount <= 0) { return false; } //無物件時不動作

            m_tTempRecList.Clear();
            // Progress is worked out again from zero on every pass, so removed records stop adding
            // to it.
            DownloadProgress = 0f;
            float fProgressAddInMem = 0f;

            FEnuList = DownloadingMap.GetEnumerator();
            while (FEnuList.MoveNext()) {
                if (string.IsNullOrEmpty(FEnuList.Current.Key)) { continue; } //唯一值為空則不處理
                if (FEnuList.Current.Value == null) { continue; } //物件為空則不處理
                if (FEnuList.Current.Value.Deleted) { continue; }
                //完成不處理,錯誤不處理
                if (FEnuList.Current.Value.DownloadStatus == E_DownloadStatus.Complete || FEnuList.Current.Value.DownloadStatus == E_DownloadStatus.Error) { m_tTempRecList.Add(FEnuList.Current.Key); continue; }

                E_DownloadStatus eOldStatus = FEnuList.Current.Value.DownloadStatus;

                // CMW.ListLogMem runs only while no record has been listed yet, and CMW.DeleteLast
                // runs if the list is still empty after the status poll.
                if (m_tTempRecList.Count <= 0) {
                    CMW.ListLogMem(true);
                }
                FEnuList.Current.Value.DoUpdateDownloadStatus();

                if (FEnuList.Current.Value.DownloadStatus != eOldStatus) {
                    if (FEnuList.Current.Value.DownloadStatus != E_DownloadStatus.NotFinish && FEnuList.Current.Value.DownloadStatus != E_DownloadStatus.Unknown) {
                        m_tTempRecList.Add(FEnuList.Current.Key);
                    }                 
                }

                if (m_tTempRecList.Count <= 0) {
                    CMW.DeleteLast();
                }
                //錯誤的物件不計算進度
                if (FEnuList.Current.Value.DownloadStatus == E_DownloadStatus.Error) { continue; }
                if (FEnuList.Current.Value.DataType != E_DownloadType._PureUrl) {
                    fProgressAddInMem += FEnuList.Current.Value.DownloadProgress;
                }
            }
            FEnuList.Dispose();

            // The divisor counts every record in the map, including finished and failed ones that
            // add nothing: with three records where two report 50 and one is complete, the result
            // is 100 / 3 ≈ 33.3.
            if (DownloadingMap.Count != 0 && fProgressAddInMem > 0) { DownloadProgress = fProgressAddInMem / DownloadingMap.Count; }

            return m_tTempRecList.Count > 0;
        }

        /// <summary>
        /// 在一個 Update Call 內處理多筆 Finish 的變數
        /// </summary>
        private void DownloadFinishFuncCall() {
            // Processes the names listed by UpdateAllObjStatus, firing callbacks and marking
            // records Deleted so that ClearFinished can remove them.
            if (DownloadingMap == null) { return; }
            if (NowDownloadingCount <= 0) { return; } //無物件時不動作
            if (m_tTempRecList == null || m_tTempRecList.Count <= 0) { return; }

            COneDownloadRec tOneDownload = null;
            try {
                int iPerDoCount = 0;
                for (int i = 0, iLen = m_tTempRecList.Count; i < iLen; i++) {

                    // Indexes the map directly; the names are safe because ClearFinished, the only
                    // place that removes entries during Update, runs after this method.
                    tOneDownload = DownloadingMap[m_tTempRecList[i]];
                    if (tOneDownload == null || tOneDownload.Deleted) { continue; }

                    switch (tOneDownload.DownloadStatus) {
                        case E_DownloadStatus.Complete:
                            DoLogMsg(tOneDownload.DownloadFileName + "下載成功!");         
                            if (m_tHandleAfterDownload != null) { 
                                // A success counts toward the per-frame quota only when a handler
                                // exists, but the record is marked Deleted either way.
                                iPerDoCount ++;
                                m_tHandleAfterDownload(tOneDownload);
                            }
                            tOneDownload.Deleted = true;
                            break;
                        case E_DownloadStatus.Error:

                            DoLogMsg(tOneDownload.DownloadFileName + "下載失敗!");
                            if(tOneDownload.CompleteWWW != null){
                                DoLogMsg("錯誤訊息:" + tOneDownload.CompleteWWW.error);
                            }
                            // A failed record that was restarted stays in the map with its new
                            // WWW; only one that cannot be retried counts toward the quota, is
                            // marked Deleted and goes to the failure handler.
                            if (!TryRedownloadFailed(tOneDownload)) {
                                iPerDoCount ++;
                                tOneDownload.Deleted = true;
                                if(m_tHandleAfterFailureDownload != null){
                                    m_tHandleAfterFailureDownload(tOneDownload);
                                }
                            }
                            break;
                    }
                    if (tOneDownload.Deleted && !string.IsNullOrEmpty(tOneDownload.DownloadFileName)) { DelNameList.Add(tOneDownload.DownloadFileName); }
                    // Stops once the handled count passes the quota, so with a quota of 4 at most
                    // 5 records are handled in one frame; the rest are listed again by
                    // UpdateAllObjStatus next frame.
                    if (iPerDoCount > m_iDoCompletePerOnceUpd) { break; } //多核心就多處理
                }
                // Clearing is skipped when an exception is caught, but UpdateAllObjStatus clears
                // the list again on the next frame that has active records.
                m_tTempRecList.Clear();
            } catch (Exception E) {
                WL.DebugLog.LogError("DownloadFinishFuncCall Err: " + E);
            }
        }

        /// <summary>
        /// 將 Update 時已經該排除的接排除
        /// </summary>
        private void ClearFinished() {
            // Destroys and removes each record named in DelNameList, which is filled by
            // DownloadFinishFuncCall and CancelOneDownload.
            int iNowCount = DelNameList.Count;
            if (iNowCount <= 0) { return; } //無物件時不動作

            string strFileName = null;
            COneDownloadRec cRec = null;
            // Walks from the end so that removing entries during the loop does not shift the ones
            // still to be visited.
            for (int i = iNowCount - 1; i >= 0; i--) {
                strFileName = DelNameList[i];

                if (!string.IsNullOrEmpty(strFileName) && DownloadingMap.ContainsKey(strFileName)) {
                    cRec = DownloadingMap[strFileName];
                    g_Func.DestroyAndGC(cRec, false, false, false);
                    DownloadingMap.Remove(strFileName);
                }
                // The name is removed even when no map entry is left, so stale names do not build
                // up.
                DelNameList.Remove(strFileName);
            }
        }

        /// <summary>
        /// 如果下載失敗時嘗試重新下載
        /// </summary>
        private bool TryRedownloadFailed(COneDownloadRec cRec) {
            // A limit of 0 turns off all retries, so every error goes straight to the failure
            // handler.
            if (TryReDownloadLimit <= 0) { return false; }
            if (cRec == null) { return false; }
            // Names already blocked for the session are never retried.
            if (m_aryFailedNames != null && m_aryFailedNames.IndexOf(cRec.DownloadFileName) >= 0) {
                DoLogMsg(cRec.DownloadFileName + "下載失敗,但已超過次數故取消重新下載");
                return false;
            }

            string strFileName = null;
            int iFileVer = GetFileVersion(cRec.DownloadFileName);
            byte byLimit = TryReDownloadLimit;
            // Files with a version of 0 or less get only one retry, whatever limit was passed to
            // Initialize.
            if (iFileVer <= 0) { byLimit = C_ZeroVerFileRetryNum; }

            //重新下載次數到達限制時 || 沒檔案次數超過上限
            if (cRec.RedownloadCount >= byLimit || cRec.FileNotFoundCount >= byLimit) { return false; }

            strFileName = GetFileFullUrlName(cRec.DownloadFileName, cRec.UrlSubDirName, cRec.IsFullPathName, cRec.IsPackedFile);
            WWW cWWW = null;

            string strDebugMsg = string.Empty;
            // After the limit check above, the branch is chosen by DownToCache: non-cache records
            // fetch fresh from the server, while cache records go through the versioned cache with
            // the same version lookup.
            if (!cRec.DownToCache || cRec.RedownloadCount >= byLimit) {
                cWWW = new WWW(strFileName);
                strDebugMsg = "從遠端重新下載" + strFileName;
            } else if (cRec.RedownloadCount < byLimit) {
                cWWW = WWW.LoadFromCacheOrDownload(strFileName, iFileVer);
                strDebugMsg = "從快取重新下載" + cRec.DownloadFileName;
            }
            // Reuses the existing record with the new request, so it stays in the map under the
            // same name instead of being added again.
            cRec.RestartDownRec(cWWW, true);
            DoLogMsg(strDebugMsg + ",次數:" + cRec.RedownloadCount);
            return true;
        }
        #endregion

        #region Wrapping Call For Upper Clients
        /// <summary>
        /// 處理等待下載
        /// </summary>
        private void DoUpNowWaitingToDownload() {
            // Pausing only stops new requests from being promoted; active downloads keep running.
            if(PauseNewDownload){ return; }
            if(MaxDownloadPerOnceUpdate > 0 && NowDownloadingCount >= MaxDownloadPerOnceUpdate){ return;  }
            if(NowWaitingManager == null || NowWaitingManager.WaitingCount <= 0){ return; }
            // Reads the count once, so the loop runs at most that many times even if the queue
            // changes while it runs; the capacity is checked again on each pass.
            int iWaitCount = NowWaitingManager.WaitingCount;
            for(int i = 0; i < iWaitCount; i++){
                if(MaxDownloadPerOnceUpdate > 0 && NowDownloadingCount >= MaxDownloadPerOnceUpdate){ break;  }
                CDownloadWaitingObj cNowNum = NowWaitingManager.GetZeroWait();
                if(cNowNum == null){ continue; }
                // Starts the entry with the settings it was queued with, then takes it off the
                // queue even if DoDownloadOne returned null, so a request that fails to start is
                // dropped rather than retried.
                DoDownloadOne(cNowNum.MainFileName, cNowNum.UrlSubDirName, cNowNum.DownType, cNowNum.IsDownPacked, cNowNum.OutsideUseType, cNowNum.IsUseCacheSave, cNowNum.IsFullPath);
                NowWaitingManager.DoRemove(cNowNum.MainFileName);
            };
        }

        /// <summary>
        /// 指定檔名為總是允許重新下載清單
        /// </summary>
        public void SignToAlwaysDownload(string strDownloadFileName) {
            try {
                // Adds each name only once; before Initialize the list is null and the call does
                // nothing.
                if (m_aryAlwaysDownloadNames != null && m_aryAlwaysDownloadNames.IndexOf(strDownloadFileName) < 0) {
                    m_aryAlwaysDownloadNames.Add(strDownloadFileName);
                }
            } catch (Exception E) {
                WL.DebugLog.AddErrLog(this, E);
            }
        }

        /// <summary>
        /// The development root is always replaced, while the official root is replaced, and
        /// logged, only when it changes.
        /// </summary>
        public void SetInUseUrlPath(bool bIsDevelop, string strURLPath){
            if(bIsDevelop){
                m_strDevelopUrlPath = strURLPath;
            }else if(m_strOfficialUrlPath != strURLPath){
                DoLogMsg("Set Official path = " + strURLPath);
                m_strOfficialUrlPath = strURLPath;
            }
        }

        /// <summary>
        /// 設定同時最大下載數
        /// </summary>
        public void SetMaxDownloadPerOnceUpdate(ushort wVal) {
            // 0 or anything above 30 becomes 30, so 50 gives 30 and 10 stays 10.
            if (wVal <= 0 || wVal > C_MaxDownloadPerManager) { wVal = C_MaxDownloadPerManager; }
            MaxDownloadPerOnceUpdate = wVal; 
        }

        /// <summary>
        /// 檢查檔名是否在永不下載清單中
        /// </summary>
        public bool CheckOneNoMoreDo(string strCheckFileName) {
            // Returns true only for names added to the failed list by
            // AddOneFileNameToNeverDownloadList.
            if (m_aryFailedNames.IndexOf(strCheckFileName) >= 0) { return true; }
            return false;
        }

        /// <summary>
        /// Looks in the active map first, then in the waiting queue, returning null when the name
        /// is in neither.
        /// </summary>
        public CBaseDownloadObj gGetDownloadingObj(string strCheckFileName){
            CBaseDownloadObj cRex = FindDownloading(strCheckFileName);
            if(cRex != null){ return cRex; }
            if(NowWaitingManager != null){ cRex = NowWaitingManager.FindOne(strCheckFileName); }
            return cRex;
        }

        /// <summary>
        /// 取消下載
        /// </summary>
        public bool CancelOneDownload(string strDownFileName){
            // A queued request is just removed, so it never starts and no callback fires for it.
            if(NowWaitingManager != null && NowWaitingManager.WaitingCount > 0){
                if(NowWaitingManager.DoRemove(strDownFileName)){ return true; }
            }

            COneDownloadRec cRecDown = FindDownloading(strDownFileName);
            if (cRecDown == null) { return false; }
            if (cRecDown.Deleted) { return false; }
            // An active record is cancelled and marked Deleted at once, so DownloadFinishFuncCall
            // skips it and no success or failure callback fires; ClearFinished destroys it on the
            // next Update.
            cRecDown.CancelDownloadDo();
            cRecDown.Deleted = true;
            DelNameList.Add(cRecDown.DownloadFileName);
            // Drops the record's link to its next handler so that nothing is passed on from the
            // cancelled download.
            if (cRecDown.NextHandleManager != null) { cRecDown.NextHandleManager = null; }
            return true;
        }

        /// <summary>
        /// 呼叫開始下載
        /// </summary>
        /// <param name="strFileName">檔案名稱</param>
        public CBaseDownloadObj StartNewDownload(string strFileName, string strSubDir, E_DownloadType eDType, bool bPacked, int iUseType, bool bUseCache, bool bIsFullPath) {
            try{
                // If the name is already active or queued, the existing object is returned, so
                // repeated requests share one download.
                CBaseDownloadObj cFindDown = FindOneInDownloadSystem(strFileName);
                if(cFindDown != null){ return cFindDown; }
                // Blocked names return null without being queued.
                if (CheckOneNoMoreDo(strFileName)) { return null; }
                bool bIsWaiting = false;
                if(PauseNewDownload){
                    bIsWaiting = true;
                }else if(NowDownloadingCount >= MaxDownloadPerOnceUpdate){
                    bIsWaiting = true;
                }
                // Returns the active record or the waiting entry, both as CBaseDownloadObj, or
                // null when starting failed or an exception was caught.
                return bIsWaiting ? AddOneToWaitingRec(strFileName, strSubDir, eDType, bPacked, iUseType, bUseCache, bIsFullPath) : DoDownloadOne(strFileName, strSubDir, eDType, bPacked, iUseType, bUseCache, bIsFullPath);
            }catch(Exception E){
                WL.DebugLog.AddErrLog(this, E);
                return null;
            }
        }
        #endregion
    }

	
}
