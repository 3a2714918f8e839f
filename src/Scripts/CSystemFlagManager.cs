/*
 * Holds on/off switches in a byte array indexed by ESwitchFlag. The array is filled with defaults
 * on Awake and on logout. Server-kept switches are toggled locally and sent as type 33 kind 2 as
 * [flag, status]. The music and sound switches are kept in PlayerPrefs under "SystemFlag" plus the
 * flag number. RevServerFlag writes the server's pairs into the array and refreshes the system
 * form if it is visible.
 */
using UnityEngine;
using Game.Connect;

/// <summary>
/// 系統開關 (PK / 參戰 / 組隊 / 帳篷 由伺服器記錄; 音樂 / 音效 記在本機)
/// SwitchFlagAry 以 ESwitchFlag 為索引, 值為 ESystemFlagStatus
/// </summary>
public class CSystemFlagManager : CBaseManage
{
	private const int C_MaxFlag = 20;
	private const byte C_FlagType = 33;
	private const byte C_FlagKind = 2;
	private const string C_SaveKey = "SystemFlag";

	public static CSystemFlagManager Instance { get; private set; }

	/// <summary>
	/// Holds 21 entries, at indices 0 through 20.
	/// </summary>
	public byte[] SwitchFlagAry = new byte[C_MaxFlag + 1];

	void Awake()
	{
		Instance = this;
		SetDefault();
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	//預設 : PK關, 其他開; 音樂音效取本機記錄
	private void SetDefault()
	{
		for (int i = 0; i < SwitchFlagAry.Length; i++)
			SwitchFlagAry[i] = (byte)ESystemFlagStatus.Open;
		SwitchFlagAry[(int)ESwitchFlag.Flag_PK] = (byte)ESystemFlagStatus.Close;
		// A saved PlayerPrefs value overrides the Open default. Without a saved value, the default
		// stays Open.
		SwitchFlagAry[(int)ESwitchFlag.Flag_BGM] = (byte)PlayerPrefs.GetInt(C_SaveKey + (int)ESwitchFlag.Flag_BGM, (int)ESystemFlagStatus.Open);
		SwitchFlagAry[(int)ESwitchFlag.Flag_SEB] = (byte)PlayerPrefs.GetInt(C_SaveKey + (int)ESwitchFlag.Flag_SEB, (int)ESystemFlagStatus.Open);
	}

	public byte GetSwitchFlagStatus(int iFlag)
	{
		// Out-of-range indices return 0 instead of throwing.
		if (iFlag < 0 || iFlag >= SwitchFlagAry.Length)
			return 0;
		return SwitchFlagAry[iFlag];
	}

	/// <summary>
	/// 開關切換, 傳回新的狀態
	/// </summary>
	private byte DoSwitch(ESwitchFlag eFlag)
	{
		int iFlag = (int)eFlag;
		// Close becomes Open, and any other stored value becomes Close.
		byte byNew = (SwitchFlagAry[iFlag] == (byte)ESystemFlagStatus.Close) ? (byte)ESystemFlagStatus.Open : (byte)ESystemFlagStatus.Close;
		SwitchFlagAry[iFlag] = byNew;
		return byNew;
	}

	//伺服器記錄的開關 : [旗標, 狀態]
	private byte DoServerSwitch(ESwitchFlag eFlag)
	{
		byte byNew = DoSwitch(eFlag);
		// The local array is changed even without a connection. In that case nothing is sent.
		if (WL.GameManager != null && WL.GameManager.FConnect != null)
			WL.GameManager.FConnect.SedMessage(C_FlagType, C_FlagKind, CBaseConnect.ByteToChar((byte)eFlag) + CBaseConnect.ByteToChar(byNew));
		return byNew;
	}

	//本機記錄的開關
	private byte DoLocalSwitch(ESwitchFlag eFlag)
	{
		byte byNew = DoSwitch(eFlag);
		PlayerPrefs.SetInt(C_SaveKey + (int)eFlag, byNew);
		return byNew;
	}

	public byte SwitchPKFlag()
	{
		return DoServerSwitch(ESwitchFlag.Flag_PK);
	}

	public byte SwitchJoinFightFlag()
	{
		return DoServerSwitch(ESwitchFlag.Flag_JoinFight);
	}

	public byte SwitchTeamFlag()
	{
		return DoServerSwitch(ESwitchFlag.Flag_Group);
	}

	public byte SwitchCampActiveStatus()
	{
		return DoServerSwitch(ESwitchFlag.Flag_CampActiveStatus);
	}

	public byte SwitchBGMFlag()
	{
		byte byNew = DoLocalSwitch(ESwitchFlag.Flag_BGM);
		if (WL.GameManager != null && WL.GameManager.AudioManage != null)
			WL.GameManager.AudioManage.RefreshBGMSwitch();
		return byNew;
	}

	public byte SwitchSEBFlag()
	{
		return DoLocalSwitch(ESwitchFlag.Flag_SEB);
	}

	/// <summary>
	/// 33-2 伺服器記錄的開關 : [旗標, 狀態] 重複
	/// </summary>
	public void RevServerFlag(string strPacket, ref int iPos)
	{
		// Reads [flag, status] pairs until the end of the packet. Flags at 21 or above are read
		// but not stored.
		while (iPos < strPacket.Length)
		{
			byte byFlag = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			byte byStatus = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			if (byFlag < SwitchFlagAry.Length)
				SwitchFlagAry[byFlag] = byStatus;
		}
		if (Game.Logic.UIHandle.UI_SystemForm != null && Game.Logic.UIHandle.UI_SystemForm.Visible)
			Game.Logic.UIHandle.UI_SystemForm.OnShowStateChange();
	}

	public override void ResetOnLogout()
	{
		// Logout restores the defaults and reloads music and sound from PlayerPrefs.
		SetDefault();
	}
}
