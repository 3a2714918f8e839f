/*
 * Keeps a fight smoke object on the map for a player shown without a role object, and destroys it
 * once the smoke is no longer needed.
 */
using System;
using UnityEngine;
using Game.Type;
using Game.Type.Role;
using Game.Utility;

/// <summary>
/// 沒有顯示物件的玩家在戰鬥中時, 地圖上的戰鬥煙霧
/// </summary>
public class CNoPlayerFightSmokeManage : MonoBehaviour
{
	private CBasePlayer m_cPlayer;

	/// <summary>
	/// 設定煙霧代表的玩家
	/// </summary>
	public void SetMainPlayer(CBasePlayer cPlayer)
	{
		m_cPlayer = cPlayer;
	}

	void Update()
	{
		// 玩家離開或已有顯示物件 (由角色自己顯示煙霧) 就移除
		if (m_cPlayer == null || m_cPlayer.Role != null || m_cPlayer.War_Style == E_WarType.War_None)
			g_Func.DestroyAndGC(gameObject, false, false, false);
	}
}
