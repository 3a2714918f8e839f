/*
 * Keeps downloaded WWW results in memory under a stream name and loads assets out of their asset
 * bundles. CDownStreamInfo wraps one WWW with its download type and a CanDelete flag, and unloads
 * and disposes it when destroyed. CStreamManager holds these wrappers in a dictionary and searches
 * them by exact name, then across streams of a type, then by bare file name. It caches misses so
 * repeated failing lookups return at once. Streams leave singly through FreeDownloadedStream or in
 * bulk through ClearNeedDeleteStreams once a lookup has flagged them.
 */
using System;
using System.Collections.Generic;

using Game.Type;
using Game.Data;
using Game.Utility;

using UnityEngine;

using QUARANIA;

// Stream obj Manager

// the stream file container obj
public class CDownStreamInfo : CBaseClientObj {

    /// <summary>
    /// Its assetBundle is null for plain byte downloads, which every accessor treats as holding
    /// nothing.
    /// </summary>
    public WWW FContainWWW;
    public bool CanDelete = false ;

    public E_DownloadType eDownType = E_DownloadType.None ;

    public CDownStreamInfo() {

    }

    /// <summary>
    /// CreateInstance runs OnEnable, which resets every field, before returning, so the WWW and
    /// type must be assigned afterwards.
    /// </summary>
    public static CDownStreamInfo Create(WWW cwww ,E_DownloadType eType ) {

        if (cwww == null ) {
            return null;
        }

        CDownStreamInfo FNewGs = UnityEngine.ScriptableObject.CreateInstance<CDownStreamInfo>();
        FNewGs.FContainWWW = cwww;
        FNewGs.eDownType = eType ;
        
        return FNewGs;

    }

    protected override void OnEnable() {

        base.OnEnable();
        FContainWWW = null;
        CanDelete = false;
        eDownType = E_DownloadType.None;

    }

    /// <summary>
    /// Unload(true) also destroys objects already loaded from the bundle, so assets handed out by
    /// GetTObject become invalid with the wrapper.
    /// </summary>
    protected override void OnDestroy() {

        if ( FContainWWW != null ) {

            if (FContainWWW.assetBundle != null ) {

                 //  清除，只用完，就清了
                FContainWWW.assetBundle.Unload(true);
            } else {

                // 这些都是 .bytes 文件，没必要清了，不能清
            } 

            FContainWWW.Dispose();
            FContainWWW = null;

        } 

        base.OnDestroy();
    }

    /// <summary>
    /// Returns null with no WWW, no bundle or no entry of that name; the as-cast also yields null
    /// when the asset is not a T.
    /// </summary>
    public T GetTObject<T>(string strObjectName ) where T : UnityEngine.Object {

        T FRetA = null;

        if (FContainWWW != null ) {
            if (FContainWWW.assetBundle != null) {
                if (FContainWWW.assetBundle.Contains(strObjectName)) {
                    FRetA = FContainWWW.assetBundle.Load(strObjectName, typeof(T)) as T;
                }
            }
        } 

        return FRetA;
    }


    public AudioClip GetAudioClip( string strAudioClipName ) {
        return GetTObject<AudioClip>(strAudioClipName);
    }

    public Texture GetTexture(string strTextureName ) {

        return GetTObject<Texture>(strTextureName);
    }

    public GameObject GetPrefabObj(string strPrefabName ) {

        return GetTObject<GameObject>(strPrefabName);

    }

    public bool Contains( string _strObjName ) {

        bool FIsA = false;

        if (FContainWWW != null ) {
            if (FContainWWW.assetBundle != null ) {

                FIsA = FContainWWW.assetBundle.Contains(_strObjName);        
            }
        }

        return FIsA;
    }
}

//  单机单机版所有的 UnityEngine.WWW 另存这个管理器
public class CStreamManager : MonoBehaviour {

    /// <summary>
    /// The first stream added under a name is kept; later ones with that name are ignored.
    /// </summary>
    private Dictionary<string, CDownStreamInfo> DictDownloadedStreams = new Dictionary<string, CDownStreamInfo> ();

    private const byte C_ClearNumTryCallGC = 20; // 二十次清理，叫一次 gc
    private byte m_byClearCount = 0;

    /// <summary>
    /// Shared by OnDestroy, GetTObjInStream and ClearNeedDeleteStreams; each assigns it fresh and
    /// disposes it, and GetTObjInStream recurses only after its own loop ends.
    /// </summary>
    private Dictionary<string, CDownStreamInfo>.Enumerator FStreamSearchEnu;

    private List<string> FNoExistList = new List<string>();

