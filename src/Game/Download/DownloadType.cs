using Game.Type;

namespace Game.Download
{
	// 下載優先 : 立即下載的介面以預載介面的用途回報 (E_PrefabUseType.PreloadUI)
	public enum EDownloadPriority
	{
		Right_Now = E_PrefabUseType.PreloadUI,
	}

	// 下載路徑的區域 (DownloadUrlPath.txt 的 Area 欄)
	public enum E_UrlPathAreaType
	{
		DEVELOP = 0,	// 開發用
		HK = 1,			// 正式
	}
}
