using UnityEngine;

/// <summary>
/// 管理類別的基底 : 登出時 CGame 會呼叫所有管理類別的 ResetOnLogout
/// </summary>
public abstract class CBaseManage : MonoBehaviour
{
	/// <summary>
	/// 登出時清除本管理類別的資料
	/// </summary>
	public abstract void ResetOnLogout();
}