    /// <summary>
    /// Afterwards both collections are null, so FreeDownloadedStream returns false.
    /// </summary>
    void OnDestroy() {
        
		if (FNoExistList != null) {
            FNoExistList.Clear();
            FNoExistList = null;
        }

        if (DictDownloadedStreams != null) {
            if (DictDownloadedStreams.Count > 0) {

                CDownStreamInfo FSearchWWW = null;

                FStreamSearchEnu = DictDownloadedStreams.GetEnumerator();
                while (FStreamSearchEnu.MoveNext()) {

                    FSearchWWW = FStreamSearchEnu.Current.Value;

                    g_Func.DestroyAndGC(FSearchWWW, false, false, false);

                }
                FStreamSearchEnu.Dispose();

                DictDownloadedStreams.Clear();

            }
            DictDownloadedStreams = null;
        }

    }

    private bool CheckedNotExists(string strObjName , Type T  ) {

        if (FNoExistList.Count <= 0) {
            return false;
        }

        string FNotExistKey = GetNotExistKey(strObjName ,T);
        return FNoExistList.Contains(FNotExistKey);
    }

    // 记录为，不存在
    private void RecToNoExists( string strObjName , Type T ) {

        string FNotExistKey = GetNotExistKey(strObjName, T);
        if (!FNoExistList.Contains(FNotExistKey)) {
            FNoExistList.Add(FNotExistKey);
        }

    }

    /// <summary>
    /// Only the name is trimmed and the type gives its full name, e.g. " hero.png" as Texture
    /// becomes "hero.png_UnityEngine.Texture".
    /// </summary>
    private string GetNotExistKey( string strName , Type T ) {

        return strName.Trim() + "_" + T.ToString();
    }

    public bool CheckIsContainStream(string strStreamName) {

        return DictDownloadedStreams.ContainsKey(strStreamName);

    }
 
	public void AddDownloadedStream(string strStreamName, WWW downloadedWWW, E_DownloadType eType  ) {

        if (string.IsNullOrEmpty(strStreamName) || downloadedWWW == null) {
            return;
        }

        if (CheckIsContainStream(strStreamName)) {
            return;
        }

        CDownStreamInfo FNewDsi = CDownStreamInfo.Create( downloadedWWW , eType );

        if (FNewDsi == null) {
            return;
        }

        DictDownloadedStreams.Add(strStreamName, FNewDsi);

        // 如果添加的是多对象的，都清一次记录
        if (eType == E_DownloadType.MultiPictures || eType == E_DownloadType.MultiSound ) {

            // 添加了几个进去，清一次记录
            FNoExistList.Clear();

        } else {

            // 添加的是单对象的，如果它在不存的列表里，直接删除
            if (FNoExistList.Count > 0) {

                // Walks backwards so RemoveAt shifts only checked entries. The test is a substring
                // match, so adding "icon" also drops "bigicon_UnityEngine.Texture".
                int k = FNoExistList.Count - 1;
                for (int i = k; i >= 0; i--) {

                    // 如果包含这个名字..
                    if (FNoExistList[i].IndexOf(strStreamName) >= 0) {

                        FNoExistList.RemoveAt(i);

                    }

                }
            }
        }


    }

    /// <summary>
    /// Searches in stages, each in its own try so a logged exception lets the next stage run: exact
    /// key, scan of all streams, bare file name, then recording a miss. None as eCheckType matches
    /// any stream type.
    /// </summary>
    public T GetTObjInStream <T> ( string strObjectName , E_DownloadType eCheckType , bool bSetDel = false) where T : UnityEngine.Object {

        if (string.IsNullOrEmpty(strObjectName)) {
            return null;
        }

        // 我请求过的，是不存在的，就不请求了
        if (CheckedNotExists(strObjectName , typeof(T))) {
            return null ; 
        }

        T FRetA = null;

        CDownStreamInfo FSearchWWw = null;

        // 先找完全相同的，如果连名字都不相同，肯定是找相似的
        try {
            if (DictDownloadedStreams.ContainsKey(strObjectName)) {

                FSearchWWw = DictDownloadedStreams[strObjectName];

                // Here the asset must share the stream's own name; other asset names are found
                // only by the scan.
                if ( eCheckType == E_DownloadType.None || FSearchWWw.eDownType == eCheckType) {

                    FRetA = FSearchWWw.GetTObject<T>(strObjectName);
                }
            }
        } catch ( Exception EA_1 ) {
            DebugLog.AddErrLog(this,EA_1);
        }

        // 如果不存在，则找相似的 
        // 先找类型和名字相同的，如果在没有 或者找不到 就找扩展名不同的
        // 大量的遍历，这些函数不要在 Update 里找..
        try {

            // The scan revisits the exact stream too; the first matching stream in dictionary
            // order wins.
            if (FRetA == null && DictDownloadedStreams.Count > 0 ) {

                FStreamSearchEnu = DictDownloadedStreams.GetEnumerator();
                while (FStreamSearchEnu.MoveNext()) {

                    FSearchWWw = FStreamSearchEnu.Current.Value;

                    if (FSearchWWw == null ) {
                        continue;
                    }

                    if ( eCheckType != E_DownloadType.None && FSearchWWw.eDownType != eCheckType ) {

                        // 类型不相同，直接跳过
                        continue;
                    }

                    FRetA = FSearchWWw.GetTObject<T>(strObjectName);
                    // Unity's bool test treats a destroyed object as missing; clearing FSearchWWw
                    // keeps a failed stream from being flagged below.
                    if (!FRetA) {
                        FSearchWWw = null;
                    } else {
                        // 如果目标不是空的，切的类型正确的话，跳出，
                        break;
                    }

                } // 遍历 End

                FStreamSearchEnu.Dispose();

            }

        } catch (Exception EA_2 ) {

            DebugLog.AddErrLog(this, EA_2);
        }


        // An object found by the retry below is flagged inside that recursive call instead.
        if (FRetA != null && bSetDel && FSearchWWw != null ) {

            FSearchWWw.CanDelete = true;
        }

        // 如果真一点没找到，去名字最多匹配 /cdn/xxxx/yyyy_1.Texture --> yyyy_1
        try {
            if (FRetA == null  ) {

                // E.g. "ui/hero.png" becomes "hero"; recursion stops once stripping changes
                // nothing.
                string FNewSearchName = System.IO.Path.GetFileNameWithoutExtension(strObjectName);

                if (!string.Equals(FNewSearchName, strObjectName)) {

                    FRetA = GetTObjInStream<T>(FNewSearchName, eCheckType , bSetDel );

                }
            }
        } catch (Exception EA_3) {
            DebugLog.AddErrLog(this, EA_3);
        }

        // 如果还没找见，就记录起来，
        try {
            if (FRetA == null  ) {

                // A failed retry has already recorded the stripped name too, so both stay cached
                // until AddDownloadedStream drops them.
                RecToNoExists(strObjectName, typeof(T) );
            }
        } catch ( Exception EA_5) {
            DebugLog.AddErrLog(this, EA_5);
        }

        return FRetA;

    }

