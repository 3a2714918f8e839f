/*
 * Places one map decoration as a hidden UISprite under the map's element parent, then shows it
 * once an atlas with its sprite name arrives. DoInit must run before SetAtlas, or there is no
 * sprite and SetAtlas does nothing. OnDestroy removes the GameObject that DoInit created.
 */
using System;
using UnityEngine;
using Game.Utility;

namespace Game.Data
{
	/// <summary>
	/// 地圖上的一個物件 (裝飾) : 位置與圖名, 圖集下載後顯示
	/// </summary>
	public class CElmDataCtrl : ScriptableObject
	{
		public string ElmName = string.Empty;
		private UISprite m_ShowSprite;

		/// <summary>
		/// 在地圖上產生物件 (座標為地圖座標, 下為正)
		/// </summary>
		public void DoInit(CMap cMaster, int iIndex, short shLeft, short shTop, string strElmName)
		{
			ElmName = strElmName;
			// ElmName is still set without a master, but no sprite is made, so a later SetAtlas
			// does nothing.
			if (cMaster == null)
				return;
			GameObject goElm = new GameObject("Elm_" + iIndex);
			goElm.transform.parent = cMaster.ElementParent;
			// Map Y grows downward while local Y grows upward, so the top is negated: top 30 gives
			// y = -30.
			goElm.transform.localPosition = new Vector3(shLeft, -shTop, 0f);
			goElm.transform.localScale = Vector3.one;
			m_ShowSprite = goElm.AddComponent<UISprite>();
			// Hidden until SetAtlas finds the sprite.
			goElm.SetActive(false);
		}

		/// <summary>
		/// 套上圖集 (有此圖才顯示)
		/// </summary>
		public void SetAtlas(UIAtlas cAtlas)
		{
			if (m_ShowSprite == null || cAtlas == null)
				return;
			bool bHasPic = cAtlas.GetSprite(ElmName) != null;
			if (bHasPic)
			{
				m_ShowSprite.atlas = cAtlas;
				m_ShowSprite.spriteName = ElmName;
				m_ShowSprite.MakePixelPerfect();
			}
			// An atlas without this sprite hides the object again, and the previous atlas stays
			// assigned.
			g_Func.SetGOActive(m_ShowSprite.gameObject, bHasPic);
		}

		void OnDestroy()
		{
			if (m_ShowSprite != null)
				g_Func.DestroyAndGC(m_ShowSprite.gameObject, false, false, false);
			m_ShowSprite = null;
		}
	}
}
