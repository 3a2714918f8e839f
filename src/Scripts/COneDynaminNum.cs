using System;
using UnityEngine;
using Game.Utility;

/// <summary>
/// 戰鬥中飄出的一個數字 : 飄完後刪除
/// </summary>
public class COneDynaminNum : MonoBehaviour
{
	/// <summary>
	/// iTween 路徑走完的回呼
	/// </summary>
	void OniTweenComplete()
	{
		g_Func.DestroyAndGC(gameObject, false, false, false);
	}
}
