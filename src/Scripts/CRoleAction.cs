/*
 * Draws a player character as stacked NGUI sprite layers (shadow, body, hair, equipment slots),
 * each with its own animation, and keeps those layers showing the same pose and frame. LinkParts
 * finds the layer objects once and builds parallel arrays indexed by E_RoleSprite. Those arrays
 * hold the picture number, colour table, sprite and animation for each layer, and a
 * CSpriteAnimGroup shares them. SetSex, SetHair, SetEquip, SetBodyOff and the Clear methods record
 * a picture per layer and load its atlas, or request a download; CheckSpecialAtlas or DoCheckShow
 * finish the layer later. LateUpdate fires the walk-end callbacks, moves team followers and
 * refreshes the layers every frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game.Const;
using Game.Data;
using Game.Type;
using Game.Type.Role;
using Game.Utility;

/// <summary>
/// 玩家角色的顯示 : 身體、頭髮、裝備多層圖, 交通工具, 隊伍跟隨
/// </summary>
public class CRoleAction : CBaseRoleAction
{
	#region 常數
	// 各圖層物件路徑 (以 E_RoleSprite 為索引, 裝備圖層 = Max - Weapon + FitType)
	private static readonly string[] C_PartObjName =
	{
		/*Shadow*/		C_RoleShadowObjName,
		/*Body*/		"ShowBodyContainer/Body",
		/*Hair*/		"ShowBodyContainer/Hair",
		/*Decorative2*/	"ShowBodyContainer/Decorative2",
		/*FitType 1*/	"ShowBodyContainer/Equip_Head",
		/*FitType 2*/	"ShowBodyContainer/Equip_Body",
		/*FitType 3*/	"ShowBodyContainer/Equip_Hand",
		/*FitType 4*/	"ShowBodyContainer/Equip_Wrist",
		/*FitType 5*/	"ShowBodyContainer/Equip_Boot",
		/*FitType 6*/	"ShowBodyContainer/Equip_Spec",
	};
	/// <summary>
	/// The hair picture goes on the Decorative1 layer index, not on a separate Hair enum entry.
	/// </summary>
	private const int C_HairPart = (int)E_RoleSprite.Decorative1;
	/// <summary>
	/// Frame rate given only to animation components that LinkParts has to add itself.
	/// </summary>
	private const int C_PartFPS = 5;
	private const string C_FightSmokeName = "FightSmoke";
	private const string C_FishingRodName = "FishingRod";
	private const string C_VacuumName = "Vacuum";
	private const string C_WaitPKLabel = "Label_WaitPK";
	private const string C_GuildLabel = "Label_Guild";
	/// <summary>
	/// Passed in place of an empty colour table when the vacuum download file name is built.
	/// </summary>
	private const string C_NoColor = "444444444444444444444444444444444444";
	// 身體圖號 = 1000 + 性別 (圖集下載完成時圖號取檔名中的四位數)
	public const ushort C_BodyPicBase = 1000;
	private const float C_FollowDistance = 40f;		// 跟隨隊長的距離
	private const float C_RideNameAddY = 30f;		// 騎乘時名字上移
	/// <summary>
	/// Extra border added on every side of the screen rectangle in DoCheckPlayerSeen.
	/// </summary>
	private const float C_SeenMargin = 64f;

	/// <summary>
	/// Shared by all instances and keyed by resource path, so each head atlas is loaded once.
	/// </summary>
	private static Dictionary<string, UIAtlas> FHeadPicMap = new Dictionary<string, UIAtlas>();
	/// <summary>
	/// Characters whose vacuum atlas is still downloading; OnVacuumAtlasDownloadDo replays and
	/// empties it, and OnDestroy removes the instance.
	/// </summary>
	private static List<CRoleAction> FVacuumWaitList = new List<CRoleAction>();
	#endregion

	#region 成員
	protected CBasePlayer m_cPlayerSource;
	protected CSpriteAnimGroup mSpriteAnimationGroup;

	private UISprite[] m_arySprite;
	private UISpriteAnimation[] m_aryAnim;
	/// <summary>
	/// Kept even while the atlas is missing, so DoCheckShow and CheckSpecialAtlas can reload the
	/// same picture later.
	/// </summary>
	private ushort[] m_aryPartPic;			// 各圖層的圖號 (0 為無)
	private string[] m_aryPartColor;		// 各圖層的色表
	private byte m_bySex;
	private byte m_byHeadStyle;
	/// <summary>
	/// Non-zero blocks SetSex from replacing the body and makes ClearEquip clear every equipment
	/// slot.
	/// </summary>
	private ushort m_wBodyOffID;			// 變身的 NpcID
	private rPallet m_rPallet;
	/// <summary>
	/// Set once SetMaterialChangeColor has run; from then on every atlas load or download reapplies
	/// the palette to that layer.
	/// </summary>
	private bool m_bHasPallet = false;
	/// <summary>
	/// Set by WalkTo and cleared before FinishDo runs, so the walk-end callbacks fire once per
	/// walk.
	/// </summary>
	private bool m_bWalkStarted = false;
	private bool m_bShowFightSmoke = false;
	private bool m_bShowVacuum = false;
	private GameObject m_FightSmoke;

	public ProcOfVoid OnWalkToDo;			// 走路停下時
	public ProcOfVoid OnStartWalkDo;		// 開始走路時
	public ProcOfVoid OnEndWalkDo;			// 走路結束時

	public GameObject FollowTarget;			// 隊伍跟隨的對象
	public E_FollowType FollowType = E_FollowType.None;
	public CRoleAction LeaderRoleAction;	// 共乘交通工具的隊長
	public UISprite TrafficSprite;			// 交通工具圖
	public UISprite TrafficCoverSprite;		// 交通工具前景圖
	#endregion

	#region 屬性
	/// <summary> 各圖層圖 (以 E_RoleSprite 為索引) </summary>
	protected new UISprite[] RoleSprite
	{
		// Hides the base single-sprite member; the lazy LinkParts covers access before Awake has
		// run.
		get
		{
			if (m_arySprite == null)
				LinkParts();
			return m_arySprite;
		}
	}

	/// <summary> 各圖層動畫 (以 E_RoleSprite 為索引) </summary>
	protected new UISpriteAnimation[] SpriteAnim
	{
		get
		{
			if (m_aryAnim == null)
				LinkParts();
			return m_aryAnim;
		}
	}

	public CBasePlayer SrcPlayerInfo
	{
		get { return m_cPlayerSource; }
	}

	public UIPanel PanelThisObj
	{
		get
		{
			// Caches the panel lookup in MyPanel.
			if (MyPanel == null)
				MyPanel = GetComponent<UIPanel>();
			return MyPanel;
		}
	}

	/// <summary> 黑白大戰的戰鬥煙霧 </summary>
	public bool IsShowFightSmoke
	{
		get { return m_bShowFightSmoke; }
		set
		{
			m_bShowFightSmoke = value;
			// The smoke object is found or created only when turned on: an existing child is
			// reused, otherwise the prefab is loaded and parented at zero offset and unit scale.
			if (value && m_FightSmoke == null)
			{
				Transform trSmoke = transform.FindChild(C_FightSmokeName);
				if (trSmoke != null)
					m_FightSmoke = trSmoke.gameObject;
				else
				{
					UnityEngine.Object oPrefab = Resources.Load("Prefabs/FightSmoke");
					if (oPrefab != null)
					{
						m_FightSmoke = (GameObject)Instantiate(oPrefab);
						m_FightSmoke.name = C_FightSmokeName;
						m_FightSmoke.transform.parent = transform;
						m_FightSmoke.transform.localPosition = Vector3.zero;
						m_FightSmoke.transform.localScale = Vector3.one;
					}
				}
			}
			// If the prefab could not be loaded, only the flag changes.
			if (m_FightSmoke != null)
				g_Func.SetGOActive(m_FightSmoke, value);
		}
	}
	#endregion

	#region Unity事件
	protected override void Awake()
	{
		base.Awake();
		// Runs after base.Awake so the body sprite found here replaces the base fields.
		LinkParts();
	}

	protected override void OnDestroy()
	{
		// The wait list is static, so a destroyed character must leave it, or a later download
		// would call into it.
		FVacuumWaitList.Remove(this);
		m_cPlayerSource = null;
		FollowTarget = null;
		LeaderRoleAction = null;
		TrafficSprite = null;
		TrafficCoverSprite = null;
		OnWalkToDo = null;
		OnStartWalkDo = null;
		OnEndWalkDo = null;
		base.OnDestroy();
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();

		// 走路結束
		if (m_bWalkStarted && !IsWalking)
		{
			m_bWalkStarted = false;
			FinishDo();
		}
		// Follow runs after the walk check, so a finished walk can start the next follow step in
		// the same frame.
		UpdateFollow();
		if (mSpriteAnimationGroup != null)
			mSpriteAnimationGroup.UpdateShow();
	}
	#endregion

	#region 靜態
	/// <summary>
	/// 依性別與髮型取得頭像圖集
	/// </summary>
	public static UIAtlas GetHeadPic(byte bySex, byte byHeadStyle)
	{
		// For example, sex 1 and style 3 give "Atlas/Heads/Atlas_Head_1_3".
		string strName = string.Format("Atlas/Heads/Atlas_Head_{0:D}_{1:D}", bySex, byHeadStyle);
		UIAtlas cAtlas;
		// A cached entry that has become null is reloaded; a failed load is not cached, so it is
		// tried again next call.
		if (FHeadPicMap.TryGetValue(strName, out cAtlas) && cAtlas != null)
			return cAtlas;
		cAtlas = Resources.Load(strName, typeof(UIAtlas)) as UIAtlas;
		if (cAtlas != null)
			FHeadPicMap[strName] = cAtlas;
		return cAtlas;
	}

	/// <summary>
	/// 吸塵器圖集下載完成 : 等待中的角色重新顯示
	/// </summary>
	public static void OnVacuumAtlasDownloadDo()
	{
		// Copied and cleared before the loop because UpdVacuumShow adds the character back when
		// its atlas is still missing.
		CRoleAction[] aryWait = FVacuumWaitList.ToArray();
		FVacuumWaitList.Clear();
		for (int i = 0; i < aryWait.Length; i++)
		{
			if (aryWait[i] != null)
				aryWait[i].UpdVacuumShow(aryWait[i].m_bShowVacuum);
		}
	}
	#endregion

	#region 圖層
	private void LinkParts()
	{
		// Arrays are sized Max + 1 so every enum value can be an index; the loop also stops at the
		// end of C_PartObjName, and layers past it stay null.
		int iMax = (int)E_RoleSprite.Max + 1;
		m_arySprite = new UISprite[iMax];
		m_aryAnim = new UISpriteAnimation[iMax];
		m_aryPartPic = new ushort[iMax];
		m_aryPartColor = new string[iMax];
		for (int i = 0; i < iMax && i < C_PartObjName.Length; i++)
		{
			if (C_PartObjName[i] == null)
				continue;
			Transform trPart = transform.FindChild(C_PartObjName[i]);
			// A missing child object leaves that layer null, and every later method skips null
			// layers.
			if (trPart == null)
				continue;
			m_arySprite[i] = trPart.GetComponent<UISprite>();
			// The shadow keeps its sprite but gets no animation, so SetPartPose never changes it.
			if (i == (int)E_RoleSprite.Shadow || m_arySprite[i] == null)
				continue;
			m_aryAnim[i] = trPart.GetComponent<UISpriteAnimation>();
			if (m_aryAnim[i] == null)
			{
				m_aryAnim[i] = trPart.gameObject.AddComponent<UISpriteAnimation>();
				m_aryAnim[i].framesPerSecond = C_PartFPS;
			}
		}
		if (m_arySprite[(int)E_RoleSprite.Body] != null)
		{
			// The base class drives the body through these single fields, while the other layers
			// are driven here.
			base.RoleSprite = m_arySprite[(int)E_RoleSprite.Body];
			base.SpriteAnim = m_aryAnim[(int)E_RoleSprite.Body];
		}
		// The group holds the same array objects, so later writes to their elements are seen by it
		// as well.
		mSpriteAnimationGroup = new CSpriteAnimGroup(m_arySprite, m_aryAnim);
	}

	private static int EquipPart(int iFitType)
	{
		// Maps equipment FitType 1..6 to a layer index by offsetting from the Max/Weapon enum
		// values; SetPartPic drops any index that has no sprite.
		return (int)E_RoleSprite.Max - (int)E_RoleSprite.Weapon + iFitType;
	}

	// 設定一個圖層的圖, 沒有圖集就下載
	private void SetPartPic(int iPart, ushort wPic, string strColor, E_PrefabUseType eType)
	{
		// Reading RoleSprite first makes sure the arrays exist before m_arySprite is indexed.
		if (RoleSprite == null || iPart < 0 || iPart >= m_arySprite.Length || m_arySprite[iPart] == null)
			return;
		m_aryPartPic[iPart] = wPic;
		m_aryPartColor[iPart] = strColor;
		UISprite cSp = m_arySprite[iPart];
		// Picture 0 means the slot is empty: any pending download is cancelled, and the atlas and
		// sprite name are cleared before the object is hidden.
		if (wPic == 0)
		{
			CancelDownload(cSp);
			cSp.atlas = null;
			cSp.spriteName = string.Empty;
			g_Func.SetGOActive(cSp.gameObject, false);
			return;
		}
		g_Func.SetGOActive(cSp.gameObject, true);
		LoadPartAtlas(iPart, eType);
	}

	/// <summary>
	/// Picks the atlas source: NpcAtlas for a transformed body, the role atlas when there is no
	/// colour table, and the equipment atlas otherwise.
	/// </summary>
	private void LoadPartAtlas(int iPart, E_PrefabUseType eType)
	{
		UISprite cSp = m_arySprite[iPart];
		ushort wPic = m_aryPartPic[iPart];
		string strColor = m_aryPartColor[iPart];
		UIAtlas cAtlas = null;
		if (WL.GameManager != null && WL.GameManager.AtlasManager != null)
		{
			if (eType == E_PrefabUseType.NpcAtlas)
				cAtlas = WL.GameManager.AtlasManager.GetAtlas_Npc(wPic, strColor);
			else if (string.IsNullOrEmpty(strColor))
				cAtlas = WL.GameManager.AtlasManager.GetAtlas_Role(wPic);
			else
				cAtlas = WL.GameManager.AtlasManager.GetAtlas_Equip(wPic, strColor);
		}
		// A null atlas means it is not loaded yet; the download is asked for with the same
		// picture, colour and type, and the layer stays without an atlas until then.
		if (cAtlas == null)
		{
			cSp.atlas = null;
			DoAtlasDownload(cSp, wPic, strColor, eType);
			return;
		}
		cSp.atlas = cAtlas;
		cSp.MakePixelPerfect();
		// After a new atlas, the pose is forced so the animation rebuilds its frame list from that
		// atlas.
		SetPartPose(iPart, true);
		// Weapon-layer tinting and palette colours are reapplied here because a new atlas starts
		// without them.
		if (iPart == EquipPart(3))
			SetSpecEquipChangeColor(cSp);
		if (m_bHasPallet)
			ApplyPallet(iPart);
	}

	// 某一圖層跟上目前的動作
	private bool SetPartPose(int iPart, bool bForce)
	{
		UISprite cSp = m_arySprite[iPart];
		UISpriteAnimation cAnim = m_aryAnim[iPart];
		if (cSp == null || cAnim == null || cSp.atlas == null)
			return false;
		// For action name N the animation prefix is "N-"; poses other than Walk also set the still
		// frame "N-1" at once.
		string strPrefix = GetActionPicName(CurrPose, Direction) + "-";
		if (CurrPose != E_Pose.Walk)
			cSp.spriteName = strPrefix + "1";
		// Returns false when nothing changed, so SetPose can skip the resync.
		if (!bForce && cAnim.namePrefix == strPrefix)
			return false;
		cAnim.RebuildSpriteList();
		CommSetSpriteAnim(cAnim, CurrPose, Direction);
		return true;
	}

	/// <summary>
	/// 全部圖層的動畫從頭同步播放
	/// </summary>
	public void DoResetAndSyncPlay()
	{
		if (mSpriteAnimationGroup != null)
			mSpriteAnimationGroup.ResetAndPlay();
	}

	public override void SetPose(E_Pose ePose)
	{
		// Before the layers are linked, only the pose is stored, and a forced pose wins over the
		// requested one.
		if (RoleSprite == null || base.RoleSprite == null)
		{
			CurrPose = (NowForcePose != E_Pose.None) ? NowForcePose : ePose;
			return;
		}
		base.SetPose(ePose);
		bool bNeedSync = false;
		for (int i = 0; i < m_arySprite.Length; i++)
		{
			// The base call already handled the body, and the shadow has no animation.
			if (i == (int)E_RoleSprite.Shadow || i == (int)E_RoleSprite.Body)
				continue;
			if (SetPartPose(i, false))
				bNeedSync = true;
		}
		// Any layer that switched prefix restarts all layers together so their frames stay aligned
		// with the body.
		if (bNeedSync)
			DoResetAndSyncPlay();
	}

	public bool CheckCanChangePose(E_Pose ePose)
	{
		return CheckCanChangePose(ePose, Direction);
	}

	/// <summary>
	/// 身體 (依性別)
	/// </summary>
	public void SetSex(byte bySex)
	{
		m_bySex = bySex;
		if (m_wBodyOffID != 0)
			return;
		// Body picture is 1000 + sex, so sex 1 gives picture 1001, loaded from the role atlas with
		// no colour table.
		SetPartPic((int)E_RoleSprite.Body, (ushort)(C_BodyPicBase + bySex), string.Empty, E_PrefabUseType.RoleAtlas);
	}

	/// <summary>
	/// 頭髮 (依性別與髮型的初始頭部)
	/// </summary>
	public void SetHair(byte bySex, byte byHeadStyle)
	{
		m_bySex = bySex;
		m_byHeadStyle = byHeadStyle;
		// The initial fit-type-1 (head) item for this sex and head style decides the hair picture.
		ushort wHairID = gGameRuleFunc.GetInintialEquip(1, bySex, byHeadStyle);
		SetPartPic(C_HairPart, GetEquipPic(wHairID), GetEquipColor(wHairID), E_PrefabUseType.RoleAtlas);
	}

	public void ClearHair()
	{
		SetPartPic(C_HairPart, 0, string.Empty, E_PrefabUseType.RoleAtlas);
	}

	/// <summary>
	/// 穿上一件裝備的外觀
	/// </summary>
	public virtual void SetEquip(byte bySex, ushort wItemID)
	{
		COneItemData cItem = DataMgrs.ItemData.GetOneItem(wItemID);
		// Items that are not found or are not equipment slots 1..6 are ignored and the layer keeps
		// what it showed.
		if (cItem.ID == 0 || cItem.FitType < 1 || cItem.FitType > 6)
			return;
		m_bySex = bySex;
		ushort wPic = DataMgrs.ItemData.GetEquipPic(bySex, wItemID);
		// No picture for this sex also leaves the current layer unchanged, unlike ClearEquip,
		// which hides it.
		if (wPic == CItemDataManager.C_NoEquipPic)
			return;
		SetPartPic(EquipPart(cItem.FitType), wPic, DataMgrs.ItemData.GetEquipColorTable(wItemID, bySex), E_PrefabUseType.RoleAtlas);
	}

	/// <summary>
	/// 全部裝備還原為初始外觀
	/// </summary>
	public void ClearEquip()
	{
		for (byte i = 1; i <= 6; i++)
			ClearEquip(i);
	}

	/// <summary>
	/// 某部位還原為初始外觀 (頭部由頭髮顯示)
	/// </summary>
	public void ClearEquip(byte byFitType)
	{
		if (byFitType < 1 || byFitType > 6)
			return;
		// The head slot always clears to nothing because hair stands in for it, and while
		// transformed every slot clears to nothing; other slots go back to the initial item.
		ushort wInitID = (byFitType == 1 || m_wBodyOffID != 0) ? (ushort)0 : gGameRuleFunc.GetInintialEquip(byFitType, m_bySex, m_byHeadStyle);
		SetPartPic(EquipPart(byFitType), GetEquipPic(wInitID), GetEquipColor(wInitID), E_PrefabUseType.RoleAtlas);
	}

	/// <summary>
	/// 裝備全部不顯示
	/// </summary>
	public void SetEquipShowNone()
	{
		for (int i = 1; i <= 6; i++)
			SetPartPic(EquipPart(i), 0, string.Empty, E_PrefabUseType.RoleAtlas);
	}

	private ushort GetEquipPic(ushort wItemID)
	{
		if (wItemID == 0)
			return 0;
		ushort wPic = DataMgrs.ItemData.GetEquipPic(m_bySex, wItemID);
		// Item 0 and the no-picture marker both map to picture 0, which makes SetPartPic hide the
		// layer.
		return (wPic == CItemDataManager.C_NoEquipPic) ? (ushort)0 : wPic;
	}

	private string GetEquipColor(ushort wItemID)
	{
		return (wItemID == 0) ? string.Empty : DataMgrs.ItemData.GetEquipColorTable(wItemID, m_bySex);
	}

	/// <summary>
	/// 變身為 Npc 外型
	/// </summary>
	public void SetBodyOff(ushort wNpcID)
	{
		m_wBodyOffID = wNpcID;
		// Passing 0 only clears the stored id; restoring the player body is left to ClearBodyOff.
		if (wNpcID == 0)
			return;
		SetPartPic((int)E_RoleSprite.Body, DataMgrs.NpcData.GetBodyPicNum(wNpcID),
			DataMgrs.NpcData.GetColorTable(wNpcID), E_PrefabUseType.NpcAtlas);
		// If the NPC atlas is still downloading, this returns early because the body has no atlas,
		// and it must be called again after the download.
		AfterBodyOffAtlasChangeDo();
	}

	public void ClearBodyOff()
	{
		if (m_wBodyOffID == 0)
			return;
		m_wBodyOffID = 0;
		UISprite cBody = RoleSprite[(int)E_RoleSprite.Body];
		if (cBody != null)
		{
			// Undoes the offset and 2x scale that AfterBodyOffAtlasChangeDo applied, keeping the
			// depth z.
			cBody.transform.localPosition = new Vector3(0, 0, cBody.transform.localPosition.z);
			cBody.transform.localScale = Vector3.one;
		}
		// The id is cleared first so SetSex is no longer blocked and reloads the player body.
		SetSex(m_bySex);
	}

	/// <summary>
	/// 變身圖集換好後 : 依 Npc 圖尺寸調整位置
	/// </summary>
	public void AfterBodyOffAtlasChangeDo()
	{
		UISprite cBody = RoleSprite[(int)E_RoleSprite.Body];
		if (m_wBodyOffID == 0 || cBody == null || cBody.atlas == null)
			return;
		bool bHuge = DataMgrs.NpcData.GetVisibleKind(m_wBodyOffID);
		E_JmaPicSize eSize = DataMgrs.NpcData.GetBodySizeKind(m_wBodyOffID);
		// For example, a huge NPC with a 256 picture gets draw size 256, scale 2 and y offset
		// -200, while a normal 128 one gets 128, scale 1 and -32.
		FJmaWH = (eSize == E_JmaPicSize._128) ? 128 : 256;
		float fOffY = (eSize == E_JmaPicSize._256) ? (bHuge ? -200f : -100f) : (bHuge ? -64f : -32f);
		cBody.transform.localScale = bHuge ? new Vector3(2, 2, 1) : Vector3.one;
		cBody.transform.localPosition = new Vector3(0, fOffY, cBody.transform.localPosition.z);
		cBody.MakePixelPerfect();
		SetPartPose((int)E_RoleSprite.Body, true);
	}

	/// <summary>
	/// 某張圖下載好後 : 屬於自己的圖層就重新跟上動作與顏色
	/// </summary>
	public void CheckSpecialAtlas(UISprite cSp)
	{
		if (cSp == null || RoleSprite == null)
			return;
		// The sprite is matched by reference; sprites from other characters give -1 and are
		// ignored.
		int iPart = Array.IndexOf(m_arySprite, cSp);
		if (iPart < 0)
			return;
		if (m_aryPartPic[iPart] != 0)
			g_Func.SetGOActive(cSp.gameObject, iPart != (int)E_RoleSprite.Weapon || m_cPlayerSource == null || m_cPlayerSource.Traffic == null);
		SetPartPose(iPart, true);
		if (iPart == EquipPart(3))
			SetSpecEquipChangeColor(cSp);
		if (m_bHasPallet)
			ApplyPallet(iPart);
	}

	/// <summary>
	/// 依調色盤改變膚色、眼睛、頭髮、衣服顏色
	/// </summary>
	public void SetMaterialChangeColor(rPallet rColor)
	{
		m_rPallet = rColor;
		m_bHasPallet = true;
		ApplyPallet((int)E_RoleSprite.Body);
		ApplyPallet(C_HairPart);
		// Only body (skin and eyes), hair and equipment slot 2 (clothes) take palette colours;
		// layers without an atlas get them once they load.
		ApplyPallet(EquipPart(2));
	}

	private void ApplyPallet(int iPart)
	{
		UISprite cSp = RoleSprite[iPart];
		if (cSp == null || cSp.atlas == null)
			return;
		if (iPart == (int)E_RoleSprite.Body)
		{
			// Each region's colour is the three palette components joined as text.
			gGameRuleFunc.ChangeMaterialColor(cSp, E_ColorRegion.Skin, "" + m_rPallet.DermaColorA + m_rPallet.DermaColorB + m_rPallet.DermaColorC);
			gGameRuleFunc.ChangeMaterialColor(cSp, E_ColorRegion.Eye, "" + m_rPallet._Orna1ColorA + m_rPallet._Orna1ColorB + m_rPallet._Orna1ColorC);
		}
		else if (iPart == C_HairPart)
			gGameRuleFunc.ChangeMaterialColor(cSp, E_ColorRegion.Hair, "" + m_rPallet.HairColorA + m_rPallet.HairColorB + m_rPallet.HairColorC);
		else if (iPart == EquipPart(2))
			gGameRuleFunc.ChangeMaterialColor(cSp, E_ColorRegion.Clothes, "" + m_rPallet.ClothesColorA + m_rPallet.ClothesColorB + m_rPallet.ClothesColorC);
	}

	/// <summary>
	/// 武器依調色盤的武器色調整色調
	/// </summary>
	protected void SetSpecEquipChangeColor(UISprite cSp)
	{
		if (cSp == null)
			return;
		if (m_cPlayerSource == null)
		{
			// Without a source player, the weapon is shown untinted.
			cSp.color = Color.white;
			return;
		}
		rPallet rColor = m_cPlayerSource.PlayerPallet;
		Vector3 v3Add = gGameRuleFunc.ProcessDataValueToColor("" + rColor.WeaponBaseColorA + rColor.WeaponBaseColorB + rColor.WeaponBaseColorC);
		// The weapon colour becomes an offset added to white and clamped, so offset (-0.3, 0, 0.5)
		// gives colour (0.7, 1, 1).
		cSp.color = new Color(Mathf.Clamp01(1f + v3Add.x), Mathf.Clamp01(1f + v3Add.y), Mathf.Clamp01(1f + v3Add.z), 1f);
	}
	#endregion

	#region 資料來源與狀態圖
	public void SetDataSource(CBasePlayer cSource)
	{
		m_cPlayerSource = cSource;
		// A null source keeps the previously stored sex and head style.
		if (cSource == null)
			return;
		m_bySex = cSource.Sex;
		m_byHeadStyle = cSource.HeadStyle;
	}

	/// <summary>
	/// 乘坐交通工具時收起武器
	/// </summary>
	public void SetWeaponActive()
	{
		UISprite cWeapon = RoleSprite[(int)E_RoleSprite.Weapon];
		if (cWeapon == null)
			return;
		bool bRiding = m_cPlayerSource != null && m_cPlayerSource.Traffic != null;
		// The weapon is shown only when the player is not riding and the weapon layer has a
		// picture.
		g_Func.SetGOActive(cWeapon.gameObject, !bRiding && m_aryPartPic[(int)E_RoleSprite.Weapon] != 0);
	}

	/// <summary>
	/// 釣竿 : 依交通工具與方向擺放
	/// </summary>
	public void SetFishingRodActive(CBasePlayer cPlayer, bool bActive)
	{
		Transform trRod = (FShowContainer != null) ? FShowContainer.FindChild(C_FishingRodName) : null;
		if (trRod == null)
			return;
		g_Func.SetGOActive(trRod.gameObject, bActive);
		if (!bActive)
			return;
		// Boat kinds not listed in the switch keep the on-foot position table.
		Vector2[] aryPos = gFishingRod.FishingRodPosition;
		if (cPlayer != null && cPlayer.Traffic != null)
		{
			switch (gGameRuleFunc.GetTrafficKind(cPlayer.Traffic.ItemID))
			{
				case E_TrafficKind.Canoe: aryPos = gFishingRod.Canoe_FishingRodPosition; break;
				case E_TrafficKind.SailBoat: aryPos = gFishingRod.SailBoat_FishingRodPosition; break;
				case E_TrafficKind.SteamBoat: aryPos = gFishingRod.SteamBoat_FishingRodPosition; break;
				case E_TrafficKind.Raft: aryPos = gFishingRod.Raft_FishingRodPosition; break;
				case E_TrafficKind.Yacht: aryPos = gFishingRod.Yacht_FishingRodPosition; break;
			}
		}
		// Direction is folded to 0..7 and mapped through C_8Way to pick the position and depth
		// offset for that facing.
		int iWay = gRoleConst.C_8Way[Direction % 8];
		trRod.localPosition = new Vector3(aryPos[iWay].x, aryPos[iWay].y, trRod.localPosition.z);
		UISprite cRod = trRod.GetComponent<UISprite>();
		if (cRod != null && RoleSprite[(int)E_RoleSprite.Body] != null)
			cRod.depth = RoleSprite[(int)E_RoleSprite.Body].depth + gFishingRod.FishingRodDepth[iWay];
	}

	/// <summary>
	/// 自動採集的吸塵器
	/// </summary>
	public void UpdVacuumShow(bool bShow)
	{
		m_bShowVacuum = bShow;
		Transform trVacuum = (FShowContainer != null) ? FShowContainer.FindChild(C_VacuumName) : null;
		if (trVacuum == null)
			return;
		UISprite cSp = trVacuum.GetComponent<UISprite>();
		// The vacuum shown is the item in equipment slot 6 of the source player.
		ushort wItemID = (m_cPlayerSource != null) ? m_cPlayerSource.Equip[6].ID : (ushort)0;
		if (!bShow || cSp == null || wItemID == 0)
		{
			g_Func.SetGOActive(trVacuum.gameObject, false);
			return;
		}
		ushort wPic = GetEquipPic(wItemID);
		string strColor = GetEquipColor(wItemID);
		cSp.atlas = (WL.GameManager != null && WL.GameManager.AtlasManager != null) ? WL.GameManager.AtlasManager.GetAtlas_Equip(wPic, strColor) : null;
		if (cSp.atlas == null)
		{
			g_Func.SetGOActive(trVacuum.gameObject, false);
			// Added once, so repeated calls while downloading do not queue the character twice.
			if (!FVacuumWaitList.Contains(this))
				FVacuumWaitList.Add(this);
			string strName;
			// An empty colour table is swapped for C_NoColor before the picture number and colour
			// are combined into the file name.
			gGameRuleFunc.CombineNumAndColorToFileName(wPic, string.IsNullOrEmpty(strColor) ? C_NoColor : strColor, out strName);
			WL.CallDownload("Atlas_Role_" + strName, "Role/", (int)E_PrefabUseType.VacuumAtlas);
			return;
		}
		g_Func.SetGOActive(trVacuum.gameObject, true);
		// Shows only the first frame of the current action, since the vacuum has no animation
		// component here.
		cSp.spriteName = GetActionPicName(CurrPose, Direction) + "-1";
		cSp.MakePixelPerfect();
	}

	/// <summary>
	/// 頭上的等待 PK 訊息
	/// </summary>
	public void SetWaittingPKMsg(bool bShow)
	{
		SetTextOnHead(C_WaitPKLabel, bShow ? "等待PK中..." : string.Empty);
	}

	/// <summary>
	/// 頭上的商會名稱
	/// </summary>
	public void SetUpGuildName()
	{
		string strName = (m_cPlayerSource != null) ? m_cPlayerSource.orgName : string.Empty;
		SetTextOnHead(C_GuildLabel, string.IsNullOrEmpty(strName) ? string.Empty : "<" + strName + ">");
	}

	private void SetTextOnHead(string strLabelName, string strText)
	{
		// The label is placed beside the name label when there is one, and otherwise under this
		// object.
		UILabel cLabel = AddOneTextOnHead(strLabelName, (LabelName != null) ? LabelName.transform.parent.gameObject : gameObject, true);
		if (cLabel == null)
			return;
		cLabel.name = strLabelName;
		// Registered once by name so later calls update the same label.
		if (!TextOnHead.ContainsKey(strLabelName))
			TextOnHead.Add(strLabelName, cLabel);
		cLabel.text = strText;
		// Empty text hides the label; the head labels are then restacked.
		g_Func.SetGOActive(cLabel.gameObject, !string.IsNullOrEmpty(strText));
		ModifyLabelPosOnHead();
	}
	#endregion

	#region 名字位置、溫泉與洗澡
	/// <summary>
	/// 依身體圖調整名字位置 (騎乘時上移)
	/// </summary>
	public void AdjRoleNamePos(bool bIsAdjPos = false)
	{
		UISprite cBody = (RoleSprite != null) ? RoleSprite[(int)E_RoleSprite.Body] : null;
		if (cBody == null || LabelName == null)
			return;
		AdjRoleNamePos(cBody, bIsAdjPos);
		if (bIsAdjPos)
		{
			Vector3 v3Pos = LabelName.transform.localPosition;
			// While riding, the name is raised a further 30 units above the body-based position.
			LabelName.transform.localPosition = new Vector3(v3Pos.x, v3Pos.y + C_RideNameAddY, v3Pos.z);
			ModifyLabelPosOnHead();
		}
	}

	/// <summary>
	/// 泡溫泉 : 只露出身體與頭髮
	/// </summary>
	public void ChangeToSpringPic()
	{
		HideAllSprite(new string[] { "Body", "Hair", C_RoleShadowObjName });
		NowForcePose = E_Pose.None;
		// The forced pose is set before SetPose so Bath is used.
		NowForcePose = E_Pose.Bath;
		SetPose(E_Pose.Bath);
	}

	/// <summary>
	/// 洗澡 (居家) : 只露出身體與頭髮
	/// </summary>
	public void ChangeToShowerPic()
	{
		HideAllSprite(new string[] { "Body", "Hair" });
		bBathInHome = true;
		NowForcePose = E_Pose.None;
		NowForcePose = E_Pose.Bath;
		SetPose(E_Pose.Bath);
	}

	/// <summary>
	/// 回到一般外觀
	/// </summary>
	public void ChangeToNormalPic(E_Pose ePose)
	{
		UnHideAllHidedSprite();
		bBathInHome = false;
		// The forced pose is cleared first, otherwise it would override the pose asked for.
		NowForcePose = E_Pose.None;
		SetPose(ePose);
	}
	#endregion

	#region 走路、跟隨、顯示範圍
	public override void WalkTo(Vector3 vPos)
	{
		base.WalkTo(vPos);
		// Flagged after the base call so LateUpdate or StopMove can fire FinishDo when the walk
		// ends.
		m_bWalkStarted = true;
		if (OnStartWalkDo != null)
			OnStartWalkDo();
	}

	protected override void FinishDo()
	{
		base.FinishDo();
		if (OnEndWalkDo != null)
			OnEndWalkDo();
		if (OnWalkToDo != null)
			OnWalkToDo();
	}

	public override void StopMove()
	{
		base.StopMove();
		// Clears the flag before FinishDo, so LateUpdate does not fire the callbacks a second
		// time.
		if (m_bWalkStarted)
		{
			m_bWalkStarted = false;
			FinishDo();
		}
	}

	// 隊伍跟隨 : 共乘時坐在隊長的交通工具上, 否則走到隊長身後
	private void UpdateFollow()
	{
		// Riding with the leader: this character copies the leader position and facing each frame,
		// and is drawn one depth above the leader when it has a vehicle sprite.
		if (LeaderRoleAction != null && FollowType != E_FollowType.None && FollowType != E_FollowType.Walk)
		{
			transform.localPosition = LeaderRoleAction.transform.localPosition;
			if (Direction != LeaderRoleAction.Direction)
				Direction = LeaderRoleAction.Direction;
			if (TrafficSprite != null)
				CurrDepth = LeaderRoleAction.CurrDepth + 1;
			return;
		}
		// Walking follow waits until the current walk ends and the target is more than 40 units
		// away.
		if (FollowTarget == null || !FollowTarget.activeInHierarchy || IsWalking)
			return;
		if (Vector3.Distance(transform.localPosition, FollowTarget.transform.localPosition) <= C_FollowDistance)
			return;
		if (transform.parent == null)
			return;
		Vector3 v3Leader = FollowTarget.transform.localPosition;
		Vector3 v3Dir = (transform.localPosition - v3Leader).normalized;
		// The goal is 20 units from the leader toward this character; with the leader at (0,0) and
		// self at (100,0) the goal is (20,0).
		Vector3 v3Local = v3Leader + v3Dir * (C_FollowDistance * 0.5f);
		// The local goal, with z dropped to 0, is turned into world space through the parent.
		FollowTargetWalkTo(transform.parent.TransformPoint(new Vector3(v3Local.x, v3Local.y)));
	}

	/// <summary>
	/// 地圖上的位置
	/// </summary>
	public Vector2 GetPos()
	{
		return new Vector2(transform.localPosition.x, transform.localPosition.y);
	}

	/// <summary>
	/// 是否在某點的可視範圍內
	/// </summary>
	public bool DoCheckPlayerSeen(Vector3 v3Target)
	{
		// The screen-sized rectangle centred on the target, grown by 64 on each side; on a
		// 1280x720 screen with the target at (0,0), x spans -704 to 704.
		Rect rcSeen = new Rect(v3Target.x - Screen.width / 2f - C_SeenMargin, v3Target.y - Screen.height / 2f - C_SeenMargin,
			Screen.width + C_SeenMargin * 2f, Screen.height + C_SeenMargin * 2f);
		return rcSeen.Overlaps(GetDrawRect());
	}

	/// <summary>
	/// 進入顯示範圍才顯示並載入圖, 離開時隱藏
	/// </summary>
	public void DoCheckShow(Rect rScreenAvailable, bool bLoad = true)
	{
		if (PanelThisObj == null)
			return;
		// Inside the area the character is shown, and any layer with a recorded picture but no
		// atlas is loaded again; a transformed body uses the NPC atlas.
		if (rScreenAvailable.Overlaps(GetDrawRect()))
		{
			PanelThisObj.alpha = 1f;
			for (int i = 0; i < m_arySprite.Length; i++)
			{
				if (m_arySprite[i] != null && m_arySprite[i].atlas == null && m_aryPartPic[i] != 0)
					LoadPartAtlas(i, (i == (int)E_RoleSprite.Body && m_wBodyOffID != 0) ? E_PrefabUseType.NpcAtlas : E_PrefabUseType.RoleAtlas);
			}
		}
		else if (!bLoad && (mSpriteAnimationGroup == null || !mSpriteAnimationGroup.NeedAlwaysShown))
		{
			PanelThisObj.alpha = 0f;
		}
	}

	private Rect GetDrawRect()
	{
		// The rectangle starts 64 units left of the position, with its bottom at the position, and
		// is FJmaWH square.
		return new Rect(transform.localPosition.x - 64f, transform.localPosition.y, FJmaWH, FJmaWH);
	}

	/// <summary>
	/// 圖層前後順序 (面朝上時武器在身體後面)
	/// </summary>
	public void SetShowOrder()
	{
		if (RoleSprite == null)
			return;
		for (int i = 0; i < m_arySprite.Length; i++)
		{
			if (m_arySprite[i] != null)
				m_arySprite[i].depth = i;
		}
		UISprite cWeapon = m_arySprite[(int)E_RoleSprite.Weapon];
		byte byFace = (byte)(Direction % 8);
		// When facing up, up-left or up-right, the weapon is moved just under the body.
		if (cWeapon != null && (byFace == (byte)E_Face.Up || byFace == (byte)E_Face.LeftUp || byFace == (byte)E_Face.RightUp))
			cWeapon.depth = (int)E_RoleSprite.Body - 1;
	}

	/// <summary>
	/// 能否被點選
	/// </summary>
	public void SetTouch(bool bCanTouch)
	{
		BoxCollider cBox = GetComponent<BoxCollider>();
		if (cBox != null)
			cBox.enabled = bCanTouch;
	}

	/// <summary>
	/// 點選範圍跟著身體圖大小
	/// </summary>
	protected void DoUpdateAsyncCollider()
	{
		BoxCollider cBox = GetComponent<BoxCollider>();
		UISprite cBody = (RoleSprite != null) ? RoleSprite[(int)E_RoleSprite.Body] : null;
		if (cBox == null || cBody == null || cBody.atlas == null)
			return;
		// The size takes the absolute scale into account, so a 2x transformed body gets a box
		// twice as large.
		Vector3 v3Size = new Vector3(cBody.width * Mathf.Abs(cBody.transform.localScale.x), cBody.height * Mathf.Abs(cBody.transform.localScale.y), 1f);
		// The box is updated only when the size changes; its centre is raised by half the height
		// so it sits on top of the body position.
		if (cBox.size != v3Size)
		{
			cBox.size = v3Size;
			cBox.center = new Vector3(cBody.transform.localPosition.x, cBody.transform.localPosition.y + v3Size.y / 2f, 0f);
		}
	}
	#endregion

	/// <summary>
	/// 多圖層動畫同步控制
	/// </summary>
	protected class CSpriteAnimGroup
	{
		/// <summary>
		/// These are the same arrays as the owning CRoleAction, not copies.
		/// </summary>
		private UISprite[] m_arySprite;
		private UISpriteAnimation[] m_aryAnim;
		public bool NeedMakePixelPerfect = true;	// 換圖後重設大小
		public bool NeedAlwaysShown = false;		// 一定顯示 (不因範圍外隱藏)

		public CSpriteAnimGroup(UISprite[] arySprite, UISpriteAnimation[] aryAnim)
		{
			m_arySprite = arySprite;
			m_aryAnim = aryAnim;
		}

		public void Play()
		{
			for (int i = 0; i < m_aryAnim.Length; i++)
			{
				// Animations with no frames yet are skipped.
				if (m_aryAnim[i] != null && m_aryAnim[i].frames > 0)
					m_aryAnim[i].Play();
			}
		}

		public void Pause()
		{
			for (int i = 0; i < m_aryAnim.Length; i++)
			{
				if (m_aryAnim[i] != null)
					m_aryAnim[i].Pause();
			}
		}

		public void ResetAndPlay()
		{
			for (int i = 0; i < m_aryAnim.Length; i++)
			{
				// Layers still waiting for an atlas are left alone.
				if (m_aryAnim[i] == null || m_arySprite[i] == null || m_arySprite[i].atlas == null)
					continue;
				m_aryAnim[i].ResetToBeginning();
				m_aryAnim[i].Play();
			}
		}

		public void UpdateShow()
		{
			for (int i = 0; i < m_arySprite.Length; i++)
			{
				UISprite cSp = m_arySprite[i];
				if (cSp == null || m_aryAnim[i] == null)
					continue;
				if (cSp.atlas == null)
					continue;
				if (NeedAlwaysShown && !cSp.gameObject.activeSelf)
					g_Func.SetGOActive(cSp.gameObject, true);
				// Redone while playing because frames can differ in size.
				if (NeedMakePixelPerfect && m_aryAnim[i].isPlaying)
					cSp.MakePixelPerfect();
			}
		}
	}
}
