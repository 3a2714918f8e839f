/*
 * Places downloaded maze assets onto the current map once StreamManager can return them. A
 * MazeWorld prefab replaces any previous child named C_MazeWorldName under the map's element
 * parent and caches each block's UISprite. An atlas prefab is then assigned to those cached
 * sprites: ground blocks take MazeAtlas and obstacle blocks take MazeBlockAtlas. Blocks without a
 * cached sprite are skipped, so an atlas that arrives before its world has been instantiated
 * changes nothing.
 */
using UnityEngine;
using Game.Type;
using Game.Utility;

namespace Game.Logic
{
	/// <summary>
	/// 迷宮地面 : 迷宮場景的世界物件與圖集下載完成後, 放到目前的地圖上
	/// </summary>
	public static class CGroundManager
	{
		public const string C_MazeWorldName = "MazeWorld";

		public static void CompleteDownloadDo(string strName, E_PrefabUseType eUse)
		{
			CMap cMap = NowScene.CurrMap;
			if (cMap == null || WL.GameManager == null || WL.GameManager.StreamManager == null)
				return;
			GameObject goLoad = WL.GameManager.StreamManager.GetPrefabObj(strName, false);
			if (goLoad == null)
				return;
			switch (eUse)
			{
				case E_PrefabUseType.MazeWorld:
					// The fixed name lets the next MazeWorld load find and destroy this instance
					// before it adds a new one.
					Transform trOld = cMap.ElementParent.FindChild(C_MazeWorldName);
					if (trOld != null)
						g_Func.DestroyAndGC(trOld.gameObject, false);
					GameObject goWorld = Object.Instantiate(goLoad) as GameObject;
					goWorld.name = C_MazeWorldName;
					goWorld.transform.parent = cMap.ElementParent;
					goWorld.transform.localPosition = Vector3.zero;
					goWorld.transform.localScale = Vector3.one;
					// 區塊的圖 : 是否顯示由區塊依是否在畫面中決定
					Maze_BlockObj[] aryWorldBlock = goWorld.GetComponentsInChildren<Maze_BlockObj>(true);
					for (int i = 0; i < aryWorldBlock.Length; i++)
						aryWorldBlock[i].UISpriteBlock = aryWorldBlock[i].GetComponent<UISprite>();
					break;
				case E_PrefabUseType.MazeAtlas:
				case E_PrefabUseType.MazeBlockAtlas:
					UIAtlas cAtlas = goLoad.GetComponent<UIAtlas>();
					if (cAtlas == null)
						return;
					Maze_BlockObj[] aryBlock = cMap.GetComponentsInChildren<Maze_BlockObj>(true);
					for (int i = 0; i < aryBlock.Length; i++)
					{
						//障礙區塊與地面分別使用自己的圖集
						bool bBlockAtlas = eUse == E_PrefabUseType.MazeBlockAtlas;
						if (aryBlock[i].IsBlock == bBlockAtlas && aryBlock[i].UISpriteBlock != null)
							aryBlock[i].UISpriteBlock.atlas = cAtlas;
					}
					break;
			}
		}
	}
}
