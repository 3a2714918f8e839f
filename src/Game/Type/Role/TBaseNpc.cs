using System;
using UnityEngine;
using Game.Utility;

namespace Game.Type.Role
{
	/// <summary>
	/// Npc 資料的基本 : 地圖 Npc 與隨從共用, 管理顯示物件
	/// </summary>
	public class TBaseNpc : CBaseClientObj
	{
		public const byte C_DBKind_10 = 10;		// 可肢解的 Npc

		public int ID;				// NpcID
		public byte DBKind;			// 資料種類
		protected CNpcAction m_cShowObj;
		protected E_Pose m_ePose = E_Pose.Stand;

		/// <summary> 目前的顯示物件 </summary>
		public CNpcAction CurrentShowObj
		{
			get { return m_cShowObj; }
		}

		/// <summary> 動作 (有顯示物件時跟著改) </summary>
		public virtual E_Pose Pose_Kind
		{
			get { return (m_cShowObj != null) ? m_cShowObj.CurrPose : m_ePose; }
			set
			{
				m_ePose = value;
				if (m_cShowObj != null)
					m_cShowObj.SetPose(value);
			}
		}

		/// <summary>
		/// 刪除顯示物件
		/// </summary>
		public void KillShowObj()
		{
			if (m_cShowObj != null)
				g_Func.DestroyAndGC(m_cShowObj.gameObject, false, false, false);
			m_cShowObj = null;
		}

		protected override void OnDestroy()
		{
			KillShowObj();
			base.OnDestroy();
		}
	}
}
