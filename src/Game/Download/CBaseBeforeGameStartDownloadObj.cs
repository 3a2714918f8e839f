/*
 * Abstract base for text files that are needed before login. Each subclass names its file and
 * kind, parses the finished download, and reports whether it loaded.
 */
using UnityEngine;
using Game.Type;

namespace Game.Download
{
	//---------------------------------------------
	// 遊戲開始(登入)前要下載的文字檔 : 由 UH_CBeforeGameStartDownloadsHandler 下載後交給 DoLoadFromDownload
	//---------------------------------------------
	public abstract class CBaseBeforeGameStartDownloadObj : MonoBehaviour
	{
		// 文字檔在下載區的目錄
		public const string C_TextSubDir = "Data/";

		public abstract string MyDownloadFileName { get; }

		public abstract E_TextKind DataUseKind { get; }

		public abstract bool DoLoadFromDownload(COneDownloadRec cDnl);
	}
}
