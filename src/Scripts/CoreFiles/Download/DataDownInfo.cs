using UnityEngine;
using Game.Type;
using Game.Utility;

namespace Game.Download
{
    /// <summary>
    /// 單一個下載物件結構
    /// </summary>
    public struct rOneDownloadInfo{
        public string strFileName; //加上副檔名 or 壓縮檔類型
        public E_DownloadType eType; //哪種類型的下載??
        public int iUseKind; //優先下載順序
        public bool bDownInCache; //是否快取處理
        public bool bIsPacked; //有無包裝類型 讓 URL 來裝
        public bool bIsFullPath; //路徑是否為完整? true == 得到的檔名 就是完整路徑
        public string strDirName; //添加的前方目錄名
        /// <summary>
        /// Resets every field to empty, None, 0 or false.
        /// </summary>
        public void Init(){
            strFileName = null;
            eType = E_DownloadType.None;
            iUseKind = 0;
            bDownInCache = false;
            bIsPacked = false;
            bIsFullPath = false;
            strDirName = null;
        }
    }

    /// <summary>
    /// 所有下載的物件
    /// </summary>
    public class CBaseDownloadObj:  CBaseClientObj{
        /// <summary>
        /// 基本下載資料
        /// </summary>
        public rOneDownloadInfo MyInfo;
        protected override void OnEnable() {
            base.OnEnable();
            // Runs on every enable, so info assigned before a disable is lost when the component
            // is enabled again.
            MyInfo = default(rOneDownloadInfo);
            MyInfo.Init();
        }
    }
}
