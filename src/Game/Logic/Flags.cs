namespace Game.Logic
{
	/// <summary>
	/// 玩家的各種開關 (系統開關 / 自動戰鬥)
	/// </summary>
	public static class Flags
	{
		public const int CON_SYSTEMS_PK_FLAG = (int)ESwitchFlag.Flag_PK;		//PK 開關
		public const int CON_SYSTEMS_TEAM_FLAG = (int)ESwitchFlag.Flag_Group;	//組隊開關

		private static CAutoPlayManager m_cAutoPlay = null;

		/// <summary>
		/// 系統開關 (PK / 參戰 / 組隊 / 帳篷 / 音樂 / 音效)
		/// </summary>
		public static CSystemFlagManager Systems
		{
			get
			{
				if (WL.GameManager == null)
				{
					return null;
				}
				return WL.GameManager.SystemFlagManager;
			}
		}

		/// <summary>
		/// 自動戰鬥, 掛在遊戲主物件上, 登出時隨其他管理器一起重置
		/// </summary>
		public static CAutoPlayManager AutoPlay
		{
			get
			{
				if (m_cAutoPlay == null && WL.GameManager != null)
				{
					m_cAutoPlay = WL.GameManager.gameObject.GetComponent<CAutoPlayManager>();
					if (m_cAutoPlay == null)
					{
						m_cAutoPlay = WL.GameManager.gameObject.AddComponent<CAutoPlayManager>();
					}
				}
				return m_cAutoPlay;
			}
		}
	}
}
