/*
 * Drives the login screen through three mutually exclusive parts: account entry, role selection
 * and role creation. It first builds the login window from a scene child, a download, or an
 * already streamed copy. Servers are flattened from every database entry into one indexed list,
 * and clickable buttons are rebuilt from it. Login, account creation, role selection, role
 * creation and role deletion each send one packet. The Rev methods handle the replies, and most
 * send or receive paths pass through SetLoginNowLoading, which shows or hides the waiting overlay
 * and starts or stops the seconds counter that Update prints.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Type;
using Game.Data;
using Game.Logic;
using Game.Connect;
using Game.Utility;

/// <summary>
/// 登入畫面 (場景中的 UI_Login) :
/// 選伺服器、輸入帳號密碼、連線並送出(類型1), 收到角色清單後選角色進入遊戲, 沒有角色時建立角色
/// </summary>
public class CUI_Login : MonoBehaviour
{
	#region 常數
	// 登入畫面的視窗物件 (場景中沒有時下載)
	private const string C_LoginFormName = "Form_Login";
	// 封包 : 登入類型與小類
	private const byte C_Type_Login = 1;
	/// <summary>
	/// Paired with the loading overlay; the reply is read by RevRequestAccPassResult.
	/// </summary>
	private const byte C_Login_AccPass = 12;			// 帳號密碼 (回應 1-12, 帳號不存在 1-13)
	private const byte C_Login_NewAccount = 13;			// 建立帳號
	private const byte C_Login_SelectRole = 4;			// 選角色進入遊戲 (回應 3 / 4)
	private const byte C_Type_Role = 9;
	private const byte C_Role_Create = 3;				// 建立角色 (回應 9-3)
	private const byte C_Type_Assist = 35;
	private const byte C_Assist_DeleteRole = 2;			// 刪除角色 (回應 35-2)
	// 存檔欄位
	private const string C_SaveAccount = "LoginAccount";
	private const string C_SaveServer = "LoginServer";
	// 等待伺服器回應的讀取畫面
	private const string C_WaitKey = "WaitingCharacterSelect";
	// 建立角色的調色滑桿與 CChangeMaterial 的方法
	private static readonly string[,] C_ColourSliders =
	{
		{ "Slider_SkinR", "OnSkinRChanged" }, { "Slider_SkinG", "OnSkinGChanged" }, { "Slider_SkinB", "OnSkinBCjanged" },
		{ "Slider_EyeR", "OnEyeRChanged" }, { "Slider_EyeG", "OnEyeGChanged" }, { "Slider_EyeB", "OnEyeBChanged" },
		{ "Slider_HairR", "OnHairRChanged" }, { "Slider_HairG", "OnHairGChanged" }, { "Slider_HairB", "OnHairBChanged" },
	};
	#endregion

	/// <summary>
	/// 斷線後回到登入頁B (重新輸入帳號, 不自動帶入)
	/// </summary>
	public static bool FStartAtLoginOther = false;

	/// <summary>
	/// 一個可選的角色
	/// </summary>
	private struct rRoleInfo
	{
		public int ID;
		public string Name;
		public byte Lv;
	}

	#region 成員物件
	private GameObject m_goLogin;
	private GameObject m_goServerItem, m_goRoleItem;
	private GameObject m_goAccountPart, m_goRolePart, m_goCreatePart, m_goLoading;
	private UIInput m_InputAccount, m_InputPassword, m_InputRoleName;
	private UILabel m_LabServer, m_LabMsg;
	private List<GameObject> m_tServerObjs = new List<GameObject>();
	private List<GameObject> m_tRoleObjs = new List<GameObject>();

	// 伺服器清單 (分流)
	private List<rGSIpInfo> m_tServerList = new List<rGSIpInfo>();
	private List<string> m_tServerNames = new List<string>();
	/// <summary>
	/// -1 means no server is selected, and DoConnectLogin refuses to connect.
	/// </summary>
	private int m_iSelServer = -1;
	private List<rRoleInfo> m_tRoleList = new List<rRoleInfo>();
	/// <summary>
	/// -1 means no role is selected; DoEnterGame and DoDeleteRole check it.
	/// </summary>
	private int m_iSelRole = -1;
	// 等待回應的計時
	private float m_fWaitStart = -1f;
	#endregion

	#region Unity
	void Start()
	{
		// The three branches are tried in order: an existing scene child is linked at once,
		// otherwise a download is requested if allowed, otherwise an already streamed copy is
		// instantiated directly.
		m_goLogin = g_Func.FindObjChild(gameObject, C_LoginFormName);
		if (m_goLogin != null)
			LinkAllObjs();
		else if (WL.GameManager != null && WL.GameManager.CheckCanDownload(C_LoginFormName))
			WL.CallDownload(C_LoginFormName, CBaseForm.C_FormSubDir, (int)E_PrefabUseType.LoginForms);
		else if (WL.GameManager != null && WL.GameManager.StreamManager.CheckIsContainStream(C_LoginFormName))
			OnCompleteDownloadOne(C_LoginFormName);	// 登出回來：用已下載的
	}

	void Update()
	{
		// Nothing runs until the login window exists, because the labels and templates are linked
		// only then.
		if (m_goLogin == null)
			return;
		// 伺服器清單下載完成後更新
		if (DataMgrs.SerIPData != null && CountServers() != m_tServerList.Count)
			BuildServerList();
		if (m_fWaitStart >= 0f)
			g_Func.SetLabelShow(m_LabMsg, string.Format("等待伺服器回應 {0:D} 秒", (int)(Time.time - m_fWaitStart)));
	}
	#endregion

	#region 視窗物件
	/// <summary>
	/// 登入視窗下載完成
	/// </summary>
	public void OnCompleteDownloadOne(string strDownloadName)
	{
		// Skips work if the window already exists or if the download is for some other name; the
		// comparison strips the path and extension.
		if (m_goLogin != null || System.IO.Path.GetFileNameWithoutExtension(strDownloadName) != C_LoginFormName)
			return;
		GameObject goPrefab = WL.GameManager.StreamManager.GetPrefabObj(C_LoginFormName, false);
		if (goPrefab == null)
		{
			OnFailedOneDownload(strDownloadName);
			return;
		}
		m_goLogin = NGUITools.AddChild(gameObject, goPrefab);
		m_goLogin.name = C_LoginFormName;
		LinkAllObjs();
	}

	/// <summary>
	/// 登入視窗下載失敗 : 詢問重試
	/// </summary>
	public void OnFailedOneDownload(string strDownloadName)
	{
		// Confirming calls RetryDownload; cancelling does nothing.
		UIHandle.WarningMsgForm.showMsg(RetryDownload, null, "登入畫面下載失敗, 按確定重試");
	}

	private void RetryDownload()
	{
		// Re-requests only while the window is still missing, so a late confirm after success does
		// nothing.
		if (m_goLogin == null)
			WL.CallDownload(C_LoginFormName, CBaseForm.C_FormSubDir, (int)E_PrefabUseType.LoginForms);
	}

	/// <summary>
	/// Must run after m_goLogin is set. It finds every part, hides the two button templates, wires
	/// the buttons, fills the inputs, builds the server list and ends on the account part.
	/// </summary>
	private void LinkAllObjs()
	{
		m_goAccountPart = g_Func.FindObjChild(m_goLogin, "AccountPart");
		m_goRolePart = g_Func.FindObjChild(m_goLogin, "RolePart");
		m_goCreatePart = g_Func.FindObjChild(m_goLogin, "CreatePart");
		m_goLoading = g_Func.FindObjChild(m_goLogin, "Loading");
		m_goServerItem = g_Func.FindObjChild(m_goLogin, "Btn_Server");
		m_goRoleItem = g_Func.FindObjChild(m_goLogin, "Btn_Role");
		m_InputAccount = g_Func.GetComponent<UIInput>(g_Func.FindObjChild(m_goLogin, "Input_Account"));
		m_InputPassword = g_Func.GetComponent<UIInput>(g_Func.FindObjChild(m_goLogin, "Input_Password"));
		m_InputRoleName = g_Func.GetComponent<UIInput>(g_Func.FindObjChild(m_goLogin, "Input_RoleName"));
		m_LabServer = g_Func.GetComponent<UILabel>(g_Func.FindObjChild(m_goLogin, "Label_Server"));
		m_LabMsg = g_Func.GetComponent<UILabel>(g_Func.FindObjChild(m_goLogin, "Label_Msg"));
		g_Func.SetGOActive(m_goServerItem, false);
		g_Func.SetGOActive(m_goRoleItem, false);

		g_Func.UIBtnAddClickMethod(m_goLogin, "Btn_Connect", this, "DoConnectLogin", true);
		g_Func.UIBtnAddClickMethod(m_goLogin, "Btn_Enter", this, "DoEnterGame", true);
		g_Func.UIBtnAddClickMethod(m_goLogin, "Btn_CreateRole", this, "DoCreateRole", true);
		g_Func.UIBtnAddClickMethod(m_goLogin, "Btn_DeleteRole", this, "DoDeleteRole", true);
		// The Back button reuses the no-account cancel path to drop roles, disconnect and return
		// to account entry.
		g_Func.UIBtnAddClickMethod(m_goLogin, "Btn_Back", this, "RevConfirmNoAccountExist", true);
		LinkChangeMaterial();

		// 帶入上次的帳號 (登入頁B 不帶入)
		if (m_InputAccount != null)
			m_InputAccount.value = FStartAtLoginOther ? string.Empty : PlayerPrefs.GetString(C_SaveAccount, string.Empty);
		if (m_InputPassword != null)
			m_InputPassword.value = string.Empty;
		// Cleared here so that only one build of the screen skips the saved account.
		FStartAtLoginOther = false;

		BuildServerList();
		ShowPart(m_goAccountPart);
	}

	/// <summary>
	/// 建立角色的調色 : 角色圖 (身體與頭髮都用男生的身體圖集) 與皮膚、眼睛、頭髮的滑桿
	/// </summary>
	private void LinkChangeMaterial()
	{
		GameObject goChange = g_Func.FindObjChild(m_goLogin, "ChangeMaterial");
		CChangeMaterial cChange = g_Func.GetComponent<CChangeMaterial>(goChange);
		if (cChange == null)
			return;
		cChange.MainPanel = g_Func.GetComponent<UIPanel>(goChange);
		cChange.MainSprite = g_Func.GetComponent<UISprite>(g_Func.FindObjChild(goChange, "MainSprite"));
		cChange.HairSprite = g_Func.GetComponent<UISprite>(g_Func.FindObjChild(goChange, "HairSprite"));
		// Both sprites download the same atlas: the body picture base plus the boy value.
		ushort wBodyPic = (ushort)(CRoleAction.C_BodyPicBase + (byte)RoleSex.Role_Boy);
		CBaseRoleAction.DoAtlasDownload(cChange.MainSprite, wBodyPic, string.Empty, E_PrefabUseType.RoleAtlas);
		CBaseRoleAction.DoAtlasDownload(cChange.HairSprite, wBodyPic, string.Empty, E_PrefabUseType.RoleAtlas);
		// Sliders that are not found are skipped; the others get their matching method attached by
		// name.
		for (int i = 0; i < C_ColourSliders.GetLength(0); i++)
		{
			UISlider cSlider = g_Func.GetComponent<UISlider>(g_Func.FindObjChild(goChange, C_ColourSliders[i, 0]));
			if (cSlider != null)
				cSlider.onChange.Add(new EventDelegate(cChange, C_ColourSliders[i, 1]));
		}
	}

	/// <summary>
	/// 只顯示登入畫面的某一部份
	/// </summary>
	private void ShowPart(GameObject goPart)
	{
		// Exactly one part ends up active when goPart is one of the three; the loading object is
		// handled separately.
		g_Func.SetGOActive(m_goAccountPart, goPart == m_goAccountPart);
		g_Func.SetGOActive(m_goRolePart, goPart == m_goRolePart);
		g_Func.SetGOActive(m_goCreatePart, goPart == m_goCreatePart);
	}

	private void ShowMsg(string strMsg)
	{
		g_Func.SetLabelShow(m_LabMsg, strMsg);
	}
	#endregion

	#region 伺服器清單
	/// <summary>
	/// Sums server entries over all database entries. For example, two entries with 3 and 2 servers
	/// give 5. The caller must make sure SerIPData is not null.
	/// </summary>
	private int CountServers()
	{
		int iCount = 0;
		for (int i = 0; i < DataMgrs.SerIPData.CurrentDBInfoList.Count; i++)
			iCount += DataMgrs.SerIPData.CurrentDBInfoList[i].GSIpList.Count;
		return iCount;
	}

	/// <summary>
	/// 依伺服器清單產生按鈕, 按鈕名稱為索引
	/// </summary>
	private void BuildServerList()
	{
		// Both lists are filled in step, so an index into one matches the other.
		m_tServerList.Clear();
		m_tServerNames.Clear();
		if (DataMgrs.SerIPData != null)
		{
			foreach (rDBInfo tDB in DataMgrs.SerIPData.CurrentDBInfoList)
			{
				foreach (rGSIpInfo tGS in tDB.GSIpList)
				{
					m_tServerList.Add(tGS);
					// The shown name joins the database name and server name with a dash.
					m_tServerNames.Add(tDB.DBName + "-" + tGS.Name);
				}
			}
		}
		BuildButtons(m_goServerItem, m_tServerObjs, m_tServerNames, "OnClickServer");

		// The saved index is used only if it is still in range, otherwise the first server. With
		// an empty list SelectServer gets 0, which ends as -1 with the no-server text.
		int iSaved = PlayerPrefs.GetInt(C_SaveServer, 0);
		SelectServer((iSaved >= 0 && iSaved < m_tServerList.Count) ? iSaved : 0);
	}

	private void BuildButtons(GameObject goTemplate, List<GameObject> tObjs, List<string> tTexts, string strMethod)
	{
		// Old clones are always destroyed first, so a missing template leaves the list empty
		// rather than stale.
		for (int i = 0; i < tObjs.Count; i++)
			g_Func.DestroyAndGC(tObjs[i], false);
		tObjs.Clear();
		if (goTemplate == null)
			return;

		GameObject goParent = goTemplate.transform.parent.gameObject;
		for (int i = 0; i < tTexts.Count; i++)
		{
			GameObject goBtn = NGUITools.AddChild(goParent, goTemplate);
			goBtn.name = "Item_" + i;
			// Buttons stack 50 units apart below the template. For example, index 2 sits 100 units
			// down.
			goBtn.transform.localPosition = goTemplate.transform.localPosition + new Vector3(0f, -50f * i, 0f);
			g_Func.SetGOActive(goBtn, true);
			g_Func.SetLabelShow(goBtn.GetComponentInChildren<UILabel>(), tTexts[i]);
			// The index string given here is the value that OnClickServer or OnClickRole parses
			// back from the clicked object's name.
			g_Func.CreateBtnClick(goParent, goBtn.name, i.ToString(), this, strMethod);
			tObjs.Add(goBtn);
		}
	}

	private void OnClickServer(GameObject goBtn)
	{
		int iIdx;
		if (goBtn != null && int.TryParse(goBtn.name, out iIdx))
			SelectServer(iIdx);
	}

	private void SelectServer(int iIdx)
	{
		// An out-of-range index clears the selection instead of keeping the old one.
		m_iSelServer = (iIdx >= 0 && iIdx < m_tServerList.Count) ? iIdx : -1;
		g_Func.SetLabelShow(m_LabServer, (m_iSelServer >= 0) ? m_tServerNames[m_iSelServer] : "沒有伺服器");
	}
	#endregion

	#region 登入
	/// <summary>
	/// 連線到選取的伺服器並送出帳號密碼
	/// </summary>
	private void DoConnectLogin()
	{
		// The account is trimmed but the password is used as typed.
		string strAccount = (m_InputAccount != null) ? m_InputAccount.value.Trim() : string.Empty;
		string strPassword = (m_InputPassword != null) ? m_InputPassword.value : string.Empty;
		// Checks run in order: server, then account, then password. Only the first failure is
		// shown.
		if (m_iSelServer < 0)
		{
			ShowMsg("請選擇伺服器");
			return;
		}
		if (string.IsNullOrEmpty(strAccount))
		{
			ShowMsg("請輸入帳號");
			return;
		}
		if (string.IsNullOrEmpty(strPassword))
		{
			ShowMsg("請輸入密碼");
			return;
		}

		rGSIpInfo tGS = m_tServerList[m_iSelServer];
		CConnect cConnect = WL.GameManager.FConnect;
		// An existing connection is reused; a new connection is opened only when none is up, and a
		// failed attempt stops before anything is sent.
		if (!cConnect.IsConnecting && !cConnect.DoConnect(tGS.IP, tGS.Port))
		{
			ShowMsg("無法連線到伺服器");
			return;
		}
		WL.GameManager.ServerName = m_tServerNames[m_iSelServer];
		// The overlay and timer start before sending, so the counter includes the time the request
		// spends in transit.
		SetLoginNowLoading(true, C_WaitKey);
		cConnect.SedMessage(C_Type_Login, C_Login_AccPass, AccPassStr(strAccount, strPassword));
	}

	private string AccPassStr(string strAccount, string strPassword)
	{
		// Each field is one length byte followed by its text. For example, "abc" and "pw12" give
		// [3]abc[4]pw12. Because the length is cast to byte, lengths above 255 wrap modulo 256.
		return CBaseConnect.ByteToChar((byte)strAccount.Length) + strAccount
			+ CBaseConnect.ByteToChar((byte)strPassword.Length) + strPassword;
	}

	/// <summary>
	/// 帳號密碼的結果 : 0 成功並帶角色清單, 其他為錯誤
	/// </summary>
	public void RevRequestAccPassResult(string strPacket, ref int iPos)
	{
		// The overlay is hidden first because hiding clears the message label; the failure text
		// written afterwards stays visible.
		SetLoginNowLoading(false, C_WaitKey);
		byte byResult = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		// A nonzero code is shown as is and the connection is dropped, so the next attempt
		// reconnects.
		if (byResult != 0)
		{
			ShowMsg("登入失敗 (" + byResult + ")");
			WL.GameManager.FConnect.DoDisconnect();
			return;
		}
		// On success the role list follows the result byte at the same read position.
		ReadRoleList(strPacket, ref iPos);
	}

	/// <summary>
	/// 帳號不存在 : 詢問是否建立
	/// </summary>
	public void RevAccountNotExists()
	{
		SetLoginNowLoading(false, C_WaitKey);
		// Confirming sends a new-account request; cancelling returns to account entry.
		UIHandle.WarningMsgForm.showMsg(DoNewAccount, RevConfirmNoAccountExist, "帳號不存在, 是否建立新帳號?");
	}

	private void DoNewAccount()
	{
		if (m_InputAccount == null || m_InputPassword == null)
			return;
		SetLoginNowLoading(true, C_WaitKey);
		// Reads the inputs again at confirm time, so edits made while the prompt was open are what
		// gets sent.
		WL.GameManager.FConnect.SedMessage(C_Type_Login, C_Login_NewAccount, AccPassStr(m_InputAccount.value.Trim(), m_InputPassword.value));
	}

	/// <summary>
	/// 回到輸入帳號 (斷線或放棄建立帳號)
	/// </summary>
	public void RevConfirmNoAccountExist()
	{
		SetLoginNowLoading(false, C_WaitKey);
		// The role list and selection are dropped so a later login cannot act on the old roles.
		m_tRoleList.Clear();
		m_iSelRole = -1;
		if (WL.GameManager.FConnect.IsConnecting)
			WL.GameManager.FConnect.DoDisconnect();
		ShowPart(m_goAccountPart);
	}

	/// <summary>
	/// 伺服器開始計時 (排隊等待)
	/// </summary>
	public void SetBasicCountTime()
	{
		// Restarts the counter without touching the overlay, so the seconds shown count from this
		// call.
		m_fWaitStart = Time.time;
	}

	/// <summary>
	/// 進入遊戲時記下這次登入的帳號與伺服器
	/// </summary>
	public void SaveManualLoginInfo()
	{
		if (m_InputAccount != null)
			PlayerPrefs.SetString(C_SaveAccount, m_InputAccount.value.Trim());
		// Negative indexes are stored as 0, and PlayerPrefs.Save writes to disk immediately.
		PlayerPrefs.SetInt(C_SaveServer, Mathf.Max(m_iSelServer, 0));
		PlayerPrefs.Save();
		// Stops the waiting counter in Update.
		m_fWaitStart = -1f;
	}

	/// <summary>
	/// 等待伺服器時的讀取畫面與按鈕
	/// </summary>
	public void SetLoginNowLoading(bool bShow, string strKey)
	{
		CLoadingAnimManager cLoading = WL.GameManager.NowLoadingPicMgr;
		if (cLoading != null)
		{
			// Waiting is registered under a key, so the same key must be used to remove it.
			if (bShow)
				cLoading.NeedShowLoadAdd(strKey);
			else
				cLoading.NeedShowLoadRemove(strKey);
		}
		g_Func.SetGOActive(m_goLoading, bShow);
		if (bShow)
			m_fWaitStart = Time.time;
		else
		{
			m_fWaitStart = -1f;
			// Hiding also clears the message label, so any message must be written after this call
			// to stay visible.
			ShowMsg(string.Empty);
		}
	}
	#endregion

	#region 角色
	/// <summary>
	/// 角色清單 : 數量(byte), 每個角色 ID(int) 名稱長度(byte) 名稱 等級(byte)
	/// </summary>
	private void ReadRoleList(string strPacket, ref int iPos)
	{
		m_tRoleList.Clear();
		// The count is one byte, so at most 255 roles are read.
		byte byCount = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
		for (int i = 0; i < byCount; i++)
		{
			rRoleInfo tRole = new rRoleInfo();
			tRole.ID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
			byte byLen = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			// The name is read as raw bytes of the given length and then converted to a string.
			tRole.Name = GTransWordsFunc.GetString((byte[])CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eCharArray, ref iPos, byLen));
			tRole.Lv = CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos);
			m_tRoleList.Add(tRole);
		}
		ShowRoleList();
	}

	private void ShowRoleList()
	{
		// With no roles, the screen goes straight to role creation.
		if (m_tRoleList.Count == 0)
		{
			ShowPart(m_goCreatePart);
			return;
		}
		List<string> tTexts = new List<string>();
		for (int i = 0; i < m_tRoleList.Count; i++)
			tTexts.Add(m_tRoleList[i].Name + " Lv" + m_tRoleList[i].Lv);
		// 先顯示角色部份 : 隱藏中的按鈕找不到名字的標籤
		ShowPart(m_goRolePart);
		BuildButtons(m_goRoleItem, m_tRoleObjs, tTexts, "OnClickRole");
		// The first role is selected by default, so Enter works without a click.
		SelectRole(0);
	}

	private void OnClickRole(GameObject goBtn)
	{
		int iIdx;
		if (goBtn != null && int.TryParse(goBtn.name, out iIdx))
			SelectRole(iIdx);
	}

	private void SelectRole(int iIdx)
	{
		// An out-of-range index clears the selection and leaves the message unchanged.
		m_iSelRole = (iIdx >= 0 && iIdx < m_tRoleList.Count) ? iIdx : -1;
		if (m_iSelRole >= 0)
			ShowMsg(m_tRoleList[m_iSelRole].Name);
	}

	/// <summary>
	/// 切換角色時伺服器送來的角色清單
	/// </summary>
	public void RevCharacterToSelect(string strPacket)
	{
		// Reading starts at position 1, so the first character of this packet is not part of the
		// role list.
		int iPos = 1;
		SetLoginNowLoading(false, C_WaitKey);
		ReadRoleList(strPacket, ref iPos);
	}

	/// <summary>
	/// 以選取的角色進入遊戲
	/// </summary>
	private void DoEnterGame()
	{
		if (m_iSelRole < 0)
		{
			ShowMsg("請選擇角色");
			return;
		}
		SetLoginNowLoading(true, C_WaitKey);
		// Sends only the selected role's ID as an int.
		WL.GameManager.FConnect.SedMessage(C_Type_Login, C_Login_SelectRole, CBaseConnect.IntToChar(m_tRoleList[m_iSelRole].ID));
	}

	/// <summary>
	/// 伺服器要求建立角色
	/// </summary>
	public void RevCreateRole(string strPacket)
	{
		SetLoginNowLoading(false, C_WaitKey);
		ShowPart(m_goCreatePart);
		ShowMsg("請輸入角色名稱");
	}

	private void DoCreateRole()
	{
		string strName = (m_InputRoleName != null) ? m_InputRoleName.value.Trim() : string.Empty;
		if (string.IsNullOrEmpty(strName))
		{
			ShowMsg("請輸入角色名稱");
			return;
		}
		SetLoginNowLoading(true, C_WaitKey);
		WL.GameManager.FConnect.SedMessage(C_Type_Role, C_Role_Create,
			CBaseConnect.ByteToChar((byte)GTransWordsFunc.GetLength(strName)) + GTransWordsFunc.ToLocalStr(strName));
	}

	/// <summary>
	/// 角色建立成功 : 重新取得角色清單
	/// </summary>
	public void RevCreateRole2()
	{
		// The overlay is hidden and then shown again, so the timer restarts for the follow-up
		// request.
		SetLoginNowLoading(false, C_WaitKey);
		UIHandle.AC_shortMsgForm.showMsg("角色建立成功", 1.5f);
		if (m_InputAccount != null && m_InputPassword != null)
		{
			SetLoginNowLoading(true, C_WaitKey);
			// Logging in again makes the server send the updated role list, which goes through
			// RevRequestAccPassResult.
			WL.GameManager.FConnect.SedMessage(C_Type_Login, C_Login_AccPass, AccPassStr(m_InputAccount.value.Trim(), m_InputPassword.value));
		}
	}

	/// <summary>
	/// 刪除選取的角色 (需輸入密碼)
	/// </summary>
	private void DoDeleteRole()
	{
		// With no selected role or no password field, nothing is sent and no message is shown.
		if (m_iSelRole < 0 || m_InputPassword == null)
			return;
		string strPassword = m_InputPassword.value;
		WL.GameManager.FConnect.SedMessage(C_Type_Assist, C_Assist_DeleteRole,
			CBaseConnect.IntToChar(m_tRoleList[m_iSelRole].ID) + CBaseConnect.ByteToChar((byte)strPassword.Length) + strPassword);
	}

	/// <summary>
	/// 角色已刪除 : 角色ID(int)
	/// </summary>
	public void RevDeleteRole(string strPacket, ref int iPos)
	{
		int iRoleID = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos);
		// Removes every entry with that ID.
		m_tRoleList.RemoveAll(delegate(rRoleInfo tRole) { return tRole.ID == iRoleID; });
		UIHandle.AC_shortMsgForm.showMsg("角色已刪除", 1.5f);
		// Rebuilds the buttons and selects the first role, or switches to the create part if no
		// roles remain.
		ShowRoleList();
	}
	#endregion
}