	public Texture GetTexture( string strTextureName ) {
		
		return GetTObjInStream<Texture>(strTextureName, E_DownloadType.None );
		
	}

    /// <summary>
    /// Exact key only, without fallbacks; the WWW remains owned by the manager and is disposed when
    /// its stream is freed.
    /// </summary>
    public WWW GetOneWWW(string strObjName) {

        if (string.IsNullOrEmpty(strObjName)) {
            return null;
        }

        if (DictDownloadedStreams.Count <= 0) {
            return null;
        }

        if (DictDownloadedStreams.ContainsKey(strObjName)) {

            return DictDownloadedStreams[strObjName].FContainWWW;

        }
        return null;


    }

    public bool ContainSingleObj(string strDownloadObjName) {

        return (DictDownloadedStreams.ContainsKey(strDownloadObjName));
    }

    public GameObject GetPrefabObj(string strPrefabName, bool bSetDelete) {

        GameObject FRetGo = GetTObjInStream<GameObject>(strPrefabName , E_DownloadType.None , bSetDelete );

        return FRetGo;
    }

    public void ClearNeedDeleteStreams() {

        if (DictDownloadedStreams.Count <= 0) {
            return;
        }

        List<string> FDeleteName = new List<string>();

        // Keys are removed after the loop because a Dictionary cannot change while enumerated.
        FStreamSearchEnu = DictDownloadedStreams.GetEnumerator();
        while (FStreamSearchEnu.MoveNext()) {

            if (FStreamSearchEnu.Current.Value == null) {
                continue;
            }

            if (FStreamSearchEnu.Current.Value.CanDelete) {

                FDeleteName.Add(FStreamSearchEnu.Current.Key);

                g_Func.DestroyAndGC(FStreamSearchEnu.Current.Value, false, false ,  false );
            }

        } // while end...
        FStreamSearchEnu.Dispose();

        int j = FDeleteName.Count - 1;
        for (int i = j; i >= 0; i--) {

            DictDownloadedStreams.Remove(FDeleteName[i]);

        }

        FDeleteName.Clear();

    }


    /// <summary>
    /// Removes the entry before destroying the wrapper, so the dictionary never holds a destroyed
    /// one.
    /// </summary>
    public bool FreeDownloadedStream(string strStreamName) {

        if (string.IsNullOrEmpty(strStreamName)) {
            return false;
        }

        if (DictDownloadedStreams == null) {
            return false;
        }

        if (!DictDownloadedStreams.ContainsKey(strStreamName)) {
            return false;
        }

        CDownStreamInfo FClearStreamInfo = DictDownloadedStreams[strStreamName];

        DictDownloadedStreams.Remove(strStreamName);

        g_Func.DestroyAndGC(FClearStreamInfo, false, false , false );
        FClearStreamInfo = null;

        // Every 20th successful free calls DoOnceTryReleaseMem, e.g. frees 20, 40, 60.
        m_byClearCount++;
        if (m_byClearCount >= C_ClearNumTryCallGC ) {

            g_Func.DoOnceTryReleaseMem(false);
            m_byClearCount = 0;

        }

        return true;

    }
}
