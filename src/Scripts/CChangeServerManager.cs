/*
 * Switches to another game server by turning a server group and server index into a position in
 * the login screen's flat server list. It saves that position in PlayerPrefs and then disconnects
 * to the login screen. Invalid indices or an ongoing fight stop the switch.
 */
using UnityEngine;
using Game.Data;
using Game.Logic;

/// <summary>
/// 換分流 : 記下要去的分流(登入畫面的伺服器選擇), 斷線回到登入畫面重新登入
/// </summary>
public class CChangeServerManager : CBaseManage
{
	//登入畫面記錄的伺服器編號
	private const string C_SaveServer = "LoginServer";

	public static CChangeServerManager Instance { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	/// <summary>
	/// 換到第 iDBIdx 組伺服器的第 iGSIdx 個分流
	/// </summary>
	public void ChangeGS(int iDBIdx, int iGSIdx)
	{
		if (DataMgrs.SerIPData == null || iDBIdx < 0 || iDBIdx >= DataMgrs.SerIPData.CurrentDBInfoList.Count)
			return;
		if (iGSIdx < 0 || iGSIdx >= DataMgrs.SerIPData.CurrentDBInfoList[iDBIdx].GSIpList.Count)
			return;
		if (WL.IsFighting)
		{
			UIHandle.AC_shortMsgForm.showMsg("戰鬥中無法切換分流", 1.5f);
			return;
		}
		//登入畫面的伺服器清單是所有分流依序排列
		int iServer = iGSIdx;
		// Example: groups of 3 and 2 servers with iDBIdx 1 and iGSIdx 1 give 1 + 3 = 4.
		for (int i = 0; i < iDBIdx; i++)
			iServer += DataMgrs.SerIPData.CurrentDBInfoList[i].GSIpList.Count;
		PlayerPrefs.SetInt(C_SaveServer, iServer);
		// The position is written out before disconnecting, so the login screen can read it back.
		PlayerPrefs.Save();
		WL.GameManager.DisconnectToLogin();
	}

	public override void ResetOnLogout()
	{
	}
}
