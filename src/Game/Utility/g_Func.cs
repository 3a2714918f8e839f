/*
 * Collects static helpers for Unity and NGUI objects: null-tolerant show and hide, label and
 * sprite setters, child lookup by path or by a depth-first name search, button click binding
 * through EventDelegate, destruction with at most one memory release per frame, ref-based string
 * cutting, bit-field extraction and struct to byte-array marshalling. Most helpers return quietly
 * or return null when given a null object. m_iLastReleaseFrame is the only shared state and links
 * DestroyAndGC to DoOnceTryReleaseMem.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Game.Utility
{
	/// <summary>
	/// 共用小工具: 物件開關/尋找/刪除, 按鈕連結, 字串切割, 結構轉換
	/// </summary>
	public static class g_Func
	{
		// 上一次釋放記憶體的幀
		private static int m_iLastReleaseFrame = -1;

		// 是否為家具系統(帳篷/儲物櫃)的場景
		public static bool IsFurSysSceneNum(this ushort wSceneNum)
		{
			// Extension form of the same check, so it can be called as
			// wSceneNum.IsFurSysSceneNum().
			return gGameRuleFunc.IsFurSysSceneNum(wSceneNum);
		}

		#region 物件顯示
		public static void SetGOActive(GameObject go, bool bActive = true)
		{
			if (go == null)
				return;
			// Compares activeSelf first so SetActive is called only when the state actually
			// changes.
			if (go.activeSelf != bActive)
				go.SetActive(bActive);
		}

		public static void SetGOActive(Component cComp, bool bActive = true)
		{
			if (cComp == null)
				return;
			SetGOActive(cComp.gameObject, bActive);
		}

		// 開關父物件
		public static void SetGOParentActive(GameObject go, bool bActive)
		{
			if (go == null || go.transform.parent == null)
				return;
			// Only the direct parent is switched; an object with no parent is left alone.
			SetGOActive(go.transform.parent.gameObject, bActive);
		}

		public static void SetLabelShow(UILabel cLabel, string strText)
		{
			if (cLabel == null)
				return;
			cLabel.text = strText;
		}

		public static void SetspriteName(UISprite cSprite, string strName)
		{
			if (cSprite == null)
				return;
			if (cSprite.spriteName != strName)
				cSprite.spriteName = strName;
		}
		#endregion

		#region 物件尋找
		public static T GetComponent<T>(GameObject go) where T : Component
		{
			if (go == null)
				return null;
			return go.GetComponent<T>();
		}

		// 依路徑取子物件上的元件
		public static T GetChildComponent<T>(GameObject go, string strPath) where T : Component
		{
			if (go == null)
				return null;
			// An empty path means go itself, so the component is read from go directly.
			Transform tChild = string.IsNullOrEmpty(strPath) ? go.transform : go.transform.Find(strPath);
			if (tChild == null)
				return null;
			return tChild.GetComponent<T>();
		}

		// 在所有子孫中以名稱尋找(含未顯示)
		public static GameObject FindObjChild(GameObject go, string strName)
		{
			if (go == null)
				return null;
			Transform tFind = FindChildDeep(go.transform, strName);
			return tFind == null ? null : tFind.gameObject;
		}

		/// <summary>
		/// Depth-first: each child is checked, then its whole subtree, before the next sibling, so
		/// the first match in that order is returned.
		/// </summary>
		private static Transform FindChildDeep(Transform tParent, string strName)
		{
			for (int i = 0; i < tParent.childCount; i++)
			{
				Transform tChild = tParent.GetChild(i);
				if (tChild.name == strName)
					return tChild;
				Transform tFind = FindChildDeep(tChild, strName);
				if (tFind != null)
					return tFind;
			}
			return null;
		}

		public static GameObject FindGameObj(string strName)
		{
			return GameObject.Find(strName);
		}

		// 從Resources載入Prefab並放到parent下
		public static GameObject LoadPrefabFormResources(string strPath, Transform tParent)
		{
			// Returns null with a warning when nothing is found at the path or the asset is not a
			// GameObject.
			GameObject goPrefab = Resources.Load(strPath) as GameObject;
			if (goPrefab == null)
			{
				Debug.LogWarning("LoadPrefabFormResources: 找不到 " + strPath);
				return null;
			}
			return UnityEngine.Object.Instantiate(goPrefab, tParent) as GameObject;
		}
		#endregion

		#region 按鈕連結
		private static UIButton FindButton(GameObject goParent, string strName, bool bDeepFind)
		{
			if (goParent == null)
				return null;
			// Without bDeepFind, Transform.Find treats strName as a path below goParent.
			Transform tBtn = bDeepFind ? FindChildDeep(goParent.transform, strName) : goParent.transform.Find(strName);
			return tBtn == null ? null : tBtn.GetComponent<UIButton>();
		}

		/// <summary>
		/// 按鈕點擊時呼叫target的無參數方法
		/// </summary>
		/// <param name="bDeepFind">在所有子孫中找按鈕</param>
		/// <param name="bAppend">false:先清除按鈕原有的點擊方法</param>
		public static void UIBtnAddClickMethod(GameObject goParent, string strBtnName, MonoBehaviour target, string strMethod, bool bDeepFind = false, bool bAppend = true)
		{
			UIButton cBtn = FindButton(goParent, strBtnName, bDeepFind);
			if (cBtn == null)
				return;
			EventDelegate cDel = new EventDelegate(target, strMethod);
			if (bAppend)
				EventDelegate.Add(cBtn.onClick, cDel);
			else
				EventDelegate.Set(cBtn.onClick, cDel);
		}

		/// <summary>
		/// 找到按鈕並改名, 點擊時呼叫target的方法(參數為按鈕物件)
		/// </summary>
		public static UIButton CreateBtnClick(GameObject goParent, string strChildName, string strNewName, MonoBehaviour target, string strMethod, bool bDeepFind = false)
		{
			UIButton cBtn = FindButton(goParent, strChildName, bDeepFind);
			if (cBtn == null)
				return null;
			cBtn.gameObject.name = strNewName;
			EventDelegate cDel = new EventDelegate(target, strMethod);
			// If the target method takes parameters, the first is bound to the button's gameObject
			// property, so the handler receives the clicked button object.
			if (cDel.parameters.Length > 0)
				cDel.parameters[0] = new EventDelegate.Parameter(cBtn, "gameObject");
			// Set replaces any handlers already on the button.
			EventDelegate.Set(cBtn.onClick, cDel);
			return cBtn;
		}
		#endregion

		#region 刪除與記憶體
		/// <summary>
		/// 刪除物件
		/// </summary>
		/// <param name="bGC">刪除後釋放記憶體(每幀一次)</param>
		/// <param name="bImmediate">立即刪除</param>
		/// <param name="bUnloadAsset">釋放記憶體時一併卸載未用資源</param>
		public static void DestroyAndGC(UnityEngine.Object obj, bool bGC = true, bool bImmediate = false, bool bUnloadAsset = true)
		{
			if (obj == null)
				return;
			if (bImmediate)
				UnityEngine.Object.DestroyImmediate(obj);
			else
				UnityEngine.Object.Destroy(obj);
			// Because the release step runs once per frame at most, destroying many objects in one
			// frame causes only one unload and collection.
			if (bGC)
				DoOnceTryReleaseMem(bUnloadAsset);
		}

		// 同一幀只做一次
		public static void DoOnceTryReleaseMem(bool bUnloadAsset = true)
		{
			// A second call in the same frame returns here, even when it asks for asset unloading
			// that the first call skipped.
			if (m_iLastReleaseFrame == Time.frameCount)
				return;
			m_iLastReleaseFrame = Time.frameCount;
			if (bUnloadAsset)
				Resources.UnloadUnusedAssets();
			GC.Collect();
		}

		// 刪除串列中的物件, 可改的串列一併清空
		public static void DoDestoryDictObj(IEnumerable<GameObject> objs)
		{
			if (objs == null)
				return;
			foreach (GameObject go in objs)
			{
				if (go != null)
					UnityEngine.Object.Destroy(go);
			}
			// Arrays and other read-only collections are left as they are, still holding the
			// destroyed objects; a List is emptied.
			ICollection<GameObject> list = objs as ICollection<GameObject>;
			if (list != null && !list.IsReadOnly)
				list.Clear();
		}

		// 刪除物品陣列內容
		public static void gDeleteThings<T>(T[] aryThing) where T : UnityEngine.Object
		{
			if (aryThing == null)
				return;
			for (int i = 0; i < aryThing.Length; i++)
			{
				if (aryThing[i] != null)
					UnityEngine.Object.Destroy(aryThing[i]);
				// Every slot is set to null, empty ones too, so the array holds no destroyed
				// references afterwards.
				aryThing[i] = null;
			}
		}
		#endregion

		#region 字串
		/// <summary>
		/// 取key之後的字串, str留下key之前; 找不到key時傳回空字串, str不變
		/// </summary>
		public static string CutStrAfterKey(ref string str, string strKey)
		{
			if (string.IsNullOrEmpty(str) || string.IsNullOrEmpty(strKey))
				return string.Empty;
			int iIdx = str.IndexOf(strKey, StringComparison.Ordinal);
			if (iIdx < 0)
				return string.Empty;
			// Example: str "a=b=c" with key "=" returns "b=c" and leaves str as "a"; the first
			// occurrence of the key is used.
			string strAfter = str.Substring(iIdx + strKey.Length);
			str = str.Substring(0, iIdx);
			return strAfter;
		}

		/// <summary>
		/// 取key之前的字串, str留下key之後; 找不到key時傳回整串, str清空
		/// </summary>
		public static string CutStrBeforeKey(ref string str, string strKey)
		{
			if (string.IsNullOrEmpty(str))
				return string.Empty;
			// An empty key counts as not found. Example: "a,b" with key "," returns "a" and leaves
			// str as "b".
			int iIdx = string.IsNullOrEmpty(strKey) ? -1 : str.IndexOf(strKey, StringComparison.Ordinal);
			string strBefore;
			if (iIdx < 0)
			{
				strBefore = str;
				str = string.Empty;
				return strBefore;
			}
			strBefore = str.Substring(0, iIdx);
			str = str.Substring(iIdx + strKey.Length);
			return strBefore;
		}

		// 呼叫鏈上第iLevel層的方法名稱(1:呼叫者)
		public static string GetTraceMethodName(int iLevel)
		{
			// StackTrace skips iLevel frames from this method, so 0 names GetTraceMethodName
			// itself and 1 names its caller.
			System.Diagnostics.StackFrame cFrame = new System.Diagnostics.StackTrace(iLevel, false).GetFrame(0);
			if (cFrame == null || cFrame.GetMethod() == null)
				return string.Empty;
			System.Reflection.MethodBase cMethod = cFrame.GetMethod();
			return (cMethod.DeclaringType != null ? cMethod.DeclaringType.Name + "." : string.Empty) + cMethod.Name;
		}
		#endregion

		#region 其他
		// 取出第byIdx組(每組iBits位元, 由0起算)的值
		public static int AnalyseBit(int iValue, int iBits, byte byIdx)
		{
			// Example: iValue 0x1234, iBits 4, byIdx 2 shifts right by 8 and masks with 0xF,
			// giving 2.
			int iShift = iBits * byIdx;
			// A shift of 32 or more would wrap in C#, so the result is 0 instead; shifting as uint
			// keeps the sign bit from spreading into the result.
			if (iBits <= 0 || iShift >= 32)
				return 0;
			// iBits of 32 or more uses an all-ones mask, since 1 << 32 wraps to 1.
			int iMask = iBits >= 32 ? -1 : (1 << iBits) - 1;
			return (int)((uint)iValue >> iShift) & iMask;
		}

		// 距離fStartTime是否已過fSpan秒
		public static bool IsOnTime(float fStartTime, float fSpan)
		{
			return Time.time - fStartTime >= fSpan;
		}

		// 什麼都不做的回呼
		public static void Nothing()
		{
		}

		/// <summary>
		/// Hands out Nothing as an Action for callers that need a callback that does nothing.
		/// </summary>
		public static Action DoNothing()
		{
			return Nothing;
		}

		public static T ByteAryToStruct<T>(byte[] arySrc)
		{
			int iSize = Marshal.SizeOf(typeof(T));
			IntPtr ptr = Marshal.AllocHGlobal(iSize);
			try
			{
				// The buffer is zeroed first, so a short or null source leaves the remaining
				// fields zero; at most iSize bytes are taken from arySrc.
				Marshal.Copy(new byte[iSize], 0, ptr, iSize);
				if (arySrc != null)
					Marshal.Copy(arySrc, 0, ptr, Math.Min(iSize, arySrc.Length));
				return Marshal.PtrToStructure<T>(ptr);
			}
			finally
			{
				// Frees the unmanaged buffer even when marshalling throws.
				Marshal.FreeHGlobal(ptr);
			}
		}

		public static byte[] StructToByteAry<T>(T data)
		{
			int iSize = Marshal.SizeOf(typeof(T));
			byte[] aryOut = new byte[iSize];
			IntPtr ptr = Marshal.AllocHGlobal(iSize);
			try
			{
				Marshal.StructureToPtr(data, ptr, false);
				Marshal.Copy(ptr, aryOut, 0, iSize);
			}
			finally
			{
				Marshal.FreeHGlobal(ptr);
			}
			return aryOut;
		}
		#endregion
	}
}
