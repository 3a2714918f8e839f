/*
 * Builds and drives one fighter's on-screen unit in a grid battle, for either a player or an NPC,
 * from a template object at a column/row cell. CreateNew clones the template and places it. It
 * then binds the HP bar, the level and element labels and the floating-number label, and hands
 * references to the COnceAttackMng found under the unit. In each round, SetSkill or SetHitMotion
 * loads skill and motion data, and OnRoundActInfoDone passes them to that manager. ChangeRJ turns
 * motion codes into poses, and FinishSkill resets the unit and reports back to FightManage. Status
 * effects are kept in per-kind slot fields plus a compacted list of state skill IDs, which
 * AddStateField, DeleteStateField and RestoreStatus keep in step by calling each other.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.Data;
using Game.Type;
using Game.Type.Role;
using Game.Utility;

public class CFightUnit : CBaseClientObj
{
	#region Const
	/// <summary>
	/// Panel alpha applied while HideBody is true; clearing HideBody restores alpha 1.
	/// </summary>
	private const float C_HideAlpha = 0.5f;

	/// <summary>
	/// Y offset of each of the four rows; with C_ColSpace below, SetPosition derives a cell's
	/// position from these.
	/// </summary>
	private const float C_Row1Y = -20.0f;
	private const float C_Row2Y = -66.5f;
	private const float C_Row3Y = -113.0f;
	private const float C_Row4Y = -159.5f;
	/// <summary>
	/// Column X anchors: columns 1–2 sit left of centre and 3–4 right. Each row after the first
	/// moves a unit C_ColSpace further outward, e.g. column 1 row 3 gives -225 - 25*2 = -275, and
	/// column 3 row 3 gives 155 + 50 = 205.
	/// </summary>
	private const float C_Col1X = -225.0f;
	private const float C_Col2X = -155.0f;
	private const float C_Col3X = 155.0f;
	private const float C_Col4X = 225.0f;
	private const float C_ColSpace = 25.0f;

	/// <summary>
	/// Prefix for the cloned unit's object name, followed by the player ID or NPC ID.
	/// </summary>
	private const string C_NPCPrefabName = "FightNPC";
	private const string C_EnemyArrow = "Arrow_Red";
	private const string C_CompanyArrow = "Arrow_Green";
	/// <summary>
	/// Usable entries of m_StateSkillID: loops run 1..5 and index 0 is left at zero, which is why
	/// that array has six elements.
	/// </summary>
	public const int C_MaxStateField = 5;
	#endregion


	#region Field

	/// <summary>
	/// One-based grid cell, written only by SetPosition; column also decides the party (see
	/// FightPartyKind).
	/// </summary>
	private byte m_byCol;
	private byte m_byRow;
	private GameObject m_UnitObj;
	private GameObject m_RoleContainer;
	/// <summary>
	/// Role renderer added to the FightRole child; most pose, facing, equipment and shadow work is
	/// delegated to it.
	/// </summary>
	private CFightRoleAction m_FightRoleAct;
	private CFadeShadow m_FadeShadow;
	private UISprite m_SpriteHP;
	private UISprite m_SpriteEmpty;
	private UISprite m_Icon_Point;
	private UISprite m_Icon_Yellow;
	private UILabel m_Label_Lv;
	private UISprite m_Icon_Element;
	/// <summary>
	/// Attack manager taken from, or added to, the AttackManage child (also exposed as
	/// RoundAction). SetMotionData, SetStatusMotion, ChangeRJ and RestoreStatus call it without a
	/// null check, so they expect that child to exist.
	/// </summary>
	private COnceAttackMng m_cOnceAttack;
	/// <summary>
	/// Hidden template that GetCloneLabel copies for each floating number, Miss or Fail text.
	/// </summary>
	private UILabel m_DynamicNumTemplate;

	private UIPanel m_Panel_Unit;
	private ushort m_wNPCID;

	/// <summary>
	/// Set when HP reaches zero (SyncHP or FinishSkill) and cleared by SyncHP once HP is above zero
	/// again.
	/// </summary>
	private bool m_bIsDead;
	/// <summary>
	/// While true, SetPose and SetPoseStep ignore requests; ResetChoose and RevFlee clear it.
	/// </summary>
	private bool m_bIsDef;
	private bool m_bIsFlyOut;
	private bool m_bIsBeHit;
	/// <summary>
	/// Raised in DoBeHit and lowered in FinishSkill when the unit finished as a hit target.
	/// </summary>
	private int m_iAttackerCount;
	private byte m_byFightArea;
	private bool m_bIsFirstFight = true;

	private COneSkillData m_rCurrentSkill;
	private CH_TMotionInfo_RunTime m_rCurrentMotion;
	/// <summary>
	/// Targets for the current action; SetMotionData empties it, so AddTargetInfo calls must follow
	/// SetSkill or SetHitMotion.
	/// </summary>
	private List<TOneTargetInfo> m_TargetList = new List<TOneTargetInfo>();
	public byte NeedSubIdx;

	/// <summary>
	/// Looping status animation with its skill ID; m_StatusMotionID == 0 means none is playing.
	/// </summary>
	private CH_TMotionInfo_RunTime m_rStatusMotion;
	private ushort m_StatusMotionID;
	/// <summary>
	/// Each status slot below is a triple: the HitStatus byte of the skill, the skill ID, and a
	/// loaded flag that RestoreStatus resets to false whenever the slot changes.
	/// </summary>
	private byte m_byVaryStatus;
	private ushort m_wVaryID;
	private bool m_bVaryLoaded;
	private byte m_bySealStatus;
	private ushort m_wSealID;
	private bool m_bSealLoaded;
	private byte m_byFaintStatus;
	private ushort m_wFaintID;
	private bool m_bFaintLoaded;
	private byte m_byFaint2Status;
	private ushort m_wFaint2ID;
	private bool m_bFaint2Loaded;
	private byte m_bySpecStatus;
	private ushort m_wSpecID;
	private bool m_bSpecLoaded;
	/// <summary>
	/// Active state skill IDs kept packed from index 1, with m_byStateCount giving how many are
	/// used.
	/// </summary>
	private ushort[] m_StateSkillID = new ushort[6];
    /// <summary>
    /// Entries 1 and 2 hold the skills for status kinds 6 and 7; index 0 is not used.
    /// </summary>
    private ushort[] m_StateRSkillID = new ushort[3];
	private byte m_byStateCount;
	/// <summary>
	/// Discolor value of the tinting skill and that skill's ID; RestoreStatus writes both, and 0
	/// means no tint.
	/// </summary>
	private byte m_byStatusColor;
	private ushort m_wStatusColorID;
	/// <summary>
	/// Parallel attribute-buff slots indexed by the byAttr passed to RestoreStatus; index 7 is also
	/// checked directly by the grow/shrink exchange.
	/// </summary>
	private int[] m_AttUp = new int[9];
	private byte[] m_AttUpStatus = new byte[9];
	private ushort[] m_AttUpID = new ushort[9];
	private bool[] m_AttUpLoaded = new bool[9];
	/// <summary>
	/// 0 normal size, 1 after a grow status (55), 2 after a shrink status (172).
	/// </summary>
	private byte m_byBodyToBig = 0;
	private bool m_bIsHideBody = false;
	/// <summary>
	/// Home position of RoleContainer set by SetPosition; DoBeHit snaps back to it and
	/// UpdateShadowPos measures height from it.
	/// </summary>
	private Vector3 m_v3OriPos;

	private ushort m_CurrentSkillID;
	private int m_ChooseItemIdx;
	private int m_ChooseItemID;
	private ushort m_ItemSkillID;
	private ushort m_ChooseSkillID;
	private bool m_bIsChoosed;
	/// <summary>
	/// Choice replayed when DoChoose receives E_FightChoose.LastChoose.
	/// </summary>
	private E_FightChoose m_eLastChoose = E_FightChoose.NormalAttack;
	private byte m_byLastChooseCol;
	private byte m_byLastChooseRow;

	private bool m_bIsCounterAtk;
	private bool m_bIsCounterMagic;
	private int m_iCounterValue;

	private byte m_byLastTargetCol;
	private byte m_byLastTargetRow;

	private bool m_bIsGetSpecAdd;
	private E_AttrKind m_eSpec_AttKind;
	private int m_iSpec_Value;
	private byte m_bySpec_targetCol;
	private byte m_bySpec_targetRow;

	/// <summary>
	/// Written from outside; UpdateShadowPos uses the higher of this and StartPos as the ground
	/// line for the shadow.
	/// </summary>
	public Vector3 ShadowTargetPos = Vector3.zero;
	private byte m_bySex;

	private bool m_bIsFlee = false;

	private bool m_bIsNeedUpdateShadow = false;
	#endregion
	

	#region Property
	public byte Col
	{
		get{ return m_byCol; }
	}

	public byte Row
	{
		get{ return m_byRow; }
	}
	public GameObject UnitObj
	{
		get{ return m_UnitObj;}
		private set{ m_UnitObj = value;}
	}

	public GameObject RoleContainer
	{
		get{ return m_RoleContainer;}
		private set{ m_RoleContainer = value;}
	}

	public CFightRoleAction FightRoleAct
	{
		get{ return m_FightRoleAct;}
		private set{ m_FightRoleAct = value;}
	}

	public CFadeShadow FadeShadow
	{
		get{ return m_FadeShadow;}
		private set{ m_FadeShadow = value;}
	}

	public UISprite SpriteHP
	{
		get{ return m_SpriteHP;}
		private set{ m_SpriteHP = value;}
	}

	public UISprite SPriteEmpty
	{
		get{ return m_SpriteEmpty;}
		private set{ m_SpriteEmpty = value;}
	}

	public COnceAttackMng RoundAction
	{
		get{ return m_cOnceAttack;}
		private set{ m_cOnceAttack = value;}
	}

	public ushort NPCID
	{
		get{ return m_wNPCID;}
	}

	public bool IsDead
	{
		get{ return m_bIsDead;}
	}

	public bool IsDef
	{
		get{ return m_bIsDef;}
	}

	public bool IsFlyOut
	{
		get{ return m_bIsFlyOut;}
		set{ m_bIsFlyOut = value;}
	}

	public bool IsFirstFight
	{
		get{ return m_bIsFirstFight;}
		private set{ m_bIsFirstFight = value;}
	}

	public bool IsBeHit
	{
		get{ return m_bIsBeHit;}
		set{ m_bIsBeHit = value;}
	}

	/// <summary>
	/// First queued target, or default(TOneTargetInfo) when no target has been added yet.
	/// </summary>
	public TOneTargetInfo MainTarget
	{
		get{ 
			if(m_TargetList.Count == 0)
			{
				return default(TOneTargetInfo);
			}
			else
			{	
				return m_TargetList[0];	
			}
		}
	}

	public List<TOneTargetInfo> CurrTargetList 
	{
		get{ return m_TargetList;}
	}

	public ushort StatusMotionID
	{
		get{ return m_StatusMotionID;}
	}

	public byte VaryStatus 
	{
		get{ return m_byVaryStatus;}
		set{ m_byVaryStatus = value;}
	}

	public ushort VaryID
	{
		get{ return m_wVaryID;}
		set{ m_wVaryID = value;}
	}

	public bool VaryLoaded
	{
		get{ return m_bVaryLoaded;}
		set{ m_bVaryLoaded = value;}
	}

	public byte SealStatus
	{
		get{ return m_bySealStatus;}
		set{ m_bySealStatus = value;}
	}

	public ushort SealID
	{
		get{ return m_wSealID;}
		set{ m_wSealID = value;}
	}

	public bool SealLoaded
	{
		get{ return m_bSealLoaded;}
		set{ m_bSealLoaded = value;}
	}

	public byte FaintStatus
	{
		get{ return m_byFaintStatus;}
		set{ m_byFaintStatus = value;}
	}

	public ushort FaintID
	{
		get{ return m_wFaintID;}
		set{ m_wFaintID = value;}
	}

	public bool FaintLoaded
	{
		get{ return m_bFaintLoaded;}
		set{ m_bFaintLoaded = value;}
	}

	public byte Faint2Status
	{
		get{ return m_byFaint2Status;}
		set{ m_byFaint2Status = value;}
	}

	public ushort Faint2ID
	{
		get{ return m_wFaint2ID;}
		set{ m_wFaint2ID = value;}
	}

	public bool Faint2Loaded
	{
		get{ return m_bFaint2Loaded;}
		set{ m_bFaint2Loaded = value;}
	}

	public byte SpecStatus
	{
		get{ return m_bySpecStatus;}
		set{ m_bySpecStatus = value;}
	}

	public ushort SpecID
	{
		get{ return m_wSpecID;}
		set{ m_wSpecID = value;}
	}

	public bool SpecLoaded
	{
		get{ return m_bSpecLoaded;}
		set{ m_bSpecLoaded = value;}
	}

	public ushort[] StateSkillID
	{
		get{ return m_StateSkillID;}
		set{ m_StateSkillID = value;}
	}

    public ushort[] StateRSkillID
    {
        get { return m_StateRSkillID; }
    }

	public byte StateCount
	{
		get{ return m_byStateCount;}
		set{ m_byStateCount = value;}
	}
	
	public byte StatusColor
	{
		get{ return m_byStatusColor;}
		set{ m_byStatusColor = value;}
	}
	
	public ushort StatusColorID
	{
		get{ return m_wStatusColorID;}
		set{ m_wStatusColorID = value;}
	}

	public int[] AttUp
	{
		get{ return m_AttUp;}
	}

	public byte[] AttUpStatus
	{
		get{ return m_AttUpStatus;}
	}

	public ushort[] AttUpID
	{
		get{ return m_AttUpID;}
	}

	public bool[] AttUpLoaded
	{
		get{ return m_AttUpLoaded;}
	}

	public bool IsShowArrow
	{
		// True only when the pointer sprite exists and is active; ShowYellowArrow relies on it.
		get { return m_Icon_Point != null && m_Icon_Point.gameObject.activeSelf;}
	}

	public byte BodyToBig
	{	
		get{ return m_byBodyToBig;}
		set{ m_byBodyToBig = value;}
	}

	/// <summary>
	/// Setting this also fades the whole unit panel to C_HideAlpha or back to fully opaque.
	/// </summary>
	public bool HideBody
	{	
		get{ return m_bIsHideBody;}
		set{
			m_bIsHideBody = value;
			if(m_bIsHideBody)
			{
				if(m_Panel_Unit != null)
				{
					m_Panel_Unit.alpha = C_HideAlpha;
				}
			}
			else
			{
				if(m_Panel_Unit != null)
				{
					m_Panel_Unit.alpha = 1;
				}
			}
		}
	}

	/// <summary>
	/// Columns 3 and 4 are the right party; any other column, including 0, is treated as left.
	/// </summary>
	public E_FightPartyKind FightPartyKind
	{
		get
		{
			if(m_byCol > 2)
			{
				return E_FightPartyKind.Right;
			}
			else
			{
				return E_FightPartyKind.Left;
			}
		}
	}

	public ushort CurrentSkillID 
	{
		get{ return m_CurrentSkillID;}
		private set{ m_CurrentSkillID = value;}
	}

	/// <summary>
	/// Assigning also writes the skill name to the fight debug log when WL.IsDeveLogFight is on.
	/// </summary>
	public COneSkillData CurrentSkill
	{
		get{ return m_rCurrentSkill;}
		private set
		{
			m_rCurrentSkill = value;
			if(WL.IsDeveLogFight)
			{
				WL.DebugLog.AddLog(CurrentSkill.Name.ToString());	
			}
		}
	}

	public CH_TMotionInfo_RunTime CurrentMotion
	{ 
		get{ return m_rCurrentMotion;}
		private set{ m_rCurrentMotion = value;}
	}

	public Vector3 StartPos
	{
		get{ return m_v3OriPos;}
		private set{ m_v3OriPos = value;}
	}

	public CH_TMotionInfo_RunTime StatusMotion
	{
		get{ return m_rStatusMotion;}
		private set{ m_rStatusMotion = value;}
	}

	public E_FightChoose LastChoose
	{
		get{ return m_eLastChoose;}
		set{ m_eLastChoose = value;}
	}

	public int ChooseItemIdx
	{
		get{ return m_ChooseItemIdx;}
		set{ m_ChooseItemIdx = value; }
	}

	public int ChooseItemId
	{
		get{ return m_ChooseItemID;}
		set{ m_ChooseItemID = value; }
	}


	public ushort ItemSkillID
	{
		get{ return m_ItemSkillID;}
		set{ m_ItemSkillID = value; }
	}

	public ushort ChooseSkillID
	{
		get{ return m_ChooseSkillID;}
		set{ m_ChooseSkillID = value; }
	}

	public bool IsChoosed
	{
		get{ return m_bIsChoosed;}
		set{ m_bIsChoosed = value;}
	}

	public byte LastChooseCol
	{
		get{ return m_byLastChooseCol;}
		set{ m_byLastChooseCol = value;}
	}

	public byte LastChooseRow
	{
		get{ return m_byLastChooseRow;}
		set{ m_byLastChooseRow = value;}
	}

	public bool IsCounterAtk
	{
		get{ return m_bIsCounterAtk;}
		set{ m_bIsCounterAtk = value;}
	}

	public bool IsCounterMagic
	{
		get{ return m_bIsCounterMagic;}
		set{ m_bIsCounterMagic = value;}
	}

	public int CounterValue
	{
		get{ return m_iCounterValue;}
		set{ m_iCounterValue = value;}
	}

	public byte LastTargetCol
	{
		get{ return m_byLastTargetCol;}
		set{ m_byLastTargetCol = value;}
	}


	public byte LastTargetRow
	{
		get{ return m_byLastTargetRow;}
		set{ m_byLastTargetRow = value;}
	}

	public bool IsGetSprcAdd
	{
		get{ return m_bIsGetSpecAdd;}
		set{ m_bIsGetSpecAdd = value;}
	}

	public E_AttrKind Spec_AttKind
	{
		get{ return m_eSpec_AttKind;}
		set{ m_eSpec_AttKind = value;}
	}

	public int Spec_Value
	{
		get{ return m_iSpec_Value;}
		set{ m_iSpec_Value = value;}
	}

	public byte Spec_targetCol
	{
		get{ return m_bySpec_targetCol;}
		set{ m_bySpec_targetCol = value;}
	}

	public byte Spec_targetRow
	{
		get{ return m_bySpec_targetRow;}
		set{ m_bySpec_targetRow = value;}
	}



	public byte Sex
	{
		get{ return m_bySex;}
		set{ m_bySex = value;}
	}

	public bool IsFlee
	{
		get{ return m_bIsFlee;}
		private set{ m_bIsFlee = value;}
	}

	public bool IsNeedUpdateShadow
	{
		set{ m_bIsNeedUpdateShadow = value;}
		get{ return m_bIsNeedUpdateShadow;}
	}
	#endregion
	
	#region Public Action
	/// <summary>
	/// Entry point: an NPC ID of 0 builds a player unit from iPID, otherwise an NPC owned by iPID.
	/// Afterwards the panel and attack manager are bound, using FightPartyKind, which needs the
	/// column SetPosition stored during SetRole or SetNPC.
	/// </summary>
	public void CreateNew(byte byCol, byte byRow, GameObject defaultUnit, int iPID, ushort wNpcID = 0)
	{
		if(wNpcID == 0)
		{
			SetRole(iPID, byCol, byRow, defaultUnit);
		}
		else
		{
			SetNPC(iPID, wNpcID, byCol, byRow, defaultUnit);
		}

		if(UnitObj != null)
		{
			m_Panel_Unit = UnitObj.GetComponent<UIPanel>();
			Transform attackManage = UnitObj.transform.FindChild("AttackManage");
			if(attackManage != null)
			{
				RoundAction = attackManage.GetComponent<COnceAttackMng>();
				if(RoundAction == null)
				{
					RoundAction = attackManage.gameObject.AddComponent<COnceAttackMng>();
				}
				RoundAction.SetReferences(this, FightPartyKind, FightRoleAct);
			}
		}

		// While a fleeing fighter is registered on the fight UI, a newly created unit plays its
		// jump-in entrance.
		if(CFightUI.Instance.FleeFighter != null && RoundAction != null)
		{
			RoundAction.JumpIn();
		}
	}

	/// <summary>
	/// Clones the template for a player unit, dresses the role from the player record, and then
	/// positions and fills the UI children.
	/// </summary>
	private void SetRole(int iPID, byte byCol, byte byRow, GameObject defaultUnit)
	{
		if(defaultUnit == null)
		{
			return;
		}

		CBasePlayer basePlayer = GetBasePlayerInfo(iPID);

		// The local player's own name uses E_HumKind.Player; every other player uses Players.
		E_HumKind eHumKind = E_HumKind.Player;
		if(iPID != WL.InGamePlayer.ID)
		{
			eHumKind = E_HumKind.Players;
		}

		Sex = basePlayer.Sex;

		// The clone takes the template's parent and scale and starts at the local origin;
		// SetPosition later moves RoleContainer, not UnitObj.
		UnitObj = (GameObject)Instantiate(defaultUnit);
		UnitObj.transform.parent = defaultUnit.transform.parent;
		UnitObj.transform.localScale = defaultUnit.transform.localScale;
		UnitObj.name = C_NPCPrefabName + basePlayer.ID;
		UnitObj.transform.localPosition = Vector3.zero;
		Game.Utility.g_Func.SetGOActive(UnitObj, true);

		Transform obj = UnitObj.transform.FindChild("RoleContainer");
		if(obj != null)
		{
			RoleContainer = obj.gameObject;

			obj = RoleContainer.transform.FindChild("FightRole");
			if(obj != null)
			{
				GameObject RoleActGo = obj.gameObject;
				FightRoleAct = RoleActGo.AddComponent<CFightRoleAction>();
				// BodyOffId 0 means the role is built from sex, hair and six equipment slots;
				// otherwise a single body-off model replaces them.
				if(basePlayer.BodyOffId == 0)
				{
                    FightRoleAct.SetSex(basePlayer.Sex);
                    FightRoleAct.SetHair(basePlayer.Sex, basePlayer.HeadStyle);
                    FightRoleAct.ClearEquip();
                    ushort id = 0;
                    // Slots 1..6: a positive Modeling value is used as the appearance ID, a zero
                    // Modeling value falls back to the item ID.
                    for (int i = 1; i <= 6; i++)
                    {
						if(basePlayer.Equip[i].Modeling > 0)
						{
                            id = basePlayer.Equip[i].Modeling;
						}
						else if(basePlayer.Equip[i].Modeling == 0)
						{
                            id = basePlayer.Equip[i].ID;
						}
                        FightRoleAct.SetEquip(basePlayer.Sex, id);
                    }
                    FightRoleAct.SetShadowActive(true);
                    FightRoleAct.SetMaterialChangeColor(basePlayer.PlayerPallet);
                }
                else
                {
                    FightRoleAct.SetBodyOff(basePlayer.BodyOffId);
                    // The shadow is shown unless NpcData reports shadow size 2 for this model.
                    FightRoleAct.SetShadowActive(Game.Data.DataMgrs.NpcData.GetShadowSize(basePlayer.BodyOffId) != 2);
                }

				FightRoleAct.SetPose(E_Pose.Prepare);
				FightRoleAct.SetRoleName(basePlayer.Name, eHumKind);
                // Units in columns 1–2 face right; the fade shadow below is given the same facing
                // and pose so the two start in step.
                FightRoleAct.FaceTurnRight(byCol <= 2);
				FightRoleAct.SetShowOrder();
				FightRoleAct.ShowName(true);

				FadeShadow = RoleActGo.AddComponent<CFadeShadow>();
				FadeShadow.SetParentTransform(UnitObj.transform);
				FadeShadow.CurrentPose = E_Pose.Prepare;
				FadeShadow.CurrentFaceTurnRight = byCol <= 2;
			}
		}

		// SetPosition runs first because SyncHP and SetFighterInfo look the fighter up by the
		// column/row it stores.
		SetPosition(byCol, byRow);
		SetHPBar();
		SetDynamicNum();
		SetFighterInfo();

		// An NPC ID of 0 marks a player unit; FindCastTarget and RefreshEquip branch on it.
		m_wNPCID = 0;
	}

	/// <summary>
	/// Same construction as SetRole, but the role is dressed from NPC data and an optional
	/// grid-assigned weapon.
	/// </summary>
	private void SetNPC(int iMasterID, ushort wNPCID, byte byCol, byte byRow, GameObject defaultUnit)
	{
		if(defaultUnit == null)
		{
			return;
		}

		UnitObj = (GameObject)Instantiate(defaultUnit);
		UnitObj.transform.parent = defaultUnit.transform.parent;
		UnitObj.transform.localScale = defaultUnit.transform.localScale;
		UnitObj.transform.localPosition = Vector3.zero;
		UnitObj.name = C_NPCPrefabName + wNPCID;
		Game.Utility.g_Func.SetGOActive(UnitObj, true);

		Transform obj = UnitObj.transform.FindChild("RoleContainer");
		if(obj != null)
		{
			RoleContainer = obj.gameObject;

			obj = RoleContainer.transform.FindChild("FightRole");
			if(obj != null)
			{
				GameObject RoleActGo = obj.gameObject;
				FightRoleAct = RoleActGo.AddComponent<CFightRoleAction>();
				if(FightRoleAct != null)
				{
					FightRoleAct.SetNPCID(iMasterID, wNPCID);
					FightRoleAct.SetShadowActive(Game.Data.DataMgrs.NpcData.GetShadowSize(wNPCID) != 2);
                    // The weapon is looked up by grid cell in FightManage; 0 means keep the
                    // model's own weapon.
                    ushort weaponid = WL.GameManager.FightManage.GetFNPCFighterWeapon(byCol, byRow);
                    if (weaponid != 0)
                        FightRoleAct.SetWeaponID(weaponid);


                    FightRoleAct.SetPose(E_Pose.Prepare);
                    FightRoleAct.FaceTurnRight(byCol <= 2);
					FightRoleAct.SetShowOrder();
					FightRoleAct.ShowName(true);
				}

				FadeShadow = RoleActGo.AddComponent<CFadeShadow>();
				FadeShadow.SetParentTransform(UnitObj.transform);
				FadeShadow.CurrentPose = E_Pose.Prepare;
				FadeShadow.CurrentFaceTurnRight = byCol <= 2;
				
			}
		}

		// Stored before SetPosition so the UI setup that follows already sees this unit as an NPC.
		m_wNPCID = wNPCID;

		SetPosition(byCol, byRow);
		SetHPBar();
		SetDynamicNum();
		SetFighterInfo();

		// NPC units take Sex from the NPC's BodyKind rather than from a player record.
		COneNpcData oneNpcData = Game.Data.DataMgrs.NpcData.FindOne(wNPCID);
		Sex = oneNpcData.BodyKind;
	}

	/// <summary>
	/// Binds the HP bar sprites and both arrow sprites from RoleContainer, places the bar, fills it
	/// from current HP, and hides the arrows until ShowArrow or ShowYellowArrow turns them on.
	/// </summary>
	private void SetHPBar()
	{
		if(RoleContainer == null)
		{
			return;
		}

		Transform obj = RoleContainer.transform.FindChild("Bar_Empty");
		if(obj != null)
		{
			SPriteEmpty = obj.gameObject.GetComponent<UISprite>();
		}

		obj = RoleContainer.transform.FindChild("Bar_HP");
		if(obj != null)
		{
			SpriteHP = obj.gameObject.GetComponent<UISprite>();
		}
		SetHPPosition();
		SyncHP();

		obj = RoleContainer.transform.FindChild("Icon_Point");
		if(obj != null)
		{
			m_Icon_Point = obj.gameObject.GetComponent<UISprite>();
			Game.Utility.g_Func.SetGOActive(m_Icon_Point.gameObject,false);
		}

		obj = RoleContainer.transform.FindChild("Icon_Yellow");
		if(obj != null)
		{
			m_Icon_Yellow = obj.gameObject.GetComponent<UISprite>();
			Game.Utility.g_Func.SetGOActive(m_Icon_Yellow.gameObject,false);
		}
	}	

	/// <summary>
	/// Puts both bar sprites at the role's HP-bar height; it needs both sprites and FightRoleAct to
	/// be present.
	/// </summary>
	public void SetHPPosition()
	{
		SPriteEmpty.transform.localPosition = new Vector3(0.0f, FightRoleAct.GetHPBarHeight(), 0);
		SpriteHP.transform.localPosition = SPriteEmpty.transform.localPosition;
	}

	private void SetDynamicNum()
	{
		if(RoleContainer == null)
		{
			return;
		}

		Transform obj = RoleContainer.transform.FindChild("Label_DynamicNum");
		if(obj != null)
		{
			m_DynamicNumTemplate = obj.gameObject.GetComponent<UILabel>();
		}

	}

	/// <summary>
	/// Fills the level label and element icon from FightManage's fighter record for this cell; if
	/// no record exists, both stay unbound and unpositioned.
	/// </summary>
	private void SetFighterInfo()
	{
		if(RoleContainer == null)
		{
			return;
		}

		COneFighterInfo oneFighterInfo = WL.GameManager.FightManage.GetFighterInfo(this.Col, this.Row);
		if(oneFighterInfo == null)
		{
			return;
		}

		Transform obj = RoleContainer.transform.FindChild("Label_Lv");
		if(obj != null)
		{
			m_Label_Lv = obj.gameObject.GetComponent<UILabel>();
			if(m_Label_Lv != null)
			{
				// Produces text such as "LV12".
				m_Label_Lv.text = string.Format("LV{0:D}", oneFighterInfo.LV);
			}
		}

		obj = RoleContainer.transform.FindChild("Icon_Element");
		if(obj != null)
		{
			m_Icon_Element =  obj.gameObject.GetComponent<UISprite>();
			if(m_Icon_Element != null)
			{
				// Each element picks its own icon sprite; an element not listed here leaves the
				// template sprite unchanged.
				switch(oneFighterInfo.Element)
				{
					case E_ElementType.None:
					    m_Icon_Element.spriteName = "Icon_Element_0_1";
					break;
					
					case E_ElementType.Earth:
					    m_Icon_Element.spriteName = "Icon_Element_1_1";
					break;
					
					case E_ElementType.Water:
					    m_Icon_Element.spriteName = "Icon_Element_2_1";
					break;
					
					case E_ElementType.Fire:
					    m_Icon_Element.spriteName = "Icon_Element_3_1";
					break;
					
					case E_ElementType.Wind:
					    m_Icon_Element.spriteName = "Icon_Element_4_1";
					break;
				}
			}
		}
		
		SetInfoPos();
	}

	/// <summary>
	/// Moves the level label and element icon to the role's info height, keeping their own x and z.
	/// </summary>
	public void SetInfoPos()
	{
		if(m_Label_Lv != null)

		{
			m_Label_Lv.transform.localPosition = new Vector3(m_Label_Lv.transform.localPosition.x, FightRoleAct.GetInfoHeight(), m_Label_Lv.transform.localPosition.z);
		}

		if(m_Icon_Element != null)
		{
			m_Icon_Element.transform.localPosition = new Vector3(m_Icon_Element.transform.localPosition.x, FightRoleAct.GetInfoHeight(), m_Icon_Element.transform.localPosition.z);	
		}
	}

	/// <summary>
	/// Copies current HP into the bar fill and updates the dead flag. The fill is float division,
	/// e.g. 30/120 = 0.25, so a MaxHp of 0 yields NaN or Infinity rather than an exception.
	/// </summary>
	public void SyncHP()
	{
		int iNow = WL.GameManager.FightManage.GetFighterAttr(m_byCol, m_byRow, E_AttrKind.Hp);
		int iMax = WL.GameManager.FightManage.GetFighterAttr(m_byCol, m_byRow, E_AttrKind.MaxHp);
		float range = (float)iNow / (float)iMax;

		if(SpriteHP != null)
		{
			SpriteHP.fillAmount= range;
		}
		
		// A unit marked dead that has HP again is revived: back to the prepare pose and touchable
		// again.
		if(iNow > 0 && m_bIsDead)
		{
			FightRoleAct.SetPose(E_Pose.Prepare);
			FightRoleAct.SetTouch(true);
			m_bIsDead = false;
		}

		// Death is applied here only when no skill is playing; otherwise FinishSkill makes the
		// same check after the action ends.
		if(iNow == 0 && CurrentSkillID == 0 && !m_bIsDead)
		{
			FightRoleAct.SetPose(E_Pose.Lie);
			FightRoleAct.SetPoseStep(2);
			ClearStatusMotion();
			m_bIsDead = true;
		}
	}

	/// <summary>
	/// Stores the cell and derives RoleContainer's local position. For example, column 2 row 4
	/// gives x = -155 - 25*3 = -230, y = -159.5, z = -8; a column or row outside 1..4 leaves that
	/// axis at 0.
	/// </summary>
	private void SetPosition(byte byCol, byte byRow)
	{
		m_byCol = byCol;
		m_byRow = byRow;
		if(FightRoleAct != null)
		{
			FightRoleAct.SetPosition(byCol, byRow);
		}

		float fX = 0.0f;
		float fY = 0.0f;
		float fZ = 0.0f;
		
		switch(byCol)
		{
			case 1:
				fX = C_Col1X - C_ColSpace * (byRow - 1);
			break;
		
			case 2:
				fX = C_Col2X - C_ColSpace * (byRow - 1);
			break;

			case 3:
				fX = C_Col3X + C_ColSpace * (byRow - 1);
			break;

			case 4:
				fX = C_Col4X + C_ColSpace * (byRow - 1);
			break;
		
		}
		
		switch(byRow)
		{
			case 1:
				fY = C_Row1Y;
			break;
		
			case 2:
			    fY = C_Row2Y;
			break;
		
			case 3:
			    fY = C_Row3Y;
			break;
		
			case 4:
			    fY = C_Row4Y;
			break;
		}
		// Each row gets a distinct depth: row 1 → -2, row 4 → -8.
		fZ = byRow * -2f;
		
		// RoleContainer must exist here; the result also becomes StartPos.
		RoleContainer.transform.localPosition = new Vector3(fX, fY, fZ);
		StartPos = RoleContainer.transform.localPosition;
		if(FightRoleAct != null)
		{
			FightRoleAct.SetDepth();
		}
	}

	/// <summary>
	/// Starts a new action. Leftovers of a previous one (a skill still set, or current skill ID
	/// 60031) are cleared first: the attack manager's one-shot state, the choice and the shadow.
	/// Then motion and skill data load; 60046 also shows "Fail". Level and element info is hidden
	/// until FinishSkill.
	/// </summary>
	public void SetSkill(ushort wSkillID)
	{
		if(CurrentSkill.ID > 0 || CurrentSkillID == 60031)
		{
			if(m_cOnceAttack != null)
			{
				m_cOnceAttack.ClearOnce();
			}
			ResetChoose();
			FightRoleAct.ResetShadow();
		}

		CH_TMotionInfo_RunTime motionData = Game.Data.DataMgrs.MotionData.FindOneData(wSkillID);
	
		SetMotionData(motionData);
		SetSkillData(wSkillID);

		if(wSkillID == 60046)
		{
			ShowFail();
		}
		
		SetInfoVisible(false);
		IsNeedUpdateShadow = true;
	}

	/// <summary>
	/// Sets the skill ID and the skill record together so CurrentSkillID and CurrentSkill always
	/// match.
	/// </summary>
	public void SetSkillData(ushort wSkillID)
	{
		CurrentSkillID = wSkillID;
		CurrentSkill = Game.Data.DataMgrs.SkillData.FindOne(wSkillID);
	}

	/// <summary>
	/// Restores the display of all blood effects on the attack manager, switches the motion, and
	/// drops the old target list.
	/// </summary>
	public void SetMotionData(CH_TMotionInfo_RunTime motionData)
	{
		RoundAction.ShowAllBlood();

		CurrentMotion = motionData;
		m_TargetList.Clear();
	}

	/// <summary>
	/// Stops the looping status animation and tells the attack manager to drop it too (argument
	/// false).
	/// </summary>
	public void ClearStatusMotion()
	{
		StatusMotion = default(CH_TMotionInfo_RunTime);
		if(m_cOnceAttack != null)
		{
			m_cOnceAttack.ClearStatusMotion(false);
		}
		m_StatusMotionID = 0;
	}

	/// <summary>
	/// Replaces any running status animation with the motion of wSkillID and passes it to the
	/// attack manager.
	/// </summary>
	public void SetStatusMotion(ushort wSkillID)
	{
		ClearStatusMotion();
		CH_TMotionInfo_RunTime motionData = Game.Data.DataMgrs.MotionData.FindOneData(wSkillID);
		StatusMotion = motionData;
		RoundAction.SetStatusMotion(StatusMotion);
		m_StatusMotionID = wSkillID;
	}
	
	public void AddTargetInfo(TOneTargetInfo targetInfo)
	{
		m_TargetList.Add(targetInfo);
	}

	/// <summary>
	/// Hands the loaded skill, motion and hit flag to the attack manager; callers set those first
	/// (SetSkill or SetHitMotion).
	/// </summary>
	public void OnRoundActInfoDone()
	{
		if(m_cOnceAttack == null)
		{
			return;
		}

		m_cOnceAttack.SetCurrentAction(CurrentSkill, CurrentMotion, IsBeHit);
	}

	/// <summary>
	/// Pose changes are ignored while the unit is defending, so the guard pose is not overwritten.
	/// </summary>
	public void SetPose(E_Pose ePose)
	{
		if(FightRoleAct != null && !IsDef)
		{
			FightRoleAct.SetPose(ePose);
		}
	}

	public void SetPoseStep(int iStage)
	{
		if(FightRoleAct != null && !m_bIsDef)
		{
			FightRoleAct.SetPoseStep(iStage);
		}
	}

	/// <summary>
	/// A dead unit that is flying out rises 360 units per second while alpha is multiplied by 0.9
	/// each frame. Starting from 1, alpha drops below 0.01 on the 44th frame, when it is zeroed and
	/// the object is deactivated. The shadow is updated every frame.
	/// </summary>
	public void Update()
	{
		if(IsDead && IsFlyOut && m_Panel_Unit != null && m_Panel_Unit.alpha > 0.0f)
		{
			UnitObj.transform.localPosition += new Vector3(0.0f, 360.0f * Time.deltaTime, 0.0f);
			m_Panel_Unit.alpha = m_Panel_Unit.alpha * 0.9f;
			if(m_Panel_Unit.alpha < 0.01f)
			{
				m_Panel_Unit.alpha = 0;
				Game.Utility.g_Func.SetGOActive(UnitObj, false);
			}
		}

		UpdateShadowPos();
	}

	/// <summary>
	/// Reads the pose code for the current motion frame (or the status-motion frame when
	/// bIsStatus). Code 0 means no change. An odd code is reduced by one and keeps the facing; an
	/// even code turns the unit the other way first. For example 7 → pose 6, but 6 → pose 6 with
	/// the facing flipped. The pose step is the motion's step + 1, or 1 when the step is 0.
	/// </summary>
	public void ChangeRJ(bool bIsStatus = false)
	{
		int iDefRJCode = 0;
		if(bIsStatus == false)
		{   
			if(CurrentMotion.MotionRj != null)
			{   
				iDefRJCode = CurrentMotion.MotionRj[(int)RoundAction.CurrentMotionCount];
			}   
		}   
		else    
		{   
			if(iDefRJCode == 0)
			{   
				if(StatusMotion.MotionRj != null)
				{   
					iDefRJCode = StatusMotion.MotionRj[(int)RoundAction.StatusMotionProgress];
				}   
			}   
		}   
		if(iDefRJCode == 0)
		{
			return;
		}

		if(iDefRJCode % 2 == 1)
		{   
			iDefRJCode--;
		}   
		else if(FightRoleAct != null)
		{
            FightRoleAct.FaceTurnRight(Col > 2);
		}


	    E_Pose ePose = (E_Pose)iDefRJCode;
		SetPose(ePose);
		if(bIsStatus == false)
		{
			if(CurrentMotion.MotionStep[RoundAction.CurrentMotionCount] != 0)
			{
                SetPoseStep(CurrentMotion.MotionStep[RoundAction.CurrentMotionCount] + 1);
			}
			else
			{
				SetPoseStep(1);
			}
		}
		else
		{
			if(StatusMotion.MotionStep[RoundAction.StatusMotionProgress] != 0)
			{
                SetPoseStep(StatusMotion.MotionStep[RoundAction.StatusMotionProgress] + 1);
			}
			else
			{
				SetPoseStep(1);
			}
		}
	}

	/// <summary>
	/// Releases the role's equipment atlases, with a flag that is true for the two server PK war
	/// types, and then destroys the whole unit object.
	/// </summary>
	public void Clear()
	{
		if(FightRoleAct != null)
		{
			FightRoleAct.ClearEquipAtlas((CFightManager.FFWarType == E_FWSType.FWS_SerWorldPK || CFightManager.FFWarType == E_FWSType.FWS_SerPKFakePlayer));
		}
		Game.Utility.g_Func.DestroyAndGC(UnitObj, false, false, false);
	}

	/// <summary>
	/// Ends the current action: info is shown again, skill and motion are cleared, facing, depth
	/// and shadow are reset. Skill 60041 (escape) also destroys the unit through Clear.
	/// </summary>
	public void FinishSkill()
	{
		SetInfoVisible(true);

		if(CurrentSkillID == 60041)
		{
			Clear();
		}

		CurrentSkill = default(COneSkillData);
		CurrentMotion = default(CH_TMotionInfo_RunTime);
		
		CurrentSkillID = 0;

		if(FightRoleAct != null)
		{
            FightRoleAct.FaceTurnRight(Col <= 2);
			FightRoleAct.SetDepth();
			FightRoleAct.ResetShadow();
			IsNeedUpdateShadow = false;
		}

		// Only the acting unit reports the skill end and resets the camera; a unit that was just
		// hit instead lowers its attacker count.
		if(!IsBeHit)
		{
			WL.GameManager.FightManage.RevSkillEnd();
			//add camera reset
			if(CFightUI.Instance != null)
			{
				CFightUI.Instance.ResetCameraPos();
			}
				
		}
		else
		{
			m_iAttackerCount--;
		}

		IsBeHit = false;

		// The death check skipped by SyncHP while a skill was playing is made here, once the
		// action is over.
		int iHP = WL.GameManager.FightManage.GetFighterAttr(m_byCol, m_byRow, E_AttrKind.Hp);
		if(iHP <= 0 && !m_bIsDead)
		{
			FightRoleAct.SetPose(E_Pose.Lie);
			FightRoleAct.SetPoseStep(2);
			ClearStatusMotion();
			m_bIsDead = true;
		}

		// A unit that fled clears the fleeing fighter registered on the fight UI.
		if(IsFlee)
		{
			CFightUI.Instance.ClearFleeFighter();
		}
	}
		
	/// <summary>
	/// Returns the grid cell (column, row) a cast is aimed at. A player unit targeting its follow
	/// NPC steps inward from column 1 to 2 or from 4 to 3. An NPC targeting a player steps outward
	/// from column 2 to 1 or from 3 to 4. Every other case returns the unit's own cell.
	/// </summary>
	public Vector2 FindCastTarget(E_ToWho eToWho)
	{
		Vector2 v2CurrPosition = new Vector2(Col, Row);
		Vector2 v2Target = v2CurrPosition;

		if(NPCID == 0 && eToWho == E_ToWho.FollowNpc)
		{
			if(v2CurrPosition.x == 1)
			{
				v2Target.x += 1;				
			}
			else if(v2CurrPosition.x == 4)
			{
				v2Target.x -= 1;
			}
		}

		if(NPCID > 0 && eToWho == E_ToWho.Player)
		{
			if(v2CurrPosition.x == 2)
			{
				v2Target.x -= 1;
			}
			else if(v2CurrPosition.x == 3)
			{
				v2Target.x += 1;
			}
		}

		return v2Target;
	}

	/// <summary>
	/// Records a menu choice. Guard and escape send their action at once. LastChoose calls this
	/// method again with the stored choice, so that replayed choice is stored once more.
	/// </summary>
	public void DoChoose(E_FightChoose eFightChoose)
	{
		if(IsFirstFight)
		{
			IsFirstFight = false;
		}

		IsChoosed = true;
		switch(eFightChoose)
		{
			case E_FightChoose.NormalAttack:
			case E_FightChoose.SkillAttack:
			case E_FightChoose.Grab:
				LastChoose = eFightChoose;
			break;

			case E_FightChoose.Guard:
				DoGuard();
				LastChoose = eFightChoose;
			break;

			case E_FightChoose.Esacape:
				RevEscape();
				LastChoose = eFightChoose;
			break;

			case E_FightChoose.LastChoose:
				DoChoose(LastChoose);
			break;
		}
	}
	
	/// <summary>
	/// Plays the hit reaction for a live unit flagged as hit (see SetHitMotion).
	/// </summary>
	public void DoBeHit()
	{

		if(m_bIsDead || !IsBeHit)
		{
			return;
		}

		// Hit skill 60031 shows a floating "Miss" and plays no hit pose.
		if(CurrentSkillID == 60031)
		{
			ShowMiss();
			return;
		}

		// Snaps the role back home first so the hit pose does not play from a position left over
		// by an earlier motion.
		if(RoleContainer != null && RoleContainer.transform.localPosition != StartPos)
		{
			RoleContainer.transform.localPosition = StartPos;
		}
		
		m_iAttackerCount++;
		
		SetPose(E_Pose.Hit);
		if(m_cOnceAttack != null)
		{
			m_cOnceAttack.IsActinbBeHit = true;
			m_cOnceAttack.StartBeHitLightsPlay();
		}

		IsNeedUpdateShadow = true;
	}

	/// <summary>
	/// Sends skill 60041 (the same ID FinishSkill treats as an escape) with target cell 0,0.
	/// </summary>
	public void RevEscape()
	{
		WL.GameManager.FightManage.SendAttack(Col, Row, 0, 0, 60041);
	}

	/// <summary>
	/// Sends the guard skill 60021 with target cell 0,0.
	/// </summary>
	public void DoGuard()
	{
		WL.GameManager.FightManage.SendAttack(Col, Row, 0, 0, 60021);
	}

	/// <summary>
	/// Shows the pointer as red for enemies or green for allies and resizes it to the sprite;
	/// hiding leaves the sprite name as it was.
	/// </summary>
	public void ShowArrow(bool bShow, bool bIsEnemy)
	{
		if(m_Icon_Point == null)
		{
			return;
		}
		
		if(bShow)
		{
			m_Icon_Point.spriteName = bIsEnemy ? C_EnemyArrow : C_CompanyArrow;
			m_Icon_Point.MakePixelPerfect();
		}
		
		Game.Utility.g_Func.SetGOActive(m_Icon_Point.gameObject, bShow); 
	}

	/// <summary>
	/// The yellow marker can only be turned on while the pointer arrow is visible; turning it off
	/// always goes through.
	/// </summary>
	public void ShowYellowArrow(bool bShow)
	{
		if(!IsShowArrow && bShow)
		{
			return;
		}

		if(m_Icon_Yellow == null)
		{
			return;
		}
		
		Game.Utility.g_Func.SetGOActive(m_Icon_Yellow.gameObject, bShow); 
	}

	/// <summary>
	/// Clears the pending item or skill choice; a defending unit leaves defence and, if alive,
	/// returns to the prepare pose.
	/// </summary>
	public void ResetChoose()
	{
		ChooseItemIdx = 0;
		ChooseItemId = 0;
		ItemSkillID = 0;
		IsChoosed = false;

		if(m_bIsDef)
		{
			m_bIsDef = false;
			if(!m_bIsDead)
			{
				SetPose(E_Pose.Prepare);
			}
		}
	}

	/// <summary>
	/// Floats a number above the unit as its absolute value. Positive HP is green-to-cyan; SP is
	/// blue for gains and magenta for losses; any other case keeps the template colours.
	/// </summary>
	public void ShowDynamicNum(int iNum, E_AttrKind eAttrKind )
	{
	    UILabel cloneLabel = GetCloneLabel();
	    if ( cloneLabel == null )
	        return;
	    switch( eAttrKind )
		{
			case E_AttrKind.Hp:
				if(iNum > 0)
				{
					cloneLabel.gradientTop = new Color(0, 1, 0);
					cloneLabel.gradientBottom = new Color(0, 1, 1);
				}
				break;

			case E_AttrKind.Sp:
				if(iNum > 0)
				{
					cloneLabel.gradientTop = new Color(0, 1, 1);
					cloneLabel.gradientBottom = new Color(0, 0.49019608f, 1);
				}
				else
				{
					cloneLabel.gradientTop = new Color(1, 0, 1);
					cloneLabel.gradientBottom = new Color(0.49019608f, 0, 1);
				}
				break;
		}

		cloneLabel.text = (Mathf.Abs(iNum)).ToString();

		// The path rises from y 80 to a peak of 130..170 (150 plus a random value in -20..20) and
		// lands at y 60. It drifts by a random x of up to 50 at the peak and twice that at the
		// end.
		float fOffset = UnityEngine.Random.Range(-50f, 50f);

		Vector3[] path = new Vector3[3];
		path[0] = new Vector3(0f, 80f, 0f);
		path[1] = new Vector3(fOffset, 150 + UnityEngine.Random.Range(C_Row1Y, 20f), 0f);
		path[2] = new Vector3(fOffset * 2f, 60f, 0f);

		// The time value is divided by the game root's x scale, e.g. 2.5 with root scale 0.5 gives
		// 5.
		float fFitScaleRate = 1.0f / WL.GameRootObj.transform.localScale.x;
        Game.Utility.gGameRuleFunc.MovePathWithItween(path, 2.5f * fFitScaleRate, string.Empty, string.Empty, "OniTweenComplete", cloneLabel.gameObject);
	}
	
	/// <summary>
	/// Floats a red "Miss" straight up from y 80 to 160.
	/// </summary>
	public void ShowMiss()
	{
		UILabel cloneLabel = GetCloneLabel();
		if(cloneLabel == null)
		{
		    return;
		}
		
		cloneLabel.text = "Miss";
		cloneLabel.color = UnityEngine.Color.red;
		
		Vector3[] path = new Vector3[3];
		path[0] = new Vector3(0f, 80f, 0f);
		path[1] = new Vector3(0f, 120f, 0f);
		path[2] = new Vector3(0f, 160f, 0f);
		
		float fFitScaleRate = 1.0f / WL.GameRootObj.transform.localScale.x;
        Game.Utility.gGameRuleFunc.MovePathWithItween(path, 1f * fFitScaleRate, string.Empty, string.Empty, "OniTweenComplete", cloneLabel.gameObject);
	}
	
    /// <summary>
    /// Same as ShowMiss but with the text "Fail"; SetSkill shows it for skill 60046.
    /// </summary>
    public void ShowFail()
    {
        UILabel cloneLabel = GetCloneLabel();
        if (cloneLabel == null)
        {
            return;
        }
        
        cloneLabel.text = "Fail";
        cloneLabel.color = UnityEngine.Color.red;
        
        Vector3[] path = new Vector3[3];
        path[0] = new Vector3(0f, 80f, 0f);
        path[1] = new Vector3(0f, 120f, 0f);
        path[2] = new Vector3(0f, 160f, 0f);
        
        float fFitScaleRate = 1.0f / WL.GameRootObj.transform.localScale.x;
        Game.Utility.gGameRuleFunc.MovePathWithItween(path, 1f * fFitScaleRate, string.Empty, string.Empty, "OniTweenComplete", cloneLabel.gameObject);
    }

	/// <summary>
	/// Makes a fresh copy of the template label next to it, at the template's position and scale,
	/// with a COneDynaminNum added. Returns null when no template was found.
	/// </summary>
	private UILabel GetCloneLabel()
	{
		if(m_DynamicNumTemplate == null)
		{
			return null;
		}

		GameObject cloneGameObj = Instantiate(this.m_DynamicNumTemplate.gameObject) as GameObject;
		cloneGameObj.transform.parent = this.m_DynamicNumTemplate.transform.parent;
		cloneGameObj.transform.localScale = this.m_DynamicNumTemplate.transform.localScale;
		cloneGameObj.transform.localPosition = this.m_DynamicNumTemplate.transform.localPosition;

		cloneGameObj.AddComponent<COneDynaminNum>();

		UILabel cloneLabel = cloneGameObj.GetComponent<UILabel>();

		return cloneLabel;
	}

	/// <summary>
	/// Flags a counter attack with its kind and value for later use by the attack code.
	/// </summary>
	public void SetCounterAtk(bool isMagic, int iValue)
	{
		IsCounterAtk = true;
		IsCounterMagic = isMagic;
		CounterValue = iValue;
	}

	/// <summary>
	/// Applies or removes one status. wSkillID 0 clears the slot picked by byStatusKind; a non-zero
	/// skill fills that slot from the skill's HitStatus and adds it to the state list. With
	/// byStatusKind 0 only the tint is set; AddStateField and DeleteStateField call it that way.
	/// StatusColorID is set to wSkillID, so the final tint runs whenever FightRoleAct exists.
	/// </summary>
	public void RestoreStatus(ushort wSkillID, byte byStatusKind, byte byAttr = 0)
	{
		Color clrColor = Color.white;
		StatusColor = 0;
		StatusColorID = wSkillID;

		// restore a single status
		if(wSkillID == 0)
		{
			// Kinds 1–4 and 8 clear their slot triple after removing the skill from the state
			// list; kind 5 clears the byAttr buff slot; kinds 6 and 7 clear their entry in
			// StateRSkillID.
			m_cOnceAttack.ClearStatusMotion(true);
			switch(byStatusKind)
			{
				case 1:
					DeleteStateField(SealID);
					SealStatus = 0;
					SealID = 0;
					SealLoaded = false;
					break;
				case 2:
					DeleteStateField(VaryID);
					VaryStatus = 0;
					VaryID = 0;
					VaryLoaded = false;
					break;
				case 3:
					if(FaintStatus == 172) // shrink
					{
						BodyToBig = 0;
					}
					DeleteStateField(FaintID);
					FaintStatus = 0;
					FaintID = 0;
					FaintLoaded = false;
					break;
				case 4:
					DeleteStateField(SpecID);
					SpecStatus = 0;
					SpecID = 0;
					SpecLoaded = false;
					break;
				case 5:
					// Removing a grow buff returns the body to normal size, and removing a
					// transparency buff makes the body opaque again.
					if(AttUpStatus[byAttr] == 55) //  grow
					{
						BodyToBig = 0;
					}
					if(AttUpStatus[byAttr] == 53) //  transparency
					{
						HideBody = false;
					}
					DeleteStateField(AttUpID[byAttr]);
					AttUp[byAttr] = 0;
					AttUpStatus[byAttr] = 0;
					AttUpID[byAttr] = 0;
					AttUpLoaded[byAttr] = false;
					break;
				case 6:
					DeleteStateField(StateRSkillID[1], 1);
					break;
				case 7:
					DeleteStateField(StateRSkillID[2], 2);
					break;
				case 8:
					if(Faint2Status == 172) // shrink
					{
						BodyToBig = 0;
					}
					DeleteStateField(Faint2ID);
					Faint2Status = 0;
					Faint2ID = 0;
					Faint2Loaded = false;
					break;
			}
		}
		else
		{
			bool bHasSameKind = false;
			// For these two skills the old ID in the same slot is removed from the state list
			// before the new one is added; for any other skill the old slot ID is overwritten
			// without being removed.
			if(wSkillID == 17018 || wSkillID == 17013)
			{
				bHasSameKind = true;
			}

			COneSkillData cOSD = DataMgrs.SkillData.FindOne(wSkillID);

			// Discolor values 1..8 choose the tint (5 is RGB 150,0,255). Any other positive value
			// keeps white but is still recorded in StatusColor.
			if(cOSD.Discolor > 0)
			{
				switch(cOSD.Discolor)
				{
					case 1:
						clrColor = Color.red;
					break;
					case 2:
						clrColor = Color.green;
                    break;
                    case 3:
                        clrColor = Color.blue;
                    break;
                    case 4:
                        clrColor = Color.yellow;
                    break;
					case 5:
						clrColor = new Color(150/255f, 0, 255/255f);
					break;
                    case 6:
                        clrColor = Color.cyan;
					break;
                    case 7:
                        clrColor = Color.gray;
                    break;
                    case 8:
                        clrColor = Color.black;
                    break;
                }

                StatusColor = cOSD.Discolor;
            }

			switch(byStatusKind)
			{
				case 1:
					if(bHasSameKind)
					{
						DeleteStateField(SealID);
					}
					SealStatus = cOSD.HitStatus;
					SealID = wSkillID;
					SealLoaded = false;
					AddStateField(SealID);
					break;
				case 2:
					if(bHasSameKind)
					{
						DeleteStateField(VaryID);
					}
					VaryStatus = cOSD.HitStatus;
					VaryID = wSkillID;
					VaryLoaded = false;
					AddStateField(VaryID);
					break;
				case 3:
					// Shrink and grow cancel each other. A shrink that arrives while a grow is
					// held in AttUp slot 7 removes that grow instead of applying. A grow that
					// arrives while a shrink is active removes the shrink (case 5 below).
					if(cOSD.HitStatus == 172) //  shrink
					{
						if(AttUpStatus[7] != 55)
						{
							if(bHasSameKind)
							{
								DeleteStateField(FaintID);
							}
							BodyToBig = 2;
							FaintStatus = cOSD.HitStatus;
							FaintID = wSkillID;
							FaintLoaded = false;
							AddStateField(FaintID);
						}
						else
						{	// cancel grow buff
							DeleteStateField(AttUpID[7]);
							BodyToBig = 0;
							AttUpStatus[7] = 0;
							AttUp[7] = 0;
							AttUpID[7] = 0;
							AttUpLoaded[7] = false;
						}
					}
					else
					{
						if(bHasSameKind)
						{
							DeleteStateField(FaintID);
						}
						FaintStatus = cOSD.HitStatus;
						FaintID = wSkillID;
						FaintLoaded = false;
						AddStateField(FaintID);
					}
					break;
				case 4:
					if(bHasSameKind)
					{
						DeleteStateField(SpecID);
					}
					SpecStatus = cOSD.HitStatus;
					SpecID = wSkillID;
					SpecLoaded = false;
					AddStateField(SpecID);
					break;
				case 5:
					// The grow is stored in the byAttr slot, but the shrink branch above looks
					// only at slot 7.
					if(cOSD.HitStatus == 55) // grow
					{
						if(FaintStatus != 172)
						{
							if(bHasSameKind)
							{
								DeleteStateField(AttUpID[byAttr]);
							}
							BodyToBig = 1;

							AttUp[byAttr] = 0;
							AttUpStatus[byAttr] = cOSD.HitStatus;
							AttUpID[byAttr] = wSkillID;
							AttUpLoaded[byAttr] = false;
							AddStateField(wSkillID);
						}
						else
						{	// cancel shrink buff
							BodyToBig = 0;
							DeleteStateField(FaintID);
							FaintStatus = 0;
							FaintID = 0;
							FaintLoaded = false;
						}
					}
					else
					{
						if(bHasSameKind)
						{
							DeleteStateField(AttUpID[byAttr]);
						}

						AttUp[byAttr] = 0;
						AttUpStatus[byAttr] = cOSD.HitStatus;
						AttUpID[byAttr] = wSkillID;
						AttUpLoaded[byAttr] = false;
						AddStateField(wSkillID);
					}
					break;
				case 6:
					AddStateField(wSkillID, 1);
					break;
				case 7:
					AddStateField(wSkillID, 2);
					break;
				case 8:
					if(bHasSameKind)
					{
						DeleteStateField(Faint2ID);
					}
					Faint2Status = cOSD.HitStatus;
					Faint2ID = wSkillID;
					Faint2Loaded = false;
					AddStateField(wSkillID);
					break;
			}
		}


		// Applies the chosen tint, or white when no Discolor matched or a status was removed.
		if(FightRoleAct != null && (wSkillID != 0 || StatusColorID == 0))
		{
			FightRoleAct.ChangeSpriteColor(clrColor); //  change color
		}
	}

	/// <summary>
	/// Loads a hit reaction and hands it straight to the attack manager. While a vary status is
	/// active, the vary skill's StatusId replaces the incoming hit ID.
	/// </summary>
	public void SetHitMotion(ushort wHitID)
	{
		if(this.VaryStatus != 0) //their body change...
		{
			COneSkillData oneSkillInfo = DataMgrs.SkillData.FindOne((ushort)VaryID);
			if(oneSkillInfo.StatusId != 0) //their weapon has dynamic skill effect
			{
				wHitID = oneSkillInfo.StatusId;
			}
		}

		IsBeHit = true;
		SetSkillData(wHitID);
		CH_TMotionInfo_RunTime motionData = Game.Data.DataMgrs.MotionData.FindOneData(wHitID);
		SetMotionData(motionData);
		OnRoundActInfoDone();
	}

    /// <summary>
    /// Adds a skill to the state list. Kinds 1 and 2 go to StateRSkillID. Otherwise slots 1..5 are
    /// scanned: an existing copy stops the scan, and the first empty slot takes the ID. For
    /// example, [A,B,0,0,0] plus C fills slot 3. When all five are taken nothing is added.
    /// </summary>
    public void AddStateField(ushort wSkillID, byte byRSkillKind=0)
	{
		if(wSkillID == 0)
		{
			return;
		}

        if(byRSkillKind != 0)
        {
            switch(byRSkillKind){
                case 1:
                case 2:
                    StateRSkillID[byRSkillKind] = wSkillID;
                break;
            }
        }
        else
        {
            for(int i=1;i <= C_MaxStateField;i++)
            {
    			if(m_StateSkillID[i] == wSkillID)
    			{
    				break;
    			}
    
    			if(m_StateSkillID[i] > 0)
    			{
    				continue;
    			}
    
    			m_StateSkillID[i] = wSkillID;
    			StateCount++;
    
    			// Only the first state starts a status animation (when its skill has a StatusId
    			// and Duration 1) and sets the tint (when no tint is set yet).
    			if(StateCount == 1)
    			{
    				COneSkillData cCOSD = DataMgrs.SkillData.FindOne((ushort)m_StateSkillID[i]);
    				if(cCOSD.StatusId > 0 && cCOSD.Duration == 1)
					{
                        SetStatusMotion(cCOSD.StatusId);
                    }
                    
                    if(StatusColorID == 0 && cCOSD.Discolor > 0)
                    {
                        RestoreStatus(m_StateSkillID[i], 0);
                    }
                }
                break;
            }
        }
	}
	
    /// <summary>
    /// Removes a skill from the state list. If that skill owns the running status animation or the
    /// tint, they are cleared first. Without a kind the list is rebuilt packed without the skill,
    /// e.g. [A,B,C] minus B becomes [A,C,0,0,0] with count 2. Kinds 1 and 2 only zero their
    /// StateRSkillID entry.
    /// </summary>
    public void DeleteStateField(ushort wSkillID, byte byRSkillKind=0)
	{
		if(wSkillID == 0)
		{
			return;
		}

		COneSkillData cCOSD = DataMgrs.SkillData.FindOne(wSkillID);
		if(cCOSD.StatusId == m_StatusMotionID)
		{
			ClearStatusMotion();
		}
		
		if(wSkillID == StatusColorID)
		{
			RestoreStatus(0, 0);
		}
		
        if(byRSkillKind != 0)
        {
            switch(byRSkillKind){
                case 1:
                case 2:
                    StateRSkillID[byRSkillKind] = 0;
                break;
            }
        }
        else
        {
    		byte byCount = 0;
    		ushort[] wStateSkillID = new ushort[6]{0, 0, 0, 0, 0, 0};
    		for(int i=1;i <= C_MaxStateField;i++)
    		{
    			if(m_StateSkillID[i] != 0 && m_StateSkillID[i] != wSkillID)
    			{
                    // RestoreStatus sets StatusColorID, so once one remaining skill re-tints,
                    // later ones skip this branch; the earliest remaining discolouring skill wins.
                    if(StatusColorID == 0)
                    {
                        cCOSD = DataMgrs.SkillData.FindOne(m_StateSkillID[i]);
                        if(cCOSD.Discolor > 0)
                        {
                            RestoreStatus(m_StateSkillID[i], 0);
                        }
                    }
                    byCount++;
    				wStateSkillID[byCount] = m_StateSkillID[i];
    				}
    			}
    			m_StateSkillID = wStateSkillID;
    			StateCount = byCount;
    		}
    	}

	/// <summary>
	/// Rebuilds the role's equipment from current data: players use the show ID of each slot 1..6,
	/// NPCs the grid weapon. The current pose is then re-applied to the new equipment.
	/// </summary>
	public void RefreshEquip(int iID)
	{
		ushort wSkillID = 0;
		CBasePlayer basePlayer = GetBasePlayerInfo(iID);

		if(FightRoleAct != null)
		{
			FightRoleAct.ClearEquip();
			if(m_wNPCID == 0)
			{
				for(int i = 1; i <= 6; i++)
				{
				    wSkillID = Game.Utility.gGameRuleFunc.GetEquipShowID(basePlayer, i);
					FightRoleAct.SetEquip(basePlayer.Sex, wSkillID);
				}
			}
			else
			{
                ushort weaponid = WL.GameManager.FightManage.GetFNPCFighterWeapon(Col, Row);
                if(weaponid != 0)
                    FightRoleAct.SetWeaponID(weaponid);
			}
			FightRoleAct.SetPose(FightRoleAct.CurrPose);
		}
	}
	
	/// <summary>
	/// Starts the flee action once for a live unit: guard is dropped, escape skill 60041 is loaded
	/// and handed to the attack manager, and FightManage's skill count goes up. FinishSkill later
	/// destroys the unit.
	/// </summary>
	public void RevFlee()
	{
		if(IsFlee || IsDead)
		{
			return;
		}
		
		m_bIsDef = false;
		IsFlee = true;
		SetSkill(60041);
		OnRoundActInfoDone();
		WL.GameManager.FightManage.AddSkillCount();
	}

	/// <summary>
	/// Shows or hides the level and element info. It stays hidden when there is no fight UI or when
	/// the unit is in the player's own party.
	/// </summary>
	public void SetInfoVisible(bool bVisible)
	{
		if(CFightUI.Instance == null)
		{
			bVisible = false;
		}

		if(CFightUI.Instance != null && FightPartyKind == CFightUI.Instance.PlayerPartyKind)
		{
			bVisible = false;
		}

		if(m_Label_Lv != null)
		{
			Game.Utility.g_Func.SetGOActive(m_Label_Lv.gameObject, bVisible);
		}

		if(m_Icon_Element != null)
		{
			Game.Utility.g_Func.SetGOActive(m_Icon_Element.gameObject, bVisible);
		}
	}

	/// <summary>
	/// While shadow tracking is on, a role raised above the ground line has its shadow shifted by
	/// the height difference. For example, StartPos.y -66.5 with the container at -30 passes 36.5.
	/// The ground line is the higher of ShadowTargetPos and StartPos.
	/// </summary>
	private void UpdateShadowPos()
	{
		if(IsNeedUpdateShadow)
		{
			Vector3 v3BaseMotionPos;
			if(ShadowTargetPos.y > StartPos.y)
				v3BaseMotionPos = ShadowTargetPos;
			else
				v3BaseMotionPos = StartPos;

			if(RoleContainer.transform.localPosition.y > v3BaseMotionPos.y)
			{
				if(FightRoleAct != null)
				{
                    FightRoleAct.AdjShadowYPos(RoleContainer.transform.localPosition.y - v3BaseMotionPos.y);
				}
			}
		}
	}

	public void OpenFadeShadow(bool bShow)
	{
		if(FadeShadow != null)
		{
			FadeShadow.Play(bShow);
		}
	}

	/// <summary>
	/// Looks the ID up among players first, then among fight NPCs; returns null when neither has
	/// it.
	/// </summary>
	private CBasePlayer GetBasePlayerInfo(int iID)
	{
		CBasePlayer basePlayer = WL.GameManager.HumManage.FindPlayer(iID);
		if(basePlayer == null)
		{
			basePlayer = WL.GameManager.HumManage.FindFightNPC(iID);
			if(basePlayer == null)
			{
				return basePlayer;
			}
		}
		
		return basePlayer;
	}

	/// <summary>
	/// Converts through UnityEngine.Object so Unity's overloaded equality applies, making a
	/// destroyed unit test false as well as a null one.
	/// </summary>
	public static implicit operator bool(CFightUnit exists)
	{
		return (UnityEngine.Object)exists != null;
	}
	#endregion
}
