/*
 * Keeps a static set of every live instance, adding on OnEnable and removing on OnDestroy, so that
 * FreeAll can destroy whatever remains in one call.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Utility;

namespace Game.Type
{
	/// <summary>
	/// 客戶端資料物件的基底 : 記錄所有產生出來的物件, 遊戲結束時一次釋放
	/// </summary>
	public class CBaseClientObj : ScriptableObject
	{
		// 目前還存在的物件
		private static HashSet<CBaseClientObj> s_tAllObjs = new HashSet<CBaseClientObj>();

		protected virtual void OnEnable()
		{
			s_tAllObjs.Add(this);
		}

		protected virtual void OnDestroy()
		{
			s_tAllObjs.Remove(this);
		}

		/// <summary>
		/// 釋放所有還存在的物件
		/// </summary>
		public static void FreeAll()
		{
			CBaseClientObj[] aryObj = new CBaseClientObj[s_tAllObjs.Count];
			s_tAllObjs.CopyTo(aryObj);
			// The set is copied and emptied before destroying, so OnDestroy's Remove finds nothing
			// mid-loop. Unity's null check skips objects that were already destroyed.
			s_tAllObjs.Clear();
			for (int i = 0; i < aryObj.Length; i++)
			{
				if (aryObj[i] != null)
					g_Func.DestroyAndGC(aryObj[i], false, true, false);
			}
		}
	}
}
