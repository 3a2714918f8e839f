/*
 * Drives a teleport window that builds one list button per transfer-point record and keeps a set
 * of map marker sprites in step with those buttons. OnCreateDo looks up the close button, the
 * marker sprites and the button template. Each time the window becomes visible,
 * DoCreateTransferBtns clones only the rows still missing, and DoSetTransferPointInfo fills, shows
 * or hides every row and its marker using the data and the player's current tool. A visited row
 * goes through DoAskTransfer and CheckCanTransfer to a confirmation dialog whose yes-callback,
 * DoTransfer, sends the request and closes the window; an unvisited row only shows a notice. Row
 * index i maps to record and marker number i + 1, and 0 means none.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// 傳送點視窗
/// </summary>
public class CUI_TransferForm : CBaseForm
{
	#region data type
	/// <summary>
	/// Holds the widgets found inside one cloned button row. Because it is a struct, the list keeps
	/// copies, so every field is filled before the copy is added and is never written back
	/// afterwards.
	/// </summary>
	public struct rOneTransferBtnObjs
	{
		public Transform m_parent_Transfer;
		public UIButton m_Btn_complete;
		public UILabel m_Btn_complete_Label_location;
		public UILabel m_Btn_complete_Label_map;
		public UILabel m_Btn_complete_Label_point;
		public UISprite m_Btn_complete_WoodManPic;		//右下木人像
		public UILabel m_Btn_complete_Label_WoodManLv;	//右下木人等級
		public UIButton m_Btn_undone;
		public UILabel m_Btn_undone_Label_location;
		public UILabel m_Btn_undone_Label_map;
		public UILabel m_Btn_undone_Label_point;
		public UILabel m_Btn_undone_Label_undone;
	}
	#endregion

	#region variable
	public override string MyObjName { get { return "Form_Teleport"; } }

	/// <summary>
	/// Compared against a record's Region to choose the map label text; any other region value
	/// leaves the label as it was.
	/// </summary>
	private const byte C_MapRegion_Nautical = 1;
	private const byte C_MapRegion_Mediterranean = 2;
	/// <summary>
	/// Format for shown coordinates, e.g. ShowMapX 120 and ShowMapY 45 become "X:120 Y:45".
	/// </summary>
	private const string C_MapPointShowStyle = "X:{0:D} Y:{1:D}";

	/// <summary>
	/// Sprite names swapped on a map marker: the plain one normally, the yellow one while that
	/// marker is highlighted.
	/// </summary>
	private const string C_Icon_rudder = "Icon_rudder";
	private const string C_Icon_rudder_yellow = "Icon_rudder_yellow";

	private const string C_Btn_Close = "Btn_Close";
	private const string C_Parent_Points = "Parent_Points";
	/// <summary>
	/// Used twice in OnCreateDo: first to count marker sprites whose names contain it, then
	/// stripped off so the rest of the name can be parsed as the marker number.
	/// </summary>
	private const string C_Prefix_Point = "Point";
	private const string C_ScrollView_Transfer = "ScrollView_Transfer";
	private const string C_Grid_BtnList = "Grid_BtnList";
	private const string C_parent_Transfer = "parent_Transfer";
	private const string C_Btn_complete = "Btn_complete";
	private const string C_Btn_complete_Label_location = "Label_location";
	private const string C_Btn_complete_Label_map = "Label_map";
	private const string C_Btn_complete_Label_point = "Label_point";
	private const string C_Btn_complete_WoodManPic = "Icon_Wood";
	private const string C_Btn_complete_Label_WoodManLv = "Label_WoodManLv";
	private const string C_Btn_undone = "Btn_undone";
	private const string C_Btn_undone_Label_location = "Label_location";
	private const string C_Btn_undone_Label_map = "Label_map";
	private const string C_Btn_undone_Label_point =	"Label_point";
	private const string C_Btn_undone_Label_undone = "Label_undone";

	private UIPanel m_ScrollView_Transfer;
	private UIGrid m_Grid_BtnList;
	/// <summary>
	/// Template row that is cloned for each button; it is hidden once cloning is done.
	/// </summary>
	private Transform m_parent_Transfer;
	/// <summary>
	/// One entry per cloned row, in creation order, so entry i is the button for record i + 1.
	/// </summary>
	private List<rOneTransferBtnObjs> m_OneTransferBtnObjsList = new List<rOneTransferBtnObjs>();

	//地圖上的地標物件
	private UISprite[] m_MapPointObjs;

	/// <summary>
	/// Order number of the record accepted in DoAskTransfer and sent by DoTransfer; it is reset to
	/// 0 when the window closes.
	/// </summary>
	private byte m_byTransferPointIdx;
	private byte mTransferPointIdx { get { return m_byTransferPointIdx; } set { m_byTransferPointIdx = value; } }
	/// <summary>
	/// Number of the marker currently shown yellow; 0 means none, which SetMapPointPic ignores.
	/// </summary>
	private byte m_byCurShowMapPointIdx;
	private byte mCurShowMapPointIdx { get { return m_byCurShowMapPointIdx; } set { m_byCurShowMapPointIdx = value; } }
	#endregion

	#region public
	#endregion

	#region private
	/// <summary>
	/// Looks up the widgets this form needs under FShowObj and does nothing when FShowObj is null.
	/// The row list is emptied so that later row creation starts numbering from 1 again.
	/// </summary>
	public override void OnCreateDo()
	{
		if (FShowObj == null)
		{
			return;
		}

		int iPointNum = 0;
		string strChildName;
		int i;
		int iMapPointObjsIdx = 0;
		if (m_OneTransferBtnObjsList != null)
		{
			m_OneTransferBtnObjsList.Clear();
		}
		UIButton tBtn = Game.Utility.g_Func.GetChildComponent<UIButton>(FShowObj, C_Btn_Close);
		if (tBtn != null)
		{
			tBtn.onClick.Clear();
			// The close button is wired to DoDisappear by method name, so renaming DoDisappear
			// breaks this link.
			tBtn.onClick.Add(new EventDelegate(this, "DoDisappear"));
		}
		
		UIPanel tparent_Points = Game.Utility.g_Func.GetChildComponent<UIPanel>(FShowObj, C_Parent_Points);
		if (tparent_Points != null)
		{
			UISprite[] tUISprite_arr = tparent_Points.gameObject.GetComponentsInChildren<UISprite>(true);
			if (tUISprite_arr != null)
			{
				for (i = 0; i < tUISprite_arr.Length; i++)
				{
					if (tUISprite_arr[i].name.Contains(C_Prefix_Point))
					{
						iPointNum++;
					}
				}

				// The array is one longer than the number of matching sprites so markers can be
				// stored by their 1-based number. For example, Point01, Point02 and Point03 give a
				// length of 4, "01" parses to 1, and slot 0 stays empty. Names that do not parse,
				// or that fall outside 1..count, are skipped.
				m_MapPointObjs = new UISprite[iPointNum + 1];
				for (i = 0; i < tUISprite_arr.Length; i++)
				{
					strChildName = tUISprite_arr[i].name.Replace(C_Prefix_Point, string.Empty);
					if (int.TryParse(strChildName, out iMapPointObjsIdx))
					{
						if (iMapPointObjsIdx > 0 && iMapPointObjsIdx < m_MapPointObjs.Length)
						{
							m_MapPointObjs[iMapPointObjsIdx] = tUISprite_arr[i];
						}
					}
				}
			}
		}
		// The template is found through the scroll view and then the grid. If either is missing,
		// m_Grid_BtnList or m_parent_Transfer stays null and DoCreateTransferBtns returns early.
		m_ScrollView_Transfer = Game.Utility.g_Func.GetChildComponent<UIPanel>(FShowObj, C_ScrollView_Transfer);
		if (m_ScrollView_Transfer)
		{
			m_Grid_BtnList = Game.Utility.g_Func.GetChildComponent<UIGrid>(m_ScrollView_Transfer.gameObject, C_Grid_BtnList);
			if (m_Grid_BtnList)
			{
				m_parent_Transfer = Game.Utility.g_Func.GetChildComponent<Transform>(m_Grid_BtnList.gameObject, C_parent_Transfer);
			}
		}
	}

	/// <summary>
	/// Runs on every show. The rows must exist before DoSetTransferPointInfo reads
	/// m_OneTransferBtnObjsList, hence this order. Hiding the window does nothing here.
	/// </summary>
	public override void OnShowStateChange()
	{
		if (FShowObj == null)
		{
			return;
		}

		if (Visible)
		{
			DoCreateTransferBtns();
			DoSetTransferPointInfo();
		}
		else
		{
		}
	}

	/// <summary>
	/// Shared close path for the close button and DoTransfer. It restores the highlighted marker,
	/// zeroes the player's ToolGridIdx and ToolsKind, clears both indices and hides the short
	/// message form before closing.
	/// </summary>
	private void DoDisappear()
	{
		CloseShowMapPointHighlight();
		Cplayer MyPlayer = WL.InGamePlayer;
		if (MyPlayer != null)
		{
			//		取消該道具
			MyPlayer.ToolGridIdx = 0;
			MyPlayer.ToolsKind = 0;
		}
		mTransferPointIdx = 0;
		mCurShowMapPointIdx = 0;

		if (Game.Logic.UIHandle.AC_shortMsgForm != null)
		{
			Game.Logic.UIHandle.AC_shortMsgForm.Disappear();
		}
		Disappear();
	}

	/// <summary> 產生傳送點按鈕物件 </summary>
	private void DoCreateTransferBtns()
	{
		if (m_parent_Transfer == null)
		{
			return;
		}
		if (m_Grid_BtnList == null)
		{
			return;
		}
		GameObject tNewObj;
		int iAryMaxLen = 0;
		int iPointIdx = 0;
		int i;
		if (Game.Data.DataMgrs.TransferPointData != null)
		{
			iAryMaxLen = Game.Data.DataMgrs.TransferPointData.GetCount();
		}
		// Only the shortfall is created. With 10 records and 6 rows already listed, the loop adds
		// rows 7 to 10. If existing rows already cover all records, the count is zero or negative
		// and nothing is added.
		iAryMaxLen -= m_OneTransferBtnObjsList.Count;
		rOneTransferBtnObjs tOneTransferBtnObjs;
		for (i = 1; i <= iAryMaxLen; i++)
		{
			// 1-based number of the row being made; it is also the record index passed to the
			// row's click handlers.
			iPointIdx = m_OneTransferBtnObjsList.Count + 1;
			tNewObj = NGUITools.AddChild(m_Grid_BtnList.gameObject, m_parent_Transfer.gameObject);
			// The clone suffix is replaced by a two-digit number, so the third row's "(Clone)"
			// becomes "03".
			tNewObj.name = tNewObj.name.Replace("(Clone)", string.Format("{0:D2}", iPointIdx));
			tOneTransferBtnObjs = new rOneTransferBtnObjs();
			tOneTransferBtnObjs.m_parent_Transfer = tNewObj.transform;
			tOneTransferBtnObjs.m_Btn_complete = Game.Utility.g_Func.GetChildComponent<UIButton>(tNewObj, C_Btn_complete);
			if (tOneTransferBtnObjs.m_Btn_complete)
			{
				tOneTransferBtnObjs.m_Btn_complete.onClick.Clear();
				EventDelegate tAskTransfer = new EventDelegate(this, "DoAskTransfer");
				// The row number is stored as the handler's first parameter, so DoAskTransfer
				// receives it when this button is clicked.
				tAskTransfer.parameters[0].value = iPointIdx;
				tOneTransferBtnObjs.m_Btn_complete.onClick.Add(tAskTransfer);

				tOneTransferBtnObjs.m_Btn_complete_Label_location = Game.Utility.g_Func.GetChildComponent<UILabel>(tOneTransferBtnObjs.m_Btn_complete.gameObject, C_Btn_complete_Label_location);
				SetLabelText(tOneTransferBtnObjs.m_Btn_complete_Label_location, string.Empty);
				tOneTransferBtnObjs.m_Btn_complete_Label_map = Game.Utility.g_Func.GetChildComponent<UILabel>(tOneTransferBtnObjs.m_Btn_complete.gameObject, C_Btn_complete_Label_map);
				SetLabelText(tOneTransferBtnObjs.m_Btn_complete_Label_map, string.Empty);
				tOneTransferBtnObjs.m_Btn_complete_Label_point = Game.Utility.g_Func.GetChildComponent<UILabel>(tOneTransferBtnObjs.m_Btn_complete.gameObject, C_Btn_complete_Label_point);
				SetLabelText(tOneTransferBtnObjs.m_Btn_complete_Label_point, string.Empty);
				tOneTransferBtnObjs.m_Btn_complete_WoodManPic = Game.Utility.g_Func.GetChildComponent<UISprite>(tOneTransferBtnObjs.m_Btn_complete.gameObject, C_Btn_complete_WoodManPic);
				if (tOneTransferBtnObjs.m_Btn_complete_WoodManPic != null)
				{
					// The level icon starts hidden; DoSetTransferPointInfo switches it on only
					// when a record has a level.
					Game.Utility.g_Func.SetGOActive(tOneTransferBtnObjs.m_Btn_complete_WoodManPic.gameObject, false);
				}
				tOneTransferBtnObjs.m_Btn_complete_Label_WoodManLv = Game.Utility.g_Func.GetChildComponent<UILabel>(tOneTransferBtnObjs.m_Btn_complete.gameObject, C_Btn_complete_Label_WoodManLv);
				SetLabelText(tOneTransferBtnObjs.m_Btn_complete_Label_WoodManLv, string.Empty);
			}
			tOneTransferBtnObjs.m_Btn_undone = Game.Utility.g_Func.GetChildComponent<UIButton>(tNewObj, C_Btn_undone);
			if (tOneTransferBtnObjs.m_Btn_undone)
			{
				tOneTransferBtnObjs.m_Btn_undone.onClick.Clear();
				EventDelegate tShowUndoneMsg = new EventDelegate(this, "DoShowUndoneMsg");
				// The same row number goes to DoShowUndoneMsg for the unvisited button.
				tShowUndoneMsg.parameters[0].value = iPointIdx;
				tOneTransferBtnObjs.m_Btn_undone.onClick.Add(tShowUndoneMsg);

				tOneTransferBtnObjs.m_Btn_undone_Label_location = Game.Utility.g_Func.GetChildComponent<UILabel>(tOneTransferBtnObjs.m_Btn_undone.gameObject, C_Btn_undone_Label_location);
				SetLabelText(tOneTransferBtnObjs.m_Btn_undone_Label_location, string.Empty);
				tOneTransferBtnObjs.m_Btn_undone_Label_map = Game.Utility.g_Func.GetChildComponent<UILabel>(tOneTransferBtnObjs.m_Btn_undone.gameObject, C_Btn_undone_Label_map);
				SetLabelText(tOneTransferBtnObjs.m_Btn_undone_Label_map, string.Empty);
				tOneTransferBtnObjs.m_Btn_undone_Label_point = Game.Utility.g_Func.GetChildComponent<UILabel>(tOneTransferBtnObjs.m_Btn_undone.gameObject, C_Btn_undone_Label_point);
				SetLabelText(tOneTransferBtnObjs.m_Btn_undone_Label_point, string.Empty);
				tOneTransferBtnObjs.m_Btn_undone_Label_undone = Game.Utility.g_Func.GetChildComponent<UILabel>(tOneTransferBtnObjs.m_Btn_undone.gameObject, C_Btn_undone_Label_undone);
			}

			m_OneTransferBtnObjsList.Add(tOneTransferBtnObjs);
		}
		// The template is hidden so it is not laid out as a row, and the grid is then enabled so
		// it repositions the new children.
		m_parent_Transfer.gameObject.SetActive(false);
		//重新佈置按鈕
		m_Grid_BtnList.enabled = true;
	}

	/// <summary> 設定所有前往地圖資訊 </summary>
	private void DoSetTransferPointInfo()
	{
		// Walks every row in the list. Rows past the record count, records with a zero OrderNum,
		// MarkID or SceneID, and records closed to the current tool kind are hidden together with
		// their marker through SetMapPointObjActive.
		int iAryLen = 0;
		int iPointIdx = 0;
		bool bEnable = false;
		bool bWasHere = false;
		byte bySearchMissionIdx = 0;
		ushort wBitID = 0;
		rOneTransferPointData tOneTransferPointData;
		tOneTransferPointData = new rOneTransferPointData();
		Cplayer MyPlayer = WL.InGamePlayer;
		if (MyPlayer == null)
		{
			return;
		}
		if (Game.Data.DataMgrs.TransferPointData != null)
		{
			iAryLen = Game.Data.DataMgrs.TransferPointData.GetCount();
		}
		for (int i = 0; i < m_OneTransferBtnObjsList.Count; i++)
		{
			// A row is enabled only while its 0-based index is below the record count.
			bEnable = i < iAryLen;
			if (m_OneTransferBtnObjsList[i].m_parent_Transfer)
			{
				if (m_OneTransferBtnObjsList[i].m_parent_Transfer.gameObject.activeSelf != bEnable)
				{
					m_OneTransferBtnObjsList[i].m_parent_Transfer.gameObject.SetActive(bEnable);
				}
			}
			if (bEnable)
			{
				iPointIdx = i + 1;
				tOneTransferPointData = Game.Data.DataMgrs.TransferPointData.GetData((byte)iPointIdx);
				//資料不對
				if (tOneTransferPointData.OrderNum == 0)
				{
					SetMapPointObjActive((byte)i, false);
					continue;
				}
				if (tOneTransferPointData.MarkID == 0)
				{
					SetMapPointObjActive((byte)i, false);
					continue;
				}
				if (tOneTransferPointData.SceneID == 0)
				{
					SetMapPointObjActive((byte)i, false);
					continue;
				}
				//資料對
				if (MyPlayer.ToolsKind == 1 || MyPlayer.ToolsKind == 2)
				{
					// Tool kinds 1 and 2 hide records whose OpenToWho is 2, and kind 3 hides
					// records whose OpenToWho is 3; any other kind hides none here.
					if (tOneTransferPointData.OpenToWho == 2)
					{
						SetMapPointObjActive((byte)i, false);
						continue;
					}
				}
				else if (MyPlayer.ToolsKind == 3)
				{
					if (tOneTransferPointData.OpenToWho == 3)
					{
						SetMapPointObjActive((byte)i, false);
						continue;
					}
				}
				SetMapPointObjActive((byte)i, true);
				//判斷已造訪
				bWasHere = true;
				// Visited is assumed true unless the tool kind is 3. In that case the record's
				// mark is looked up, and its BitID must give a nonzero result from
				// DetectBitMission.
				if (MyPlayer.ToolsKind == 3)
				{
					wBitID = Game.Data.DataMgrs.MarkData.FindOne(tOneTransferPointData.MarkID).BitID;
					bySearchMissionIdx = (byte)WL.GameManager.HumManage.DetectBitMission(wBitID);
					bWasHere = (bySearchMissionIdx > 0);
				}

				//開啟視窗
				if (m_OneTransferBtnObjsList[i].m_Btn_complete)
				{
					// Exactly one of the two buttons ends up active: the complete button when
					// visited, the undone button otherwise.
					if (m_OneTransferBtnObjsList[i].m_Btn_complete.gameObject.activeSelf != bWasHere)
					{
						m_OneTransferBtnObjsList[i].m_Btn_complete.gameObject.SetActive(bWasHere);
					}
				}
				if (m_OneTransferBtnObjsList[i].m_Btn_undone)
				{
					if (m_OneTransferBtnObjsList[i].m_Btn_undone.gameObject.activeSelf != !bWasHere)
					{
						m_OneTransferBtnObjsList[i].m_Btn_undone.gameObject.SetActive(!bWasHere);
					}
				}

				if (bWasHere)
				{
					//地點 ///地圖上的標誌名稱
					SetLabelText(m_OneTransferBtnObjsList[i].m_Btn_complete_Label_location, tOneTransferPointData.MapName);
					//地圖 //航海大地圖／地中海
					if (tOneTransferPointData.Region == C_MapRegion_Nautical)
					{
						SetLabelText(m_OneTransferBtnObjsList[i].m_Btn_complete_Label_map, "航海大地圖");
					}
					else if (tOneTransferPointData.Region == C_MapRegion_Mediterranean)
					{
						SetLabelText(m_OneTransferBtnObjsList[i].m_Btn_complete_Label_map, "地中海");
					}
					SetLabelText(m_OneTransferBtnObjsList[i].m_Btn_complete_Label_point, string.Format(C_MapPointShowStyle, tOneTransferPointData.ShowMapX, tOneTransferPointData.ShowMapY));

					// The level icon and label are only switched on here, e.g. TargetObjLv 5 shows
					// "Lv5". A level of 0 leaves them as they already were.
					if (tOneTransferPointData.TargetObjLv > 0)
					{
						if (m_OneTransferBtnObjsList[i].m_Btn_complete_WoodManPic != null)
						{
							Game.Utility.g_Func.SetGOActive(m_OneTransferBtnObjsList[i].m_Btn_complete_WoodManPic.gameObject, true);
						}
						if (m_OneTransferBtnObjsList[i].m_Btn_complete_Label_WoodManLv != null)
						{
							Game.Utility.g_Func.SetGOActive(m_OneTransferBtnObjsList[i].m_Btn_complete_Label_WoodManLv.gameObject, true);
							SetLabelText(m_OneTransferBtnObjsList[i].m_Btn_complete_Label_WoodManLv, string.Format("Lv{0:D}", tOneTransferPointData.TargetObjLv));
						}
					}
				}
				else
				{
					SetLabelText(m_OneTransferBtnObjsList[i].m_Btn_undone_Label_location, tOneTransferPointData.MapName);
					if (tOneTransferPointData.Region == C_MapRegion_Nautical)
					{
						SetLabelText(m_OneTransferBtnObjsList[i].m_Btn_undone_Label_map, "航海大地圖");
					}
					else if (tOneTransferPointData.Region == C_MapRegion_Mediterranean)
					{
						SetLabelText(m_OneTransferBtnObjsList[i].m_Btn_undone_Label_map, "地中海");
					}
					SetLabelText(m_OneTransferBtnObjsList[i].m_Btn_undone_Label_point, string.Format(C_MapPointShowStyle, tOneTransferPointData.ShowMapX, tOneTransferPointData.ShowMapY));
				}
			}
			else
			{
				// Rows past the record count also hide the marker with the matching number.
				SetMapPointObjActive((byte)i, false);
			}
		}
	}

	/// <summary> 詢問是否傳送 </summary>
	private void DoAskTransfer(int iPointIdx)
	{
		// The marker is highlighted first, even when the request is then rejected below.
		byte byTransferPointIdx = (byte)iPointIdx;
		//指定地圖點點亮
		ShowMapPointHighlight(iPointIdx);
		rOneTransferPointData tOneTransferPointData = Game.Data.DataMgrs.TransferPointData.GetData(byTransferPointIdx);
		//資料不對
		if (tOneTransferPointData.OrderNum == 0)
		{
			return;
		}
		if (tOneTransferPointData.SceneID == 0)
		{
			return;
		}
		if (!CheckCanTransfer(tOneTransferPointData))
		{
			Game.Logic.UIHandle.AC_shortMsgForm.Disappear();
			return;
		}
		Game.Logic.UIHandle.AC_shortMsgForm.Disappear();
		// The record's OrderNum, not the row number, is what DoTransfer later sends.
		mTransferPointIdx = tOneTransferPointData.OrderNum;
		// DoTransfer runs if the player confirms. DoNoTransfer runs if they cancel, and it only
		// removes the highlight.
		Game.Logic.UIHandle.WarningMsgForm.showMsg(DoTransfer, DoNoTransfer, string.Format("傳送至{0:S}，是否確定？", tOneTransferPointData.MapName));
	}

	/// <summary> 檢查是否能傳送 </summary>
	private bool CheckCanTransfer(rOneTransferPointData OneTransferPointData)
	{
		// Returns true only when a player exists, the record has a nonzero OrderNum and SceneID,
		// the player is not already in that scene, and ThingManage.CheckAndUseTransfer accepts the
		// player's tool slot and kind. The same-scene case also shows a two-second message.
		bool bRet = false;

		Cplayer player = WL.InGamePlayer;
		if (player == null)
		{
			return bRet;
		}

		//資料不對
		if (OneTransferPointData.OrderNum == 0)
		{
			return bRet;
		}
		if (OneTransferPointData.SceneID == 0)
		{
			return bRet;
		}

		//同場景不可使用
		if (player.SceneNum == OneTransferPointData.SceneID)
		{
			Game.Logic.UIHandle.AC_shortMsgForm.showMsg("同場景不可使用", 2F);
			return bRet;
		}

		// 判斷道具格數與種類 且 結果為可扣除道具
		if (!WL.GameManager.ThingManage.CheckAndUseTransfer(player.ToolGridIdx, player.ToolsKind))
		{
			return bRet;
		}

		//		已可以送出訊息
		bRet = true;
		return bRet;
	}

	private void DoTransfer()
	{
		Cplayer MyPlayer = WL.InGamePlayer;
		if (MyPlayer == null)
		{
			return;
		}
		// The payload is three bytes, each converted with ByteToChar and concatenated in this
		// order: record order number, tool slot, tool kind. It must be built before DoDisappear,
		// which zeroes all three values.
		WL.GameManager.FConnect.SedMessage((byte)AssemblyProtocol.CSMessage.SceneTransit, (byte)AssemblyProtocol.SceneTransitMessageOption.CS_UseTransit, Game.Connect.CBaseConnect.ByteToChar(mTransferPointIdx) + Game.Connect.CBaseConnect.ByteToChar(MyPlayer.ToolGridIdx) + Game.Connect.CBaseConnect.ByteToChar(MyPlayer.ToolsKind));
		DoDisappear();
	}

	private void DoNoTransfer()
	{
		CloseShowMapPointHighlight();
	}

	/// <summary>
	/// Handles rows not yet visited: it highlights the marker and shows a two-second notice, and no
	/// transfer is offered.
	/// </summary>
	private void DoShowUndoneMsg(int iPointIdx)
	{
		Game.Logic.UIHandle.AC_shortMsgForm.Disappear();
		//指定地圖點點亮
		ShowMapPointHighlight(iPointIdx);

		Game.Logic.UIHandle.AC_shortMsgForm.showMsg("未曾造訪過該場景，無法進行傳送", 2F);
	}

	/// <summary>
	/// Ignores a null label, since any label may be missing from a row.
	/// </summary>
	private void SetLabelText(UILabel uilab, string strText)
	{
		if (uilab == null)
		{
			return;
		}
		uilab.text = strText;
	}

	/// <summary> 點亮指定座標 </summary>
	/// <param name="iPointIdx"></param>
	private void ShowMapPointHighlight(int iPointIdx)
	{
		// Clicking the marker that is already lit does nothing, so its pending timer is not
		// restarted.
		if (mCurShowMapPointIdx > 0)
		{
			if (mCurShowMapPointIdx == iPointIdx)
			{
				return;
			}
		}

		//如果有排程先放掉
		string strFunc = "CloseShowMapPointHighlight";
		// Any pending un-highlight is cancelled and the previous marker is restored before the new
		// one is lit, so only one marker is yellow at a time.
		if (IsInvoking(strFunc))
		{
			CancelInvoke(strFunc);
		}

		CloseShowMapPointHighlight();
		mCurShowMapPointIdx = (byte)iPointIdx;
		// The new marker turns yellow, and Unity's Invoke, called by method name, reverts it after
		// 3 seconds.
		SetMapPointPic(mCurShowMapPointIdx, C_Icon_rudder_yellow);

		//設定排程
		Invoke(strFunc, 3F);
	}

	/// <summary> 關閉指定座標 </summary>
	private void CloseShowMapPointHighlight()
	{
		// With number 0 no sprite changes, so calling this when nothing is lit has no visible
		// effect.
		SetMapPointPic(mCurShowMapPointIdx, C_Icon_rudder);
		mCurShowMapPointIdx = 0;
	}


	private void SetMapPointPic(byte byIdx, string Picname)
	{
		// Number 0 and anything past the array are ignored, matching the 1-based marker numbering.
		if (byIdx > 0 && byIdx < m_MapPointObjs.Length)
		{
			Game.Utility.g_Func.SetspriteName(m_MapPointObjs[byIdx], Picname);
		}
	}

	/// <summary>
	/// Takes a 0-based row index and toggles the row at byIdx together with the marker at byIdx +
	/// 1, e.g. row 0 with marker 1. SetActive is called only when the state actually changes.
	/// </summary>
	private void SetMapPointObjActive(byte byIdx, bool bActive)
	{
		//按鈕
		if (byIdx < m_OneTransferBtnObjsList.Count)
		{
			if (m_OneTransferBtnObjsList[byIdx].m_parent_Transfer)
			{
				if (m_OneTransferBtnObjsList[byIdx].m_parent_Transfer.gameObject.activeSelf != bActive)
				{
					m_OneTransferBtnObjsList[byIdx].m_parent_Transfer.gameObject.SetActive(bActive);
				}
			}
		}
		// Shifts from the row index to the marker number.
		byIdx++;
		//地標
		if (byIdx < m_MapPointObjs.Length)
		{
			if (m_MapPointObjs[byIdx] != null)
			{
				if (m_MapPointObjs[byIdx].gameObject.activeSelf != bActive)
				{
					m_MapPointObjs[byIdx].gameObject.SetActive(bActive);
				}
			}
		}
	}
	#endregion
}
