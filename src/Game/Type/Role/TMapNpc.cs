/*
 * Holds a map NPC's position, pose and forced step. While a display object is attached, the
 * setters write both the field and the object, and the getters read the object. Motion and step
 * values sent by the server are also cached separately, so they can be fetched once and cleared.
 */
using System;
using UnityEngine;

namespace Game.Type.Role
{
	/// <summary>
	/// 地圖 Npc 的資料 : 位置, 伺服器指定的動作與格數
	/// </summary>
	public class TMapNpc : TBaseNpc
	{
		/// <summary>
		/// 255 means no assigned step. Setting it turns UseAssignedStep off, and GetForceStep
		/// ignores a display object that reports it.
		/// </summary>
		public const byte C_NoStep = 255;

		public int Index;						// 場景中的編號
		public bool UseAssignedStep = false;	// 使用伺服器指定的格
		private float m_fMapX;
		private float m_fMapY;
		private byte m_byForceStep = 1;
		private byte m_bySerForceStep = C_NoStep;	// 圖還沒好時伺服器送來的格
		private E_Pose m_eSerMotion = E_Pose.None;	// 圖還沒好時伺服器送來的動作

		public float MapX
		{
			get { return (m_cShowObj != null) ? m_cShowObj.MapX : m_fMapX; }
			set
			{
				m_fMapX = value;
				if (m_cShowObj != null)
					m_cShowObj.MapX = value;
			}
		}

		public float MapY
		{
			get { return (m_cShowObj != null) ? m_cShowObj.MapY : m_fMapY; }
			set
			{
				// The backing field is kept at 0 or below, so 3 is stored as -3. SetShowObj
				// negates the field back when placing the display object.
				m_fMapY = (value > 0) ? -value : value;
				if (m_cShowObj != null)
					m_cShowObj.MapY = value;
			}
		}

		/// <summary>
		/// 初始 : 編號, NpcID, 位置 (地圖座標)
		/// </summary>
		public void DoInit(int iIndex, int iNpcID, float fMapX, float fMapY)
		{
			Index = iIndex;
			ID = iNpcID;
			MapX = fMapX;
			MapY = fMapY;
		}

		/// <summary>
		/// 掛上顯示物件並套用目前的資料
		/// </summary>
		public void SetShowObj(CNpcAction cShow)
		{
			// Passing null detaches the display object, after which the getters fall back to the
			// cached fields.
			m_cShowObj = cShow;
			if (cShow == null)
				return;
			cShow.SetPosition(m_fMapX, -m_fMapY);
			cShow.SetPose(m_ePose);
			// The step is pushed only when one is assigned; otherwise the display object keeps its
			// own.
			if (UseAssignedStep)
				cShow.ForceStep = m_byForceStep;
		}

		/// <summary>
		/// 伺服器指定的動作 (bClear : 取出後清除)
		/// </summary>
		public E_Pose GetSerMotion(bool bClear = false)
		{
			E_Pose ePose = m_eSerMotion;
			if (bClear)
				m_eSerMotion = E_Pose.None;
			return ePose;
		}

		public void SetSerMotion(E_Pose ePose)
		{
			m_eSerMotion = ePose;
			Pose_Kind = ePose;
		}

		/// <summary>
		/// 伺服器指定的格 (bClear : 取出後清除)
		/// </summary>
		public byte GetSerForceStep(bool bClear = false)
		{
			byte byStep = m_bySerForceStep;
			if (bClear)
				m_bySerForceStep = C_NoStep;
			return byStep;
		}

		public void SetSerForceStep(byte byStep)
		{
			m_bySerForceStep = byStep;
			SetForceStep(byStep);
		}

		public byte GetForceStep()
		{
			// For example, with the display object at 255 and the field at 1, this returns 1.
			return (m_cShowObj != null && m_cShowObj.ForceStep != C_NoStep) ? m_cShowObj.ForceStep : m_byForceStep;
		}

		public void SetForceStep(byte byStep)
		{
			m_byForceStep = byStep;
			// SetForceStep(255) turns UseAssignedStep off, and any other value turns it on.
			UseAssignedStep = byStep != C_NoStep;
			if (m_cShowObj != null)
				m_cShowObj.ForceStep = byStep;
		}
	}
}
