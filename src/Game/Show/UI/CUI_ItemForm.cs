/*
 * Drives the character equipment and inventory form. It binds to the form's prefab widgets, shows
 * the stats, equipment and model of either the player or a follower NPC, and manages a 50-slot
 * item grid, six hot-key slots, attribute-point allocation, item use and selling. The state that
 * ties these together is the viewed character (currentPlayer, bUseFocusHum, FocusHum), the
 * selected item slot m_byUseNo, the selected hot slot m_byCurSelectHotGrid, and the pending point
 * session (m_AbilityUpValAry, m_uOrgAbilityVal). OnCreateDo must run first, because every later
 * refresh reads the widget fields that LinkAllObjs fills. TriggerAppear picks the character to
 * view, and OnShowStateChange and SetItemFormContents redraw the form from the player data.
 */
namespace Game.Show.UI
{
    using System;
    using UnityEngine;

    using Game.Data;
    using Game.Utility;
    using Game.Const;
    using Game.Type;

    using Game.Logic;
    using Game.Connect;

    /// <summary>
    /// Item and equipment form built on the shared item-grid form. Every array in this class is
    /// indexed from 1: item slots run 1 to 50, equipment and hot-key slots 1 to 6, and stat
    /// increments 1 to 5. Index 0 means "none" wherever a selection index is stored.
    /// </summary>
    public class CUI_ItemForm : Game.Show.UI.CUI_ItemGridForm, IHotKeySetter
    {
        /// <summary>
        /// Equipment icons indexed by CTCY_EquipImage.E_ImageBodyType value. SetEquipGrid fills
        /// them from the children of "Equipments", and slot 0 stays empty. The per-slot loops
        /// elsewhere read indices 1 to 6, and the 7-element length is what makes index 6 legal.
        /// </summary>
        public CTCY_EquipImage[] BodyEquipImg = new CTCY_EquipImage[7];

        /// <summary>
        /// Backing field for RedHintShow; written only through that property so the setter's change
        /// check stays meaningful.
        /// </summary>
        private bool bRedHintShow = false;

        /// <summary>
        /// Hot-key slot i is placed at x = C_FirstHotPosX + C_HotGap * (i - 1), y = C_FirstHotPosY.
        /// For example, slot 1 sits at (-44, -156) and slot 6 at (-44 + 56 * 5, -156) = (236,
        /// -156).
        /// </summary>
        public float C_FirstHotPosX 
        {
            get { return -44f; }
        }

        public float C_FirstHotPosY 
        {
            get { return -156f; }
        }

        public float C_HotGap
        {
            get { return 56f; }
        }
        
        /// <summary>
        /// The setter calls ShowRedHint only when the value actually changes, so assigning the
        /// current value does nothing. A value set before the widgets exist is therefore pushed out
        /// explicitly while linking, and LogoutDo and Disappear clear it through this property so
        /// the main form's hint also turns off.
        /// </summary>
        public bool RedHintShow
        {
            get
            {
                return bRedHintShow;
            }
            set
            {
                if (bRedHintShow != value)
                {
                    bRedHintShow = value;
                    ShowRedHint(value);
                }
            }
        }

        public CFollowNpc FocusHum; //要操作裝備的對象
        /// <summary>
        /// True exactly while FocusHum points to a follower found by FindOrderFNpc. SetCurrentHum,
        /// ShowNextCharacter and ShowPrevCharacter always change currentPlayer, bUseFocusHum and
        /// FocusHum together, so the three stay in step.
        /// </summary>
        public bool bUseFocusHum; //切換裝備操作 , 使用NPC 裝備表格
        /// <summary>
        /// Holds 0 for the player. Any other value is passed to FindOrderFNpc and compared against
        /// followers' PosOrder, so it behaves as an order position rather than an array index.
        /// </summary>
        public byte currentPlayer; //操作對象切換 , 值: 玩家 /npc的ID

        /// <summary>
        /// Not assigned in this form. During a fight, UseItem compares it with currentPlayer and
        /// warns when the viewed character differs from it.
        /// </summary>
        public byte FightInfoPlayer;

        /// <summary>
        /// Inventory slot currently selected in the grid: 0 means nothing is selected, 1 to 50 is a
        /// slot. Item use, hot-key assignment, throwing and selling all read it. SetUseNoZero,
        /// DoConfirmSell and DoCancel reset it.
        /// </summary>
        public byte m_byUseNo; //被使用的道具index
        /// <summary>
        /// Slot of the extra item required to open a container. UseItem resets it to 0 before
        /// dispatch and appends it as a second byte to the open-container messages, so for most
        /// containers that byte is 0.
        /// </summary>
        public byte NeedItemNo; //開啟道具需要另一種 道具(ex: 禮物盒需鑰匙開啟)

        /// <summary>
        /// Pending, unconfirmed stat increments for Str, Con, Int, Wis and Agi at indices 1 to 5.
        /// Each button press moves one point from AttrPot into one entry. ConfirmAddStates sends
        /// the nonzero entries and CancleAddStates discards them.
        /// </summary>
        private ushort[] m_AbilityUpValAry = new ushort[6];
        /// <summary>
        /// Layout remembered between openings. OpenPartUI re-applies it, and the ShowLeftPart,
        /// ShowRightPart and ShowAllPart buttons change it.
        /// </summary>
        private CUI_ItemForm.E_UIType UIType = CUI_ItemForm.E_UIType.All;

        /// <summary>
        /// The equipment grid last clicked, set in onClickEquipItem. TakeOffEquipment refuses to
        /// act while it is null. CleanUseItemInfo clears it.
        /// </summary>
        private CustomDragDropItem m_CurSelectedEquipment;
        /// <summary>
        /// Zero means no point-allocation session is open. A nonzero value is the player's AttrPot
        /// when the session started, which CancleAddStates writes back to undo the local
        /// decrements. OpenBigPointUI will not open the large panel while it is nonzero.
        /// </summary>
        private ushort m_uOrgAbilityVal = 0;  //衝點時 未按下確認鍵之前 , 暫存不滿點數
        private bool dbClick;



        /// <summary>
        /// Shared local position of the player model and the follower model, so switching between
        /// them does not shift the picture.
        /// </summary>
        private const float C_RolePosX = -37.3f;
        private const float C_RolePosY = 30f;
        /// <summary>
        /// Name prefix of the cloned hot-key slots. GetHotIndex and onHotDragEnd strip it to
        /// recover the slot number from a GameObject name.
        /// </summary>
        private const string C_HotGridsNameHead = "ItemFormHotKey_";
        private const float C_OriBtnConfirmX = 9f;
        private const float C_OriBtnCancleX = 109.3f;
        private const float C_LeftBtnCancleX = 14.5f;
        private const float C_LeftBtnConfirmX = -79f;

        /// <summary>
        /// Inventory slot of the portable warehouse item last used. UseItem sets it just before
        /// hiding this form and opening the bank form.
        /// </summary>
        public byte mbyPortableWarehouseIdx
        {
            get { return m_byPortableWarehouseIdx; }
            set { m_byPortableWarehouseIdx = value; }
        }

        /// <summary>
        /// Lazily creates the player model on first read. It can still return null when TryLoadRole
        /// bails out, for example before StateStufs is linked or when no in-game player exists.
        /// </summary>
        private CRoleAction Role
        {
            get
            {
                if (m_cRole == null)
                {
                    TryLoadRole();
                }
                return m_cRole;
            }
        }

        /// <summary>
        /// Lazily creates the follower model. TryLoadFNpcRole parents the new model under Role's
        /// parent, so the first read of this property also forces the player model to load.
        /// </summary>
        private CNpcAction FNpc
        {
            get
            {
                if (m_FNpcRole == null)
                {
                    TryLoadFNpcRole();
                }
                return m_FNpcRole;
            }
        }

        /// <summary>
        /// Gives the base grid form the player's inventory array, or null before a player exists.
        /// </summary>
        protected override Game.Type.Thing.CBaseThing[] FRefThingAry
        {
            get
            {
                if (WL.InGamePlayer != null)
                {
                    return WL.InGamePlayer.Thing;
                }
                return null;
            }
        }

        public override float C_GridStartX
        {
            get { return -152.8f; }
        }

        public override float C_GridStartY
        {
            get { return 130f; }
        }

        /// <summary>
        /// Object name the base form uses for this form's prefab instance; changing it changes
        /// which object FShowObj refers to.
        /// </summary>
        public override string MyObjName
        {
            get { return "Form_Equipment"; }
        }

        #region 生成遊戲物件
        
        private UILabel Label_PlayerName;
        private UILabel Label_Lv;
        private UISprite Sprite_Element;
        private GameObject go_PlayerInfo;

        private UISprite Sprite_Career;
        private UISprite Sprite_Career1;

        private UILabel Label_Hp;
        private UILabel Label_Sp;
        private UILabel Label_Exp;
        private UILabel Label_Gold;
        private UILabel Label_Point;
        private UISprite Sprite_HpBarFront;
        private UISprite Sprite_SpBarFront;
        private UISprite Sprite_ExpBarFront;
        private UILabel Label_Atk;
        private UILabel Label_Def;
        private UILabel Label_Mat;
        private UILabel Label_Mdf;
        private UILabel Label_Spd;
        private UILabel Label_Str;
        private UILabel Label_Con;
        private UILabel Label_Int;
        private UILabel Label_Wis;
        private UILabel Label_Agi;
        private UILabel Label_PotentialLv;
        private GameObject Ability_Labels;
        private UILabel Label_Faith;
        private GameObject Go_Faith;
        private Transform Tf_Points;
        private Transform Tf_Btns;
        private GameObject Go_Labels;
        private GameObject Go_LabelsPlus;
        private GameObject Go_RedHint;

        /// <summary>
        /// Small-panel "+n" labels for the five stats. UpdateAddStatesLabel writes the same
        /// m_AbilityUpValAry values into both these and the Lab_Big* copies, so the small and large
        /// point panels always agree.
        /// </summary>
        private UILabel Lab_AddStr;
        private UILabel Lab_AddCon;
        private UILabel Lab_AddInt;
        private UILabel Lab_AddWis;
        private UILabel Lab_AddAgi;
        private UIButton Btn_OpenAddPointUI;
        private UIButton Btn_Confirm;
        private UIButton Btn_Cancle;
        private UIButton Btn_BigClose;

        /// <summary>
        /// Large point-allocation panel: its own stat labels, five add buttons, and confirm, cancel
        /// and close. OpenBigPointUI shows it. CloseBigPointUI and ConfirmAddStates hide it.
        /// </summary>
        private Transform Tf_LargePoints;
        private Transform Tf_BigBtns;
        private GameObject Go_BigLabelsPlus;
        private GameObject Go_BigLabels;

        private UIButton Btn_AddAgi;
        private UIButton Btn_AddWis;
        private UIButton Btn_AddInt;
        private UIButton Btn_AddCon;
        private UIButton Btn_AddStr;
        private UILabel Lab_BigAddStr;
        private UILabel Lab_BigAddCon;
        private UILabel Lab_BigAddInt;
        private UILabel Lab_BigAddWis;
        private UILabel Lab_BigAddAgi;

        private UILabel Label_BigAtk;
        private UILabel Label_BigDef;
        private UILabel Label_BigMat;
        private UILabel Label_BigMdf;
        private UILabel Label_BigSpd;
        private UILabel Label_BigStr;
        private UILabel Label_BigCon;
        private UILabel Label_BigInt;
        private UILabel Label_BigWis;
        private UILabel Label_BigAgi;
        private UILabel Label_BigPoints;
        private GameObject Ability_BigLabels;


        private GameObject Form_Item;
        public GameObject Go_Active;
        private GameObject Bg_RightPart;
        private UIButton Btn_RPOpenWholeUI;
        private UIButton Btn_Close1;
        private UIButton Btn_Close2;

        private GameObject Bg_LeftPart;
        private UIButton Btn_LPOpenWholeUI;
        private UIButton Btn_Close3;
        private UIButton Btn_Close4;

        private GameObject StateStufs;
        private GameObject Bg_Equipment;
        private UIButton Btn_RArrow;
        private UIButton Btn_LArrow;
        private UIButton Btn_Close5;
        private UIButton Btn_Close6;
        private UIButton Btn_TrashCan;
        private UIButton Btn_SellItem;
        private UISprite CheckBg;

        /// <summary>
        /// Selected hot-key slot: 0 for none, 1 to 6 for a slot. ResetHotGridInfo always sets it
        /// back to 0.
        /// </summary>
        private byte m_byCurSelectHotGrid = 0;

        /// <summary>
        /// Both arrays hold 9 entries but only indices 1 to 6 are filled by CreateHotGrids.
        /// SelectedSprits are the selection frames and HotSprits the icon sprites of each hot slot.
        /// </summary>
        private UISprite[] SelectedSprits = new UISprite[9];
        public UISprite[] HotSprits = new UISprite[9];
        /// <summary>
        /// Hot-key icons for slots 1 to 6, created by CreateHotGrids. OnDestroy releases them and
        /// then nulls the array.
        /// </summary>
        public CTCY_EquipImage[] HotKeyImg = new CTCY_EquipImage[7];
        
        #endregion

        private Transform Tf_ChangeCharacter;
        private UIButton Btn_NextRole;
        private UIButton Btn_PreRole;

        private CNpcAction m_FNpcRole = null;
        private CRoleAction m_cRole = null;

        private byte m_byPortableWarehouseIdx;
        private GameObject go_Equipments;

        #region 繼承函數

        /// <summary>
        /// LinkAllObjs must run first: it builds the item grid, both models and the hot-key slots
        /// that every later refresh depends on.
        /// </summary>
        public override void OnCreateDo()
        {
            LinkAllObjs();

            UIHandle.UI_ThrowOrDropNumForm.TriggerAllCheckedBox(); //避免 直接開啟物品道具介面 , 而checkbox Uncheck 不同步
        }

        /// <summary>
        /// Releases every equipment and hot-key icon through DestroyAndGC and then nulls both
        /// arrays. After destruction, nothing in this form may index BodyEquipImg or HotKeyImg
        /// again.
        /// </summary>
        public override void OnDestroy()
        { 
            base.OnDestroy();
            for (int i = 0; i < HotKeyImg.Length; i++)
            {
                g_Func.DestroyAndGC(HotKeyImg[i]);
            }
            HotKeyImg = null;
            for (int i = 0; i < BodyEquipImg.Length; i++)
            {
                g_Func.DestroyAndGC(BodyEquipImg[i]);
            }
            BodyEquipImg = null;
        }

        void Start()
        {
            m_bCloseDestroyed = true;
        }

        /// <summary>
        /// Sorting depth taken from Go_Active's UIPanel, falling back to 20006 when the panel or
        /// object is missing. Models are placed at depth + 1 and equipment icons at depth + 2, so
        /// the icons draw over the model. For example, with the fallback the model gets 20007 and
        /// the icons 20008.
        /// </summary>
        private int FGoActiveDepth {
            get 
            { 
                if (Go_Active)
                {
                    UIPanel up = Go_Active.GetComponent<UIPanel>();
                    if (up)
                    {
                        return up.depth;
                    }
                }
                return 20006;
            }
        }

        /// <summary>
        /// 初使化 物品道具物件
        /// </summary>
        private void FirstGridInitDelg()
        {
            UIEventTrigger et = go_ItemGrid.GetComponent<UIEventTrigger>();
            
            if (et != null)
            {
                EventDelegate ed = new EventDelegate(this, "SetUseItemInfo");
                ed.parameters[0] = new EventDelegate.Parameter(go_ItemGrid, "gameObject");
                et.onClick.Add(ed);

                ed = new EventDelegate(this, "onDragEnd");
                ed.parameters[0] = new EventDelegate.Parameter(go_ItemGrid, "gameObject");
                et.onDragEnd.Add(ed);

                ed = new EventDelegate(this, "onDragStart");
                ed.parameters[0] = new EventDelegate.Parameter(go_ItemGrid, "gameObject");
                et.onDragStart.Add(ed);

                // Toggle group 101 is also given to every equipment icon in SetEquipGrid. NGUI
                // keeps one checked toggle per group, so selecting an item and selecting an
                // equipment piece deselect each other, and OffCallClosePopInfo hides the popup
                // when a selection is lost.
                ItemImage[1].GroupedToggle.group = 101;
                ItemImage[1].GroupedToggle.onChange.Clear();
                ItemImage[1].AddToggleChangeFunc(this, "OffCallClosePopInfo", true);
            }
        }

        /// <summary>
        /// Resolves every widget of the prefab by fixed child path and wires the buttons. A renamed
        /// child leaves its field null; most refresh code then skips that widget. Go_Active and
        /// StateStufs are dereferenced directly, so those two paths must exist. The method ends by
        /// creating the item grid, both models and the hot-key slots, in that order.
        /// </summary>
        private void LinkAllObjs()
        {
            Transform tf;
            if (!FShowObj)
            {
                return;
            }
            
            Form_Item = FShowObj;
            // The z of 400 is set again in TriggerAppear, so the form keeps this depth offset
            // after every opening.
            Form_Item.transform.localPosition = new Vector3(0 , 0 , 400);

            tf = Form_Item.transform.Find("Go_SetActive");
            if (tf != null)
            {
                Go_Active = tf.gameObject;
            }

            tf = Go_Active.transform.Find("StateStuffs");
            if (tf != null)
            {
                StateStufs = tf.gameObject;
            }

            //====================信仰值 == == == == 

            tf = StateStufs.transform.Find("Faith");
            if (tf != null)
            {
                Go_Faith = tf.gameObject;
                tf = Go_Faith.transform.Find("Label_Faith");
                if (tf != null)
                {
                    Label_Faith = tf.GetComponent<UILabel>();
                    if (Label_Faith != null)
                    {
                        Label_Faith.text = "0";
                    }
                }
            }

            //== 職業圖示 ==
            tf = StateStufs.transform.Find("Bg_Career");
            if (tf != null)
            {
                Sprite_Career = tf.GetComponent<UISprite>();
                if (Sprite_Career != null)
                {
                    g_Func.SetGOActive(Sprite_Career, false);
                }
            }

            //====================Ability_Labels 能力值部分顯示 == == == == 

            tf = StateStufs.transform.Find("Abilities/Ability_Labels");
            if (tf != null)
            {
                Ability_Labels = tf.gameObject;

                tf = Ability_Labels.transform.Find("Label_Atk");
                if (tf != null)
                {
                    Label_Atk = tf.GetComponent<UILabel>();
                }

                tf = Ability_Labels.transform.Find("Label_Def");
                if (tf != null)
                {
                    Label_Def = tf.GetComponent<UILabel>();
                }

                tf = Ability_Labels.transform.Find("Label_Mat");
                if (tf != null)
                {
                    Label_Mat = tf.GetComponent<UILabel>();
                }

                tf = Ability_Labels.transform.Find("Label_Mdf");
                if (tf != null)
                {
                    Label_Mdf = tf.GetComponent<UILabel>();
                }

                tf = Ability_Labels.transform.Find("Label_Spd");
                if (tf != null)
                {
                    Label_Spd = tf.GetComponent<UILabel>();
                }

                tf = Ability_Labels.transform.Find("Label_Str");
                if (tf != null)
                {
                    Label_Str = tf.GetComponent<UILabel>();
                }

                tf = Ability_Labels.transform.Find("Label_Con");
                if (tf != null)
                {
                    Label_Con = tf.GetComponent<UILabel>();
                }

                tf = Ability_Labels.transform.Find("Label_Int");
                if (tf != null)
                {
                    Label_Int = tf.GetComponent<UILabel>();
                }

                tf = Ability_Labels.transform.Find("Label_Wis");
                if (tf != null)
                {
                    Label_Wis = tf.GetComponent<UILabel>();
                }

                tf = Ability_Labels.transform.Find("Label_Agi");
                if (tf != null)
                {
                    Label_Agi = tf.GetComponent<UILabel>();
                }
            }

            //====================Points 衝點顯示與UI連結 == == ==
            tf = StateStufs.transform.Find("Abilities/Points");
            if (tf != null)
            {
                Tf_Points = tf;

                // Pauses the point-button animation on a fixed frame; SetItemFormContents plays it
                // again when the player has unspent points.
                UISpriteAnimation ysp = Tf_Points.GetComponent<UISpriteAnimation>();
                if (ysp != null)
                {
                    ysp.namePrefix = "Btn_Point_1-";      //停止動畫 , 换sprite圖
                    ysp.Pause();
                }

                // RedHintShow only calls ShowRedHint on a change, so a hint that was already
                // raised before this widget existed is pushed to it here; otherwise the marker
                // starts hidden.
                tf = Tf_Points.Find("redhint");
                if (tf != null)
                {
                    Go_RedHint = tf.gameObject;
                    if (RedHintShow)
                    {
                        ShowRedHint(RedHintShow);
                    }
                    else
                    {
                        g_Func.SetGOActive(Go_RedHint, false);
                    }
                }

                tf = Tf_Points.Find("Labels");
                if (tf != null)
                {
                    Go_Labels = tf.gameObject;
                }

                tf = Tf_Points.Find("Label_Plus");
                if (tf != null)
                {
                    Go_LabelsPlus = tf.gameObject;
                }

                // The five "+n" labels start empty and are only filled once UpdateAddStatesLabel
                // runs after a stat button press.
                tf = Tf_Points.Find("Labels/Lab_AddStr");
                if (tf != null)
                {
                    Lab_AddStr = tf.GetComponent<UILabel>();
                    if (Lab_AddStr != null)
                    {
                        Lab_AddStr.text = string.Empty;
                    }
                }

                tf = Tf_Points.Find("Labels/Lab_AddCon");
                if (tf != null)
                {
                    Lab_AddCon = tf.GetComponent<UILabel>();
                    if (Lab_AddCon != null)
                    {
                        Lab_AddCon.text = string.Empty;
                    }
                }

                tf = Tf_Points.Find("Labels/Lab_AddInt");
                if (tf != null)
                {
                    Lab_AddInt = tf.GetComponent<UILabel>();
                    if (Lab_AddInt != null)
                    {
                        Lab_AddInt.text = string.Empty;
                    }
                }

                tf = Tf_Points.Find("Labels/Lab_AddWis");
                if (tf != null)
                {
                    Lab_AddWis = tf.GetComponent<UILabel>();
                    if (Lab_AddWis != null)
                    {
                        Lab_AddWis.text = string.Empty;
                    }
                }

                tf = Tf_Points.Find("Labels/Lab_AddAgi");
                if (tf != null)
                {
                    Lab_AddAgi = tf.GetComponent<UILabel>();
                    if (Lab_AddAgi != null)
                    {
                        Lab_AddAgi.text = string.Empty;
                    }
                }

                // The whole points block starts hidden; SetItemFormContents shows it only for the
                // player, and only while AttrPot is above zero.
                g_Func.SetGOActive(Tf_Points, false);
            }

            //====================Btns 衝點部分顯示與UI連結 == == ==
            tf = Tf_Points.transform.Find("Btns");
            if (tf != null)
            {
                Tf_Btns = tf;
                tf = Tf_Btns.Find("Btn1_AddStr");
                if (tf != null)
                {
                    Btn_OpenAddPointUI = tf.GetComponent<UIButton>();
                    if (Btn_OpenAddPointUI != null)
                    {
                        EventDelegate ed = new EventDelegate(this, "OpenBigPointUI");
                        Btn_OpenAddPointUI.onClick.Add(ed);
                    }
                }
            }

            //====================== 加點UI顯示 == == == == 

            tf = StateStufs.transform.Find("Abilities/LargePoints");
            if (tf != null)
            {
                Tf_LargePoints = tf;

                tf = Tf_LargePoints.Find("Label_Plus");
                if (tf != null)
                {
                    Go_BigLabelsPlus = tf.gameObject;
                }

                tf = Tf_LargePoints.Find("Labels");
                if (tf != null)
                {
                    Go_BigLabels = tf.gameObject;
                }

                tf = Tf_LargePoints.Find("Labels/Lab_AddStr");
                if (tf != null)
                {
                    Lab_BigAddStr = tf.GetComponent<UILabel>();
                    if (Lab_BigAddStr != null)
                    {
                        Lab_BigAddStr.text = string.Empty;
                    }
                }

                tf = Tf_LargePoints.Find("Labels/Lab_AddCon");
                if (tf != null)
                {
                    Lab_BigAddCon = tf.GetComponent<UILabel>();
                    if (Lab_BigAddCon != null)
                    {
                        Lab_BigAddCon.text = string.Empty;
                    }
                }

                tf = Tf_LargePoints.Find("Labels/Lab_AddInt");
                if (tf != null)
                {
                    Lab_BigAddInt = tf.GetComponent<UILabel>();
                    if (Lab_BigAddInt != null)
                    {
                        Lab_BigAddInt.text = string.Empty;
                    }
                }

                tf = Tf_LargePoints.Find("Labels/Lab_AddWis");
                if (tf != null)
                {
                    Lab_BigAddWis = tf.GetComponent<UILabel>();
                    if (Lab_BigAddWis != null)
                    {
                        Lab_BigAddWis.text = string.Empty;
                    }
                }

                tf = Tf_LargePoints.Find("Labels/Lab_AddAgi");
                if (tf != null)
                {
                    Lab_BigAddAgi = tf.GetComponent<UILabel>();
                    if (Lab_BigAddAgi != null)
                    {
                        Lab_BigAddAgi.text = string.Empty;
                    }
                }

                tf = Tf_LargePoints.Find("Ability_Labels");
                if (tf != null)
                {
                    Ability_BigLabels = tf.gameObject;

                    tf = Ability_BigLabels.transform.Find("Label_Atk");
                    if (tf != null)
                    {
                        Label_BigAtk = tf.GetComponent<UILabel>();
                    }

                    tf = Ability_BigLabels.transform.Find("Label_Def");
                    if (tf != null)
                    {
                        Label_BigDef = tf.GetComponent<UILabel>();
                    }

                    tf = Ability_BigLabels.transform.Find("Label_Mat");
                    if (tf != null)
                    {
                        Label_BigMat = tf.GetComponent<UILabel>();
                    }

                    tf = Ability_BigLabels.transform.Find("Label_Mdf");
                    if (tf != null)
                    {
                        Label_BigMdf = tf.GetComponent<UILabel>();
                    }

                    tf = Ability_BigLabels.transform.Find("Label_Spd");
                    if (tf != null)
                    {
                        Label_BigSpd = tf.GetComponent<UILabel>();
                    }

                    tf = Ability_BigLabels.transform.Find("Label_Str");
                    if (tf != null)
                    {
                        Label_BigStr = tf.GetComponent<UILabel>();
                    }

                    tf = Ability_BigLabels.transform.Find("Label_Con");
                    if (tf != null)
                    {
                        Label_BigCon = tf.GetComponent<UILabel>();
                    }

                    tf = Ability_BigLabels.transform.Find("Label_Int");
                    if (tf != null)
                    {
                        Label_BigInt = tf.GetComponent<UILabel>();
                    }

                    tf = Ability_BigLabels.transform.Find("Label_Wis");
                    if (tf != null)
                    {
                        Label_BigWis = tf.GetComponent<UILabel>();
                    }

                    tf = Ability_BigLabels.transform.Find("Label_Agi");
                    if (tf != null)
                    {
                        Label_BigAgi = tf.GetComponent<UILabel>();
                    }

                    tf = Ability_BigLabels.transform.Find("Label_Point");
                    if (tf != null)
                    {
                        Label_BigPoints = tf.GetComponent<UILabel>();
                    }
                }

                tf = Tf_LargePoints.transform.Find("Btns");
                if (tf != null)
                {
                    Tf_BigBtns = tf;

                    tf = Tf_BigBtns.Find("Btn1_AddStr");
                    if (tf != null)
                    {
                        Btn_AddStr = tf.GetComponent<UIButton>();
                        if (Btn_AddStr != null)
                        {
                            EventDelegate ed = new EventDelegate(this, "OnBtn_AbilityUpTagUp");
                            ed.parameters[0] = new EventDelegate.Parameter(Btn_AddStr.gameObject, "gameObject");
                            Btn_AddStr.onClick.Add(ed);
                        }
                    }

                    tf = Tf_BigBtns.Find("Btn2_AddCon");
                    if (tf != null)
                    {
                        Btn_AddCon = tf.GetComponent<UIButton>();
                        if (Btn_AddCon != null)
                        {
                            EventDelegate ed = new EventDelegate(this, "OnBtn_AbilityUpTagUp");
                            ed.parameters[0] = new EventDelegate.Parameter(Btn_AddCon.gameObject, "gameObject");
                            Btn_AddCon.onClick.Add(ed);
                        }
                    }

                    tf = Tf_BigBtns.Find("Btn3_AddInt");
                    if (tf != null)
                    {
                        Btn_AddInt = tf.GetComponent<UIButton>();
                        if (Btn_AddInt != null)
                        {
                            EventDelegate ed = new EventDelegate(this, "OnBtn_AbilityUpTagUp");
                            ed.parameters[0] = new EventDelegate.Parameter(Btn_AddInt.gameObject, "gameObject");
                            Btn_AddInt.onClick.Add(ed);
                        }
                    }

                    tf = Tf_BigBtns.Find("Btn4_AddWis");
                    if (tf != null)
                    {
                        Btn_AddWis = tf.GetComponent<UIButton>();
                        if (Btn_AddWis != null)
                        {
                            EventDelegate ed = new EventDelegate(this, "OnBtn_AbilityUpTagUp");
                            ed.parameters[0] = new EventDelegate.Parameter(Btn_AddWis.gameObject, "gameObject");
                            Btn_AddWis.onClick.Add(ed);
                        }
                    }

                    tf = Tf_BigBtns.Find("Btn5_AddAgi");
                    if (tf != null)
                    {
                        Btn_AddAgi = tf.GetComponent<UIButton>();
                        if (Btn_AddAgi != null)
                        {
                            EventDelegate ed = new EventDelegate(this, "OnBtn_AbilityUpTagUp");
                            ed.parameters[0] = new EventDelegate.Parameter(Btn_AddAgi.gameObject, "gameObject");
                            Btn_AddAgi.onClick.Add(ed);
                        }
                    }
                }

                // Confirm sends the pending increments, cancel restores the saved point total, and
                // close also cancels through CloseBigPointUI. No path leaves local AttrPot
                // decremented without either a send or a restore.
                tf = Tf_LargePoints.Find("Btn_Confirm");
                if (tf != null)
                {
                    Btn_Confirm = tf.GetComponent<UIButton>();
                    if (Btn_Confirm != null)
                    {
                        Btn_Confirm.onClick.Add(new EventDelegate(this, "ConfirmAddStates"));
                    }
                }

                tf = Tf_LargePoints.Find("Btn_Cancle");
                if (tf != null)
                {
                    Btn_Cancle = tf.GetComponent<UIButton>();
                    if (Btn_Cancle != null)
                    {
                        Btn_Cancle.onClick.Add(new EventDelegate(this, "CancleAddStates"));
                    }
                }

                tf = Tf_LargePoints.Find("Btn_Close");
                if (tf != null)
                {
                    Btn_BigClose = tf.GetComponent<UIButton>();
                    if (Btn_BigClose != null)
                    {
                        Btn_BigClose.onClick.Add(new EventDelegate(this, "CloseBigPointUI"));
                    }
                }

            }

            //====================顯示玩家資料 == == == == 

            tf = StateStufs.transform.Find("PlayerInfo");
            if (tf != null)
            {
                go_PlayerInfo = tf.gameObject;

                tf = go_PlayerInfo.transform.Find("Label_Lv");
                if (tf != null)
                {
                    Label_Lv = tf.GetComponent<UILabel>();
                }

                tf = go_PlayerInfo.transform.Find("Label_PlayerName");
                if (tf != null)
                {
                    Label_PlayerName = tf.GetComponent<UILabel>();
                }

                tf = go_PlayerInfo.transform.Find("Sprite_Element");
                if (tf != null)
                {
                    Sprite_Element = tf.GetComponent<UISprite>();
                }

                tf = go_PlayerInfo.transform.Find("Sprite_Career");
                if (tf != null)
                {
                    Sprite_Career1 = tf.GetComponent<UISprite>();
                    if (Sprite_Career1 != null)
                    {
                        g_Func.SetGOActive(Sprite_Career1, false);
                    }
                }
            }

            // 潛能 == == == 
            UIButton uibtn = g_Func.GetChildComponent<UIButton>(StateStufs, "Btn_Potential");
            if (uibtn != null)
            {
                uibtn.onClick.Clear();
                uibtn.onClick.Add(new EventDelegate(this, "DoOpenPotenialForm"));
            }
            Label_PotentialLv = g_Func.GetChildComponent<UILabel>(StateStufs, "Label_potential");
            SetPotentialLv(0);
            

            //====================Hp Bar Sp Bar Exp Bar顯示同步 == == == == 
            tf = StateStufs.transform.Find("Hp_bar/Hp_front");
            if (tf != null)
            {
                Sprite_HpBarFront = tf.GetComponent<UISprite>();
            }

            tf = StateStufs.transform.Find("Hp_bar/Hp_label");
            if (tf != null)
            {
                Label_Hp = tf.GetComponent<UILabel>();
            }

            tf = StateStufs.transform.Find("Sp_bar/Sp_front");
            if (tf != null)
            {
                Sprite_SpBarFront = tf.GetComponent<UISprite>();
            }
            tf = StateStufs.transform.Find("Sp_bar/Sp_label");
            if (tf != null)
            {
                Label_Sp = tf.GetComponent<UILabel>();
            }

            tf = StateStufs.transform.Find("Exp_bar/Exp_front");
            if (tf != null)
            {
                Sprite_ExpBarFront = tf.GetComponent<UISprite>();
            }
            tf = StateStufs.transform.Find("Exp_bar/Exp_label");
            if (tf != null)
            {
                Label_Exp = tf.GetComponent<UILabel>();
            }

            tf = StateStufs.transform.Find("Label_Gold");
            if (tf != null)
            {
                Label_Gold = tf.GetComponent<UILabel>();
            }

            tf = StateStufs.transform.Find("Label_Point");
            if (tf != null)
            {
                Label_Point = tf.GetComponent<UILabel>();
            }

            // Arrow buttons that step currentPlayer through the player and the followers, cycling
            // in opposite directions.
            tf = StateStufs.transform.Find("Btn_ChangeCharacter");
            if (tf != null)
            {
                Tf_ChangeCharacter = tf;
                tf = Tf_ChangeCharacter.Find("Btn_LeftArrow");
                if (tf != null)
                {
                    Btn_PreRole = tf.GetComponent<UIButton>();
                    if (Btn_PreRole != null)
                    {
                        Btn_PreRole.onClick.Add(new EventDelegate(this, "ShowPrevCharacter"));
                    }
                }

                tf = Tf_ChangeCharacter.Find("Btn_RightArrow");
                if (tf != null)
                {
                    Btn_NextRole = tf.GetComponent<UIButton>();
                    if (Btn_NextRole != null)
                    {
                        Btn_NextRole.onClick.Add(new EventDelegate(this, "ShowNextCharacter"));
                    }
                }
            }

            //------------------------------------------------------------

            tf = Go_Active.transform.Find("Bg_Equipment");
            if (tf != null)
            {
                Bg_Equipment = tf.gameObject;

                tf = Bg_Equipment.transform.Find("Btn_Close1");
                if (tf != null)
                {
                    Btn_Close5 = tf.GetComponent<UIButton>();
                    if (Btn_Close5 != null)
                    {
                        Btn_Close5.onClick.Add(new EventDelegate(this, "Disappear"));
                    }
                }

                tf = Bg_Equipment.transform.Find("Btn_Close2");
                if (tf != null)
                {
                    Btn_Close6 = tf.GetComponent<UIButton>();
                    if (Btn_Close6 != null)
                    {
                        Btn_Close6.onClick.Add(new EventDelegate(this, "Disappear"));
                    }
                }

                tf = Bg_Equipment.transform.Find("Btn_CheckBox");
                if (tf != null)
                {
                    UIEventTrigger uit = tf.GetComponent<UIEventTrigger>();
                    if (uit != null)
                    {
                        uit.onClick.Add(new EventDelegate(this, "DoCheck"));

                        tf = tf.transform.Find("Bg");
                        if (tf != null)
                        {
                            CheckBg = tf.GetComponent<UISprite>();
                        }
                    }
                }

                tf = Bg_Equipment.transform.Find("Btn_TrashCan");
                if (tf != null)
                {
                    Btn_TrashCan = tf.GetComponent<UIButton>();
                    if (Btn_TrashCan != null)
                    {
                        Btn_TrashCan.onClick.Add(new EventDelegate(this, "B4DeleteItemCheck"));
                    }
                }

                Btn_SellItem = g_Func.GetChildComponent<UIButton>(Bg_Equipment.gameObject, "Btn_Sale");
                if (Btn_SellItem != null)
                {
                    Btn_SellItem.onClick.Clear();
                    Btn_SellItem.onClick.Add(new EventDelegate(this, "OnPressSellItemBtn"));
                }

                tf = Bg_Equipment.transform.Find("Btn_CutItemForm/Btn_RArrow");
                if (tf != null)
                {
                    Btn_RArrow = tf.GetComponent<UIButton>();
                    if (Btn_RArrow != null)
                    {
                        Btn_RArrow.onClick.Add(new EventDelegate(this, "ShowRightPart"));
                    }
                }

                tf = Bg_Equipment.transform.Find("Btn_CutItemForm/Btn_LArrow");
                if (tf != null)
                {
                    Btn_LArrow = tf.GetComponent<UIButton>();
                    if (Btn_LArrow != null)
                    {
                        Btn_LArrow.onClick.Add(new EventDelegate(this, "ShowLeftPart"));
                    }
                }

            }

            //------------------------------------------------------------

            tf = Go_Active.transform.Find("Bg_LeftPart");
            if (tf != null)
            {
                Bg_LeftPart = tf.gameObject;
                tf = Bg_LeftPart.transform.Find("Btn_OpenWholeForm");
                if (tf != null)
                {
                    Btn_LPOpenWholeUI = tf.GetComponent<UIButton>();
                    if (Btn_LPOpenWholeUI != null)
                    {
                        Btn_LPOpenWholeUI.onClick.Add(new EventDelegate(this, "ShowAllPart"));
                    }
                }

                tf = Bg_LeftPart.transform.Find("Btn_Close1");
                if (tf != null)
                {
                    Btn_Close3 = tf.GetComponent<UIButton>();
                    if (Btn_Close3 != null)
                    {
                        Btn_Close3.onClick.Add(new EventDelegate(this, "Disappear"));
                    }
                }

                tf = Bg_LeftPart.transform.Find("Btn_Close2");
                if (tf != null)
                {
                    Btn_Close4 = tf.GetComponent<UIButton>();
                    if (Btn_Close4 != null)
                    {
                        Btn_Close4.onClick.Add(new EventDelegate(this, "Disappear"));
                    }
                }
            }

            //------------------------------------------------------------

            tf = Go_Active.transform.Find("Bg_RightPart");
            if (tf != null)
            {
                Bg_RightPart = tf.gameObject;

                tf = Bg_RightPart.transform.Find("Btn_OpenWholeForm");
                if (tf != null)
                {
                    Btn_RPOpenWholeUI = tf.GetComponent<UIButton>();
                    if (Btn_RPOpenWholeUI != null)
                    {
                        Btn_RPOpenWholeUI.onClick.Add(new EventDelegate(this, "ShowAllPart"));
                    }
                }

                tf = Bg_RightPart.transform.Find("Btn_Close1");
                if (tf != null)
                {
                    Btn_Close1 = tf.GetComponent<UIButton>();
                    if (Btn_Close1 != null)
                    {
                        Btn_Close1.onClick.Add(new EventDelegate(this, "Disappear"));
                    }
                }

                tf = Bg_RightPart.transform.Find("Btn_Close2");
                if (tf != null)
                {
                    Btn_Close2 = tf.GetComponent<UIButton>();
                    if (Btn_Close2 != null)
                    {
                        Btn_Close2.onClick.Add(new EventDelegate(this, "Disappear"));
                    }
                }
            }

            //----------------------------------------------

            tf = StateStufs.transform.Find("Equipments");
            if (tf != null)
            {
                go_Equipments = tf.gameObject;

                tf = go_Equipments.transform.Find("Head");
                if (tf != null)
                {
                    SetEquipGrid(tf, (int)CTCY_EquipImage.E_ImageBodyType.E_ImgHead);
                }

                tf = go_Equipments.transform.Find("Arm");
                if (tf != null)
                {
                    SetEquipGrid(tf, (int)CTCY_EquipImage.E_ImageBodyType.E_ImgUpper);
                }
                    
                tf = go_Equipments.transform.Find("Body");
                if (tf != null)
                {
                    SetEquipGrid(tf, (int)CTCY_EquipImage.E_ImageBodyType.E_ImgBody);
                }

                tf = go_Equipments.transform.Find("Shoes");
                if (tf != null)
                {
                    SetEquipGrid(tf, (int)CTCY_EquipImage.E_ImageBodyType.E_ImgShoe);
                }

                tf = go_Equipments.transform.Find("Special");
                if (tf != null)
                {
                    SetEquipGrid(tf, (int)CTCY_EquipImage.E_ImageBodyType.E_ImgFace);
                }

                tf = go_Equipments.transform.Find("Hand");
                if (tf != null)
                {
                    SetEquipGrid(tf, (int)CTCY_EquipImage.E_ImageBodyType.E_ImgLeftHand);
                }
            }

            // Builds the item grid under Go_Active and runs FirstGridInitDelg. The other methods
            // in this class treat the grid as slots 1 to 50, so the 10 and 5 passed here must keep
            // producing that many slots.
            DoCreateGrids(Go_Active
                , this.FirstGridInitDelg
                , E_FormType.Equip
                , E_Itemkind.Body
                , 0, 0
                , 10, 5
                , false
                , toBeRendered: true
                );

            // The player model must exist before the follower model, because TryLoadFNpcRole
            // parents the follower under Role's parent. Hot slots need the linked Go_Active.
            TryLoadRole();
            TryLoadFNpcRole();
            CreateHotGrids();
        }

        #endregion

        #region 快捷鍵表格生成

        /// <summary>
        /// Turns the single "HotArea/HotKeyGrid" template into six hot-key slots. Slot 1 reuses the
        /// template, and slots 2 to 6 are clones added under the same parent after the template's
        /// triggers were set up. Each handler identifies its slot by parsing the GameObject name
        /// through GetHotIndex, which is why every slot is renamed with C_HotGridsNameHead plus its
        /// number.
        /// </summary>
        public void CreateHotGrids()
        {
            UnityEngine.GameObject HotFormObj;

            Transform tf = Go_Active.transform.Find("HotArea/HotKeyGrid");
            if (tf != null)
            {
                GameObject oTemp = tf.gameObject;

                UIPanel childPanel;

                UIEventTrigger uiet = oTemp.GetComponent<UIEventTrigger>();
                if (uiet == null)
                {
                    // Adds a trigger when the template has none, so the drag and click delegates
                    // below always have a component to attach to.
                    uiet = oTemp.AddComponent<UIEventTrigger>();
                }

                EventDelegate ed = new EventDelegate(this, "onHotDragEnd");
                ed.parameters[0] = new EventDelegate.Parameter(tf.gameObject, "gameObject");
                uiet.onDragEnd.Add(ed);

                ed = new EventDelegate(this, "onHotDragStart");
                ed.parameters[0] = new EventDelegate.Parameter(tf.gameObject, "gameObject");
                uiet.onDragStart.Add(ed);

                ed = new EventDelegate(this, "onHotClick");
                ed.parameters[0] = new EventDelegate.Parameter(tf.gameObject, "gameObject");
                uiet.onClick.Add(ed);

                for (int i = 1; i <= 6; i++)
                {
                    if (i == 1)
                    {
                        HotFormObj = oTemp;
                    }
                    else
                    {
                        HotFormObj = NGUITools.AddChild(oTemp.transform.parent.gameObject, oTemp);
                    }

                    // Removes only the UIPanel component from the "PicPanel" child, not the child
                    // itself, so the icon sprite stays in place.
                    childPanel = g_Func.GetChildComponent<UIPanel>(HotFormObj, "PicPanel");
                    if (childPanel != null)
                    {
                        GameObject.Destroy(childPanel);
                    }

                    // Slot i goes at C_FirstHotPosX + C_HotGap * (i - 1); for example, i = 3 gives
                    // -44 + 112 = 68 on x.
                    HotFormObj.transform.localPosition = new Vector3(C_FirstHotPosX + (C_HotGap * (i - 1)), C_FirstHotPosY, 0);
                    HotFormObj.name = C_HotGridsNameHead + i.ToString();

                    // Creates or reuses HotKeyImg[i] through the ref parameter as a HotKey-kind
                    // image, and then tells its drag control which slot and form it belongs to.
                    CTCY_EquipImage.HandleCreate(ref HotKeyImg[i], E_FormType.Equip, HotFormObj
                        , i
                        , E_Itemkind.HotKey
                        , true
                        , true
                    );

                    HotKeyImg[i].CtrlDragDrop.SetItemInfo(i, HotKeyImg[i], E_FormType.Equip);

                    tf = HotFormObj.transform.Find("Select");
                    if (tf != null)
                    {
                        UISprite Select_sprite = tf.GetComponent<UISprite>();
                        if (Select_sprite != null)
                        {
                            // Selection frames start hidden; SetCurHotGrid shows one, and
                            // ResetHotGridInfo hides them.
                            SelectedSprits[i] = Select_sprite;
                            g_Func.SetGOActive(SelectedSprits[i].gameObject, false);
                        }
                    }

                    tf = HotFormObj.transform.Find("PicPanel/Pic");
                    if (tf != null)
                    {
                        UISprite uiSpr = tf.GetComponent<UISprite>();
                        if (uiSpr != null)
                        {
                            HotSprits[i] = uiSpr;
                        }
                    }
                }

            }

            // Hot-key icons are drawn for the fighter index while fighting, and for the skill
            // form's current character otherwise. The same choice is made again in TriggerAppear.
            if (WL.IsFighting)
            {
                UIHandle.UI_HotKeyForm.ShowHotImg(UIHandle.UI_HotKeyForm.iTempFightFIndex);
            }
            else
            {
                UIHandle.UI_HotKeyForm.ShowHotImg(UIHandle.UI_SkillForm.NowHumIdx);
            }
        }

        #endregion

        #region 開關

        public bool IsVisible()
        {
            return Visible;
        }

        /// <summary>
        /// 顯示遊戲物件處理
        /// </summary>
        public override void OnShowStateChange()
        {
            UpdateItemImage();

            TryLoadRole();
            TryLoadFNpcRole();
            SetItemFormContents(false);

            g_Func.SetGOActive(Go_Active, Visible);
        }

        /// <summary>
        /// Does nothing unless the form is shown. Closing the large point panel first cancels any
        /// pending increments, which restores AttrPot. The order after that matters: equipment
        /// highlights are cleared while still visible, the red hint is cleared only when the form
        /// is visible, and only then do the base close, popup hide, hot-slot deselect, item
        /// deselect and reset to the player view run.
        /// </summary>
        public override void Disappear()
        {
            if (!m_oShow)
            {
                return;
            }

            this.CloseBigPointUI();

            this.CloseEquipmentUIDo();

            if (Visible && RedHintShow)
            {
                RedHintShow = false;
            }

            base.Disappear();

            if (CMainForm.Instance != null)
            {
                CMainForm.Instance.ShowPopItemInfo(false);
            }

            ResetHotGridInfo(m_byCurSelectHotGrid);
            SetUseNoZero();
            SetCurrentHum(0);
        }

        /// <summary>
        /// 開啟遊戲物件處理
        /// </summary>
        public override void TriggerAppear()
        {
            // No opening during the two server-controlled war types; the form simply does not
            // appear.
            if (CFightManager.FFWarType == E_FWSType.FWS_SerWorldPK || CFightManager.FFWarType == E_FWSType.FWS_SerPKFakePlayer)
            {//伺服器指示戰鬥中不得開啟UI
                return;
            }

            byte byID_Idx = 0;
            ushort wMyID = 0;

            //進入物品介面 , 若是戰鬥中操作玩家 戰鬥中介面是顯示怪物 
            //為了方便操作,直接設定換到第一個視角 ( 玩家 )

            for (int i = 1; i <= 5; i++)
            {
                m_AbilityUpValAry[i] = 0;
            }

            Cplayer player = WL.GameManager.HumManage.GetInGamePlayer();
            if (player != null)
            {
                // Outside a fight, or as a guest, the view returns to the player. In a fight, the
                // active fighter's ID is looked up among the followers and that follower's
                // PosOrder is viewed; if no follower matches, the player is viewed.
                if (player.War_Style == E_WarType.War_None || player.War_Style == E_WarType.War_Guest)
                {
                    SetCurrentHum(0); //若玩家未戰鬥,因每場戰鬥視角都不同,直接設定回主角視角
                }
                else
                {
                    wMyID = CFightUI.Instance.GetFighterID();
                    byID_Idx = player.FindIDFollowNPC(wMyID);
                    if (byID_Idx > 0)
                    {
                        SetCurrentHum(player.Npc[byID_Idx].PosOrder);
                    }
                    else
                    {
                        SetCurrentHum(0);
                    }
                }
            }

            // Runs after SetCurrentHum so the base opening sees the chosen character. The position
            // and hot icons are then refreshed, and the selected item is cleared.
            base.TriggerAppear();

            if (FShowObj)
            {
                Form_Item.transform.localPosition = new Vector3(0,0,400);
            }

            if (WL.IsFighting)
            { 
                UIHandle.UI_HotKeyForm.ShowHotImg(UIHandle.UI_HotKeyForm.iTempFightFIndex);
            }
            else
            {
                UIHandle.UI_HotKeyForm.ShowHotImg(UIHandle.UI_SkillForm.NowHumIdx);
            }

            SetUseNoZero();
        }

        #endregion

        #region 物品欄各項操作與刷新

        /// <summary>
        /// Switches the viewed character and redraws, including the grid. The argument is truncated
        /// to a byte. A nonzero value is looked up with FindOrderFNpc; a result of 0 means no
        /// follower holds that order, and the view falls back to the player. For example, iNo 2
        /// with a follower at order 2 in Npc[3] sets FocusHum to Npc[3].
        /// </summary>
        public void SetCurrentHum(int iNo)
        {
            Cplayer player = WL.GameManager.HumManage.GetInGamePlayer();
            if (!player)
            {
                return;
            }

            currentPlayer = (byte)iNo;

            if (currentPlayer == 0)
            {
                bUseFocusHum = false;
                FocusHum = null;
            }
            else if (currentPlayer > 0)
            {
                int iID_Idx = player.FindOrderFNpc(currentPlayer);
                if (iID_Idx != 0)
                {
                    bUseFocusHum = true;
                    FocusHum = player.Npc[iID_Idx];

                }
                else
                {
                    bUseFocusHum = false;
                    currentPlayer = 0;
                    FocusHum = null;
                }
            }
            SetItemFormContents(true);
        }
        
        /// <summary>
        /// Shows or hides the checkbox tick by setting the background alpha to 1 or 0, keeping its
        /// RGB. Ignored while the form is hidden.
        /// </summary>
        public void SetQuantCheckBox(bool bChecked)
        {
            if (!m_oShow)
            {
                return;
            }

            Color temp = CheckBg.color;
            if (bChecked)
            {
                temp.a = 1f;
                CheckBg.color = temp;
            }
            else
            {
                temp.a = 0f;
                CheckBg.color = temp;
            }
        }

        #endregion
       
        #region 人物屬性與裝備表格 常用函數集

        /// <summary>
        /// Creates the equipment icon for slot EquipStyle on the given grid object. It joins it to
        /// toggle group 101, shared with the item grid, and gives its panel depth FGoActiveDepth +
        /// 2 so it draws over the model. It binds click to onClickEquipItem and drag start to
        /// onEpItemDragStart, while drag end shares onDragEnd with the item grid so every drop
        /// refreshes the same way.
        /// </summary>
        private void SetEquipGrid(Transform tf, int EquipStyle)
        {
            CTCY_EquipImage.HandleCreate(ref BodyEquipImg[EquipStyle], E_FormType.Equip, tf.gameObject, EquipStyle
                    , E_Itemkind.Equip
                    , false
                    , true
                    );

            if (BodyEquipImg[EquipStyle].CtrlDragDrop != null)
            {
                BodyEquipImg[EquipStyle].CtrlDragDrop.SetItemInfo(EquipStyle, BodyEquipImg[EquipStyle], E_FormType.Equip);

                BodyEquipImg[EquipStyle].GroupedToggle.group = 101;
                BodyEquipImg[EquipStyle].AddToggleChangeFunc(this, "OffCallClosePopInfo", true);
            }

            UIPanel prepanel = tf.GetComponent<UIPanel>();
            if (prepanel == null)
            {
                prepanel = tf.gameObject.AddComponent<UIPanel>();
            }

            prepanel.depth = this.FGoActiveDepth + 2;

            UIEventTrigger et = tf.GetComponent<UIEventTrigger>();
            if (et != null)
            {
                EventDelegate ed = new EventDelegate(this, "onClickEquipItem");
                ed.parameters[0] = new EventDelegate.Parameter(tf.gameObject, "gameObject");
                et.onClick.Add(ed);

                ed = new EventDelegate(this, "onDragEnd");
                ed.parameters[0] = new EventDelegate.Parameter(tf.gameObject, "gameObject");
                et.onDragEnd.Add(ed);

                ed = new EventDelegate(this, "onEpItemDragStart");
                ed.parameters[0] = new EventDelegate.Parameter(tf.gameObject, "gameObject");
                et.onDragStart.Add(ed);
            }

            Transform t1 = tf.Find("selected");
            if (t1 != null)
            {
                BodyEquipImg[EquipStyle].FixSelectedPic(t1.GetComponent<UISprite>());
            }
        }

        /// <summary>
        /// Creates the follower model once; later calls only flag it for a sprite refresh. The
        /// model ID is BodyOffId when that is positive and Sex is 0, otherwise a fixed ID. The
        /// model is placed like the player model, facing direction 5, and starts hidden, because
        /// UpdateRoleFace and UpdateFNPCFace decide which of the two models is visible.
        /// </summary>
        private void TryLoadFNpcRole()
        {
            if (m_FNpcRole)
            {
                m_FNpcRole.IsFreshSpriteAni = true;
                return;
            }

            if (StateStufs == null)
            {
                return;
            }

            string npcFace = "FNpc_";
            ushort npcGID = 0;
            if ((WL.InGamePlayer.BodyOffId > 0) && (WL.InGamePlayer.Sex == 0))
            {
                npcGID = WL.InGamePlayer.BodyOffId;
            }
            else
            {
                npcGID = 11003;
            }

            // Reads Role, which may create the player model first; the follower model is parented
            // under the same object as the player model.
            m_FNpcRole = CNpcAction.GetShowNpc(null, 0, npcGID, Role.transform.parent, false, npcFace, null);

            m_FNpcRole.FollowNpcCheckShow();
            m_FNpcRole.transform.localScale = Vector3.one;

            m_FNpcRole.transform.localPosition = new Vector3(C_RolePosX, C_RolePosY, 0f);
            m_FNpcRole.SetShowDirection((byte)5); //顯示方向朝前
            m_FNpcRole.SetPose(E_Pose.Prepare);

            UIPanel prepanel = m_FNpcRole.gameObject.GetComponent<UIPanel>();
            if (prepanel != null)
            {
                prepanel.depth = this.FGoActiveDepth + 1;
            }

            m_FNpcRole.bUpdateDepth = false;
            m_FNpcRole.SetNameShow(false);
            m_FNpcRole.SetShadowActive(false);
            g_Func.SetGOActive(m_FNpcRole, false);
        }

        /// <summary>
        /// Re-applies the player's sex and hair to the existing model; does nothing if the model
        /// was never created.
        /// </summary>
        public void CancleBodyOffDo()
        {
            if (m_cRole != null)
            {
                m_cRole.SetSex((byte)WL.InGamePlayer.Sex);
                m_cRole.SetHair((byte)WL.InGamePlayer.Sex, WL.InGamePlayer.HeadStyle);
            }
        }

        /// <summary>
        /// 載入角色裝備動畫圖
        /// </summary>
        private void TryLoadRole()
        {
            if (m_cRole)
            {
                m_cRole.IsFreshSpriteAni = true;
                return;
            }

            if (StateStufs == null)
            {
                return;
            }

            Cplayer player = WL.GameManager.HumManage.GetInGamePlayer();

            ushort usModel = 0;

            if (player == null)
            {
                return;
            }

            currentPlayer = 0;

            GameObject roleObj = (GameObject)Instantiate(Resources.Load("Prefabs/Role"));
            if (roleObj != null)
            {
                m_cRole = roleObj.GetComponent<CRoleAction>();
            }

            if (!m_cRole)
            {
                return;
            }

            UIPanel prepanel = roleObj.GetComponent<UIPanel>();
            if (prepanel)
            {
                prepanel.depth = this.FGoActiveDepth + 1;
            }

            roleObj.transform.parent = StateStufs.transform;

            roleObj.transform.localScale = Vector3.one;
            roleObj.transform.localPosition = Vector3.zero;
            m_cRole.MakeSureTweenPosNOTExist();

            m_cRole.SetSex((byte)player.Sex);
            m_cRole.SetHair((byte)player.Sex, player.HeadStyle);
            m_cRole.SetEmotionActive(false);

            // For each slot 1 to 6, Modeling wins when above zero; when it is 0 the item ID is
            // used. For example, Modeling 0 with ID 1200 applies 1200, while Modeling 45 applies
            // 45 whatever the ID.
            for (int i = 1; i <= 6; i++)
            {
                if (player.Equip[i].Modeling > 0)
                {
                    usModel = player.Equip[i].Modeling;
                }
                else if (player.Equip[i].Modeling == 0)
                {
                    usModel = player.Equip[i].ID;
                }
                m_cRole.SetEquip(player.Sex, usModel);
            }

            m_cRole.transform.parent = StateStufs.transform;
            m_cRole.SetPose(E_Pose.Prepare);

            m_cRole.Direction = (byte)5; //主角照相機位置 , 右方
            
            m_cRole.SetMaterialChangeColor(player.PlayerPallet);
            m_cRole.bUpdateDepth = false;

            m_cRole.transform.localPosition = new Vector3(C_RolePosX, C_RolePosY, 0f);
        }

        /// <summary>
        /// Redraws the visible model for the player; skipped while hidden. When BodyOffId is
        /// positive and Sex is 0, the follower model is shown instead and dressed from slot 3
        /// through the item table's picture and color lookups. Otherwise the player model is shown,
        /// cleared with SetEquipShowNone, and re-dressed from slots 1 to 6, so no piece from an
        /// earlier look can linger.
        /// </summary>
        private void UpdateRoleFace()
        {
            ushort usModel = 0;
            Cplayer tPlayer = WL.InGamePlayer;

            if (!Visible)
            {
                return;
            }

            if (tPlayer.BodyOffId > 0 && tPlayer.Sex == 0)
            {
                g_Func.SetGOActive(m_cRole, false);
                g_Func.SetGOActive(FNpc, true);
                if (tPlayer.Equip[3].Modeling > 0)
                {
                    usModel = tPlayer.Equip[3].Modeling;
                }
                else if (tPlayer.Equip[3].Modeling == 0)
                {
                    usModel = tPlayer.Equip[3].ID;
                }

                ushort npcFnpcId = Game.Data.DataMgrs.ItemData.GetFNpcEquipPic(tPlayer.BodyOffId, usModel);
                string color = Game.Data.DataMgrs.ItemData.GetFNpcEquipColor(usModel, tPlayer.BodyOffId);
                FNpc.UpdateFNPCInfo(tPlayer.BodyOffId
                    , npcFnpcId
                    , color
                );
                FNpc.Direction = 5;
                FNpc.SetPose(E_Pose.Prepare);
            }
            else
            {
                g_Func.SetGOActive(m_cRole, true);
                g_Func.SetGOActive(FNpc, false);
                m_cRole.SetEquipShowNone();
                for (int i = 1; i <= 6; i++)
                {
                    if (tPlayer.Equip[i].Modeling > 0)
                    {
                        usModel = tPlayer.Equip[i].Modeling;
                    }
                    else if (tPlayer.Equip[i].Modeling == 0)
                    {
                        usModel = tPlayer.Equip[i].ID;
                    }
                    m_cRole.SetEquip(tPlayer.Sex, usModel);
                }
                m_cRole.Direction = (byte)5; //主角照相機位置 , 右方
                m_cRole.SetPose(E_Pose.Prepare);
            }
        }
        
        /// <summary>
        /// Shows the follower model for FocusHum. It takes slot 3 with the same Modeling-or-ID rule
        /// and asks the item table for that follower's picture and color. Callers must have set
        /// FocusHum first.
        /// </summary>
        private void UpdateFNPCFace()
        {
            ushort usModel = 0;
            if (!Visible)
            {
                return;
            }

            g_Func.SetGOActive(m_cRole, false);
            g_Func.SetGOActive(FNpc, true);

            if (FocusHum.Equips[3].Modeling > 0)
            {
                usModel = FocusHum.Equips[3].Modeling;
            }
            else if (FocusHum.Equips[3].Modeling == 0)
            {
                usModel = FocusHum.Equips[3].ID;
            }
            ushort npcFnpcId = Game.Data.DataMgrs.ItemData.GetFNpcEquipPic((ushort)FocusHum.ID, usModel);
            string color = Game.Data.DataMgrs.ItemData.GetFNpcEquipColor(usModel, (ushort)FocusHum.ID);
            FNpc.UpdateFNPCInfo(FocusHum.ID
                , npcFnpcId
                , color
            );
            FNpc.Direction = 5;
            FNpc.SetPose(E_Pose.Prepare);
        }

        #endregion

        #region 裝備操作相關

        /// <summary>
        /// 玩家點選身上裝備圖示 , 尚未道具可卸下道具.
        /// </summary>
        public void TakeOffEquipment()
        {
            ushort EmptyOfThing;
            Cplayer tPlayer = WL.GameManager.HumManage.GetInGamePlayer();
            if (m_CurSelectedEquipment == null)
            {
                UIHandle.AC_shortMsgForm.showMsg("未選定物品  !! ", 1.2f);
                Debug.Log("未選定物品 idx == 0 !! ");
                return;
            }

            if (m_CurSelectedEquipment.EquipImage.Item_Kind == E_Itemkind.Equip)
            {

                if (!bUseFocusHum)
                {
                    EmptyOfThing = WL.GameManager.ThingManage.FindEmpty(tPlayer.Equip[(int)m_CurSelectedEquipment.EquipImage.Equip_Kind].ID);
                }
                else
                {
                    EmptyOfThing = WL.GameManager.ThingManage.FindEmpty(FocusHum.Equips[(int)m_CurSelectedEquipment.EquipImage.Equip_Kind].ID);
                }

                if (EmptyOfThing != 0) //null可裝備object
                {
                    WL.GameManager.EquipManage.SedUnFitEquip(m_CurSelectedEquipment.EquipImage.Equip_Kind, EmptyOfThing);
                    return;
                }
            }
        }

        /// <summary>
        /// Starts dragging an equipment icon and records it as OriItem for the base drop logic. The
        /// object named after the source plus "(Clone)" gets a panel at depth 40010, well above
        /// this form's depth, so the dragged copy renders over everything.
        /// </summary>
        private void onEpItemDragStart(UnityEngine.GameObject go)
        {
            CustomDragDropItem cDrag = go.GetComponent<CustomDragDropItem>();
            if (cDrag != null)
            {
                cDrag.StartDragging();
                OriItem = cDrag;
            }

            GameObject preObj = UnityEngine.GameObject.Find(go.name + "(Clone)");
            if (preObj != null)
            {
                UIPanel childPanel = preObj.GetComponent<UIPanel>();
                if (childPanel == null)
                {
                    childPanel = preObj.AddComponent<UIPanel>();
                }
                if (childPanel != null)
                {
                    childPanel.depth = 40010;
                }
            }

            cDrag.EnableUIColl();
        }

        /// <summary>
        /// Hot-slot selections are cleared before the base drop runs, and the form is redrawn with
        /// the grid afterwards so the grid and equipment show the moved item.
        /// </summary>
        protected override void onDragEnd(GameObject go, CustomDragDropItem TargetItem = null)
        {
            ResetHotGridInfo();
            base.onDragEnd(go, TargetItem);
            SetItemFormContents();
        }

        //更新並記錄本次快捷鍵狀態
        private void ResetHotGridInfo(int index = 0)
        {
            if (index == 0)
            {
                for (int i = 1; i <= 6; i++)
                {
                    g_Func.SetGOActive(SelectedSprits[i], false);
                }
            }
            else if (index > 0 && index <= 6)
            {
                g_Func.SetGOActive(SelectedSprits[index], false);
            }

            m_byCurSelectHotGrid = 0;
        }

        /// <summary>
        /// Hides the previous frame, shows the new one and stores its index; callers must pass 1 to
        /// 6, because the sprite array has no bounds guard.
        /// </summary>
        private void SetCurHotGrid(int ididxx)
        {
            ResetHotGridInfo(m_byCurSelectHotGrid);

            g_Func.SetGOActive(SelectedSprits[ididxx], true);
            m_byCurSelectHotGrid = (byte)ididxx;
        }

        // 點擊身上道具欄會替換外觀 , and Hint
        private void onClickEquipItem(GameObject go)
        {
            string strGrid = go.name;
            byte byMessageState = 0;
            Cplayer player = WL.GameManager.HumManage.GetInGamePlayer();

            int iIdx = 0;
            CustomDragDropItem cDrag;
            cDrag = go.GetComponent<CustomDragDropItem>();
            m_CurSelectedEquipment = cDrag;
            switch (strGrid)
            {
                case "Head":
                    iIdx = (int)CTCY_EquipImage.E_ImageBodyType.E_ImgHead;
                    break;
                case "Arm":
                    iIdx = (int)CTCY_EquipImage.E_ImageBodyType.E_ImgUpper;
                    break;
                case "Body":
                    iIdx = (int)CTCY_EquipImage.E_ImageBodyType.E_ImgBody;
                    break;
                case "Shoes":
                    iIdx = (int)CTCY_EquipImage.E_ImageBodyType.E_ImgShoe;
                    break;
                case "Special":
                    iIdx = (int)CTCY_EquipImage.E_ImageBodyType.E_ImgFace;
                    break;
                case "Hand":
                    iIdx = (int)CTCY_EquipImage.E_ImageBodyType.E_ImgLeftHand;
                    break;
                default:
                    iIdx = 0;
                    break;
            }

            if (iIdx != 0)
            {
                if (bUseFocusHum)
                {
                    if (FocusHum.Equips[iIdx].ID != 0)
                    {
                        byMessageState = 1;
                    }
                    else
                    {
                        byMessageState = 0;
                    }
                }
                else
                {
                    if (player.Equip[iIdx].ID != 0)
                    {
                        byMessageState = 1;
                    }
                    else
                    {
                        byMessageState = 0;
                    }
                }

                if (byMessageState == 0)
                {
                    CMainForm.Instance.ShowPopItemInfo(false);
                }
                else
                {
                    CMainForm.Instance.ShowPopItemInfo(true, BodyEquipImg[iIdx], E_PopInfoShowkind.Equip);
                }
            }
        }

        #endregion

        /// <summary>
        /// Clears the selected item and equipment and removes the highlight from all 50 grid slots;
        /// ignored while hidden.
        /// </summary>
        public  void CleanUseItemInfo()
        { 
            if (!m_oShow)
            {
                return;
            }

            SetUseNoZero();
            m_CurSelectedEquipment = null;

            for (int i = 1; i <= 50; i++)
            {
                ItemImage[i].DoSwitchSelectionShow(false);
            }
        }

        /// <summary>
        /// 主要加入懶人包使用.
        /// </summary>
        /// <param name="go_itemGridIdx"></param>
        public void SetUseItemInfo(UnityEngine.GameObject go_itemGridIdx)
        {
            if (!m_oShow)
            {
                return;
            }

            if (UICamera.activeTouches.Count > 1)
            {
                return;
            }

            string strGrid = go_itemGridIdx.name;
            int No;

            bool bOn = (UIHandle.UI_AutoPlayForm != null && UIHandle.UI_AutoPlayForm.GetFormVisible() && UIHandle.UI_AutoPlayForm.GetSelectFormVisible());

            bool bSuccess = int.TryParse(strGrid, out No);
            if (!bSuccess)
            {
                if (WL.IsDebug)
                {
                    WL.DebugLog.AddLog("無效索引值");
                }
                return;
            }

            if (bOn)
            {//懶人包選擇物品
                byte idx = (byte)No;
                if (UIHandle.UI_AutoPlayForm.SetSelectFormSkillPic(E_IDKind.Item, (ushort)ItemImage[idx].ID))
                {
                    Disappear();
                    return;
                }
            }
            else
            {

                if (DataMgrs.ItemData.IsCamp(ItemImage[No].ID))
                {
                    if ((WL.InGamePlayer.CampSceneNum != 0 || WL.InGamePlayer.CampItemId != 0))
                    {
                        CMainForm.Instance.ChangeUseBtnSprToRecover(true);
                    }
                    else
                    {
                        CMainForm.Instance.ChangeUseBtnSprToRecover(false);
                    }
                }
                else if (CTrafficManage.instance.CheckCurrentUsing(WL.InGamePlayer.ID, WL.InGamePlayer.Thing[No].ID, (byte)No))
                {
                    CMainForm.Instance.ChangeUseBtnSprToRecover(true);
                }
                else
                {
                    CMainForm.Instance.ChangeUseBtnSprToRecover(false);
                }

                // The last argument is true for slots 1 to 25 and false for 26 to 50.
                CMainForm.Instance.ShowPopItemInfo(true, ItemImage[No], E_PopInfoShowkind.Body, No <= 25);
            }
            m_byUseNo = (byte)No;
            ItemImage[No].DoSwitchSelectionShow(true);
        }

        
        /// <summary>
        /// 設置快捷鍵資料
        /// </summary>
        public void SetItemHotKey()
        {
            if (m_byUseNo > 0)
            {
                if (m_byCurSelectHotGrid < 1 || m_byCurSelectHotGrid > 6)
                {
                    byte temp = UIHandle.UI_HotKeyForm.GetEmptyHotKeyIndex();
                    if (temp > 0 && m_byUseNo > 0)
                    {
                        //條件式設定快捷鍵
                        m_byCurSelectHotGrid = temp;
                    }
                    else if (m_byUseNo > 0 && temp == 0)
                    {
                        UIHandle.AC_shortMsgForm.showMsg("請先選擇要設置的快捷欄位", 1.5f);
                        Debug.Log("請先選擇要設置的快捷欄位");
                        return;
                    }
                }
            }

            if (UIHandle.UI_HotKeyForm)
            {
                bool bSuccess = UIHandle.UI_HotKeyForm.SetHotKey(E_HotKeyKind.HotKey_Item, ItemImage[m_byUseNo].ID, m_byCurSelectHotGrid);
                if (bSuccess)
                {
                    CMainForm.Instance.ShowPopItemInfo(false);
                    SetUseNoZero();
                    ResetHotGridInfo(m_byCurSelectHotGrid);
                }
            }
        }

        /// <summary>
        /// The selected item takes priority and is thrown through SedThrowThing with 1. Only when
        /// no item is selected does a selected hot slot get cleared. With neither selected, a
        /// message is shown.
        /// </summary>
        public void B4DeleteItemCheck()
        {
            if (m_byUseNo == 0 && m_byCurSelectHotGrid == 0)
            {
                UIHandle.AC_shortMsgForm.showMsg(" 未選定物品或指定快捷 !! ", 1.5f);
                Debug.Log("未選定物品或指定快捷 idx == 0 !! ");
                return;
            }

            if (m_byUseNo > 0)
            {
                WL.GameManager.ThingManage.SedThrowThing(m_byUseNo,
                   (byte)1);

                return;
            }
            else if (m_byUseNo == 0 && m_byCurSelectHotGrid > 0 && m_byCurSelectHotGrid <= 6)
            {
                if (UIHandle.UI_HotKeyForm != null)
                {
                    ClearHotKey(m_byCurSelectHotGrid);
                    return;
                }
            } 
        }

        /// <summary>
        /// 清除快捷道具設定
        /// </summary>
        /// <param name="byHotGridIdx"></param>
        private void ClearHotKey(byte byHotGridIdx)
        {
            UIHandle.UI_HotKeyForm.ClearHotKey(byHotGridIdx, (byte)E_HotKeyKind.HotKey_Item); //#2 通知主介面快捷 鍵更新
            UIHandle.UI_HotKeyForm.SendSetHotkey(0, 0, byHotGridIdx, (byte)E_HotKeyKind.HotKey_Item); //#1 3 設置到伺服器端
            ResetHotGridInfo(byHotGridIdx);
        }

        public  void SetUseNoZero()
        {
            m_byUseNo = 0;
        }

        /// <summary>
        /// Writes "潛能 n" with n in plain decimal, for example 3 becomes "潛能 3".
        /// </summary>
        private void SetPotentialLv(byte byPotentialLv)
        { 
            g_Func.SetLabelShow(Label_PotentialLv, string.Format("潛能 {0:D}", byPotentialLv));
        }

        /// <summary>
        /// 開啟潛能 介面
        /// </summary>
        private void DoOpenPotenialForm()
        { 
            byte byWhoPotential = currentPlayer;
            this.Disappear();
            Cplayer mPlayer = WL.InGamePlayer;
            if (mPlayer != null && UIHandle.PotentialEnergyForm != null)
            {
                byte byThingGridIdx = WL.GameManager.ThingManage.FindIDX(34269, false);
                if (byThingGridIdx == 0)
                {
                    byThingGridIdx = WL.GameManager.ThingManage.FindIDX(34289, false);
                }
                if (byThingGridIdx == 0)
                {
                    byThingGridIdx = WL.GameManager.ThingManage.FindIDX(34350, false);
                }

                if (byThingGridIdx > 0)
                {
                    WL.GameManager.PotentialEnergyManager.mbyThingGridIdx = byThingGridIdx;
                    WL.GameManager.PotentialEnergyManager.mwItemID = mPlayer.Thing[byThingGridIdx].ID;
                    WL.GameManager.PotentialEnergyManager.mwQuant = mPlayer.Thing[byThingGridIdx].Quant;
                }

                UIHandle.PotentialEnergyForm.miWhoPotential = byWhoPotential;
                UIHandle.PotentialEnergyForm.Appear();
            }
        }

        /// <summary>
        /// Central item-use dispatcher. No 0 means "use the selected slot", and byFnpcIndex 99
        /// means "target the viewed character". A first block handles fixed special IDs and item
        /// categories, each returning. The shared lock and idle checks then run again, and a second
        /// else-if chain picks one action by item kind. Only paths that reach the end clear the
        /// selection and reset the hot-key state.
        /// </summary>
        public void UseItem(int No = 0, byte byFnpcIndex = 99)
        {
            if (No == 0)
            {
                No = m_byUseNo;
                if (m_byUseNo == 0)
                {
                    UIHandle.AC_shortMsgForm.showMsg("未選定物品  !! ", 1.2f);
                    Debug.Log("未選定物品 idx == 0 !! ");
                    return;
                }
            }

            Cplayer player = WL.GameManager.HumManage.GetInGamePlayer();

            // A fixed non-equipment ID is ignored here outright.
            if (DataMgrs.ItemData.IsEquipItemId(player.Thing[No].ID) == false)
            {
                if (player.Thing[No].ID == 34017)
                {
                    return;
                }
            }

            if (Game.Logic.Flags.AutoPlay.IsWorking && Game.Logic.Flags.AutoPlay.IsAutoFight && WL.IsFighting)
            {
                UIHandle.AC_shortMsgForm.showMsg("自動戰鬥控管中，無法執行操作", 2f);
                return;
            }

            // This warning does not stop the use; execution continues to the lock checks.
            if (WL.IsFighting && CFightManager.PlayerWarType != E_WarType.War_Guest && currentPlayer != FightInfoPlayer)
            {
                UIHandle.AC_shortMsgForm.showMsg("請選擇目前操縱的角色", 2f);
            }

            // A nonzero client lock result stops use silently; a busy item stops it with a
            // message.
            if (WL.GameManager.ThingManage.IsClientLockCheck(No, true) != 0)
            {
                return;
            }

            if (!WL.GameManager.ThingManage.ThingIsIdle(No))
            {
                UIHandle.AC_shortMsgForm.showMsg("物品鎖定中,無法執行操作" , 2f);
                return;
            }

            if (player.Thing[No].ID != 0)
            {
                if (player.Thing[No].ID == 34021) // 長老長杖
                {
                    WL.GameManager.ThingManage.UseIdx = (byte)No;
                    return;
                }

                // Both branches return, so this item is never sent from here; outside a fight only
                // the message appears.
                if (player.Thing[No].ID == 34165) //回城撞球
                {
                    if (!WL.IsFighting)
                    {
                        UIHandle.AC_shortMsgForm.showMsg("戰鬥中才可以使用", 2f);
                        return;
                    }
                    return;
                }

                // Outside a fight it shows a message. In a fight, a scene with LimitType bit 4 set
                // blocks it, and otherwise it falls through to the generic chain below.
                if (player.Thing[No].ID == 34166) //逃脫撞球
                {
                    if (!WL.IsFighting)
                    {
                        UIHandle.AC_shortMsgForm.showMsg("戰鬥中才可以使用", 2f);
                        return;
                    }

                    COneSceneData sceneData2;
                    DataMgrs.SceneData.FindOne(player.SceneNum, out sceneData2);
                    if ((sceneData2.LimitType & 4) != 0)
                    {
                        return;
                    }
                }

                // Needs to be out of a fight with something being made. The slot is sent as a
                // single byte in message 23/108.
                if (player.Thing[No].ID == 34168) //撫平結構疲勞
                {
                    if (WL.IsFighting)
                    {
                        UIHandle.AC_shortMsgForm.showMsg("戰鬥中才可以使用", 1.2f);
                        return;
                    }

                    if (player.MakingThingIdx == 0)
                    {
                        UIHandle.AC_shortMsgForm.showMsg("無製作中的物品，無法使用", 2f);
                        return;
                    }

                    WL.GameManager.FConnect.SedMessage(23, 108, CBaseConnect.ByteToChar((byte)No));
                    return;
                }

                if (player.Thing[No].ID == 34180) // 停止升級
                {

                    if (WL.IsFighting)
                    {
                        UIHandle.AC_shortMsgForm.showMsg("戰鬥中無法使用", 1.2f);
                        return;
                    }

                    // When the stop-experience effect is already active, the press is ignored;
                    // otherwise the slot is recorded on the player.
                    if (player.IsUseStopExp)
                    {
                        return;
                    }

                    player.UseStopExp = (byte)No;
                    return;
                }

                if (player.Thing[No].ID == 34196) //簽到卡
                {
                    if (WL.IsFighting)
                    {
                        UIHandle.AC_shortMsgForm.showMsg("戰鬥中才可以使用", 2f);
                        return;
                    }

                    if (player.MarryId == 0U)
                    {
                        UIHandle.AC_shortMsgForm.showMsg("未婚不可使用", 2f);
                        return;
                    }

                    player.UseSigin = (byte)No;

                    return;
                }

                if (player.Thing[No].ID == 34233) //Lv100強化升級書
                {
                    if (WL.IsFighting)
                    {
                        UIHandle.AC_shortMsgForm.showMsg("戰鬥中不可使用", 2f);
                        return;
                    }
                    return;
                }

                if (player.Thing[No].ID == 34325) //Lv100自動強化升級書
                {
                    if (WL.IsFighting)
                    {
                        UIHandle.AC_shortMsgForm.showMsg("戰鬥中不可使用", 2f);
                        return;
                    }
                    return;
                }

                // Equipment on a follower is only fitted when its CanGrow is None; for the player
                // it is always fitted. Either way the method returns here.
                if (DataMgrs.ItemData.IsEquipItemId(player.Thing[No].ID)) //裝備與武器類
                {
                    if (bUseFocusHum)
                    {
                        if (FocusHum.CanGrow == E_FollowNpcType.None) //非善變NPC才可裝備
                        {
                            WL.GameManager.EquipManage.SedFitEquip(No);
                        }

                    }
                    else
                    {
                        WL.GameManager.EquipManage.SedFitEquip(No);
                    }
                    return;
                }


                // Usable only in a fight and not as a guest; the slot is recorded in
                // UseEmergencyNo instead of being sent here.
                if (player.Thing[No].ID == 34164) //回城卷
                {
                    if (!WL.IsFighting || CFightManager.PlayerWarType == E_WarType.War_Guest)
                    {
                        UIHandle.AC_shortMsgForm.showMsg("此物品只能在戰鬥中使用", 2f);
                        return;
                    }
                    player.UseEmergencyNo = (byte)No;

                    return;
                }

                if (DataMgrs.ItemData.EnhanceToolKind(player.Thing[No].ID) != 0)
                {
                    WL.GameManager.ThingManage.UseConfuseStone((byte)No);
                    return;
                }
                if (DataMgrs.ItemData.IsKungDoll(player.Thing[No].ID))
                {
                    WL.GameManager.HangingNetManager.C_GSSendUseWoodManItem((byte)No);
                    return;
                }

                // Closes this form before opening the shop in exchange mode 6; per the existing
                // note, the use request follows when the player closes that form.
                if (player.Thing[No].ID == 30101) //愛心精靈盒
                {
                    Disappear();
                    if (UIHandle.UI_ShopForm != null)
                    {
                        UIHandle.UI_ShopForm.ExchangeToShop = 6;
                        UIHandle.UI_ShopForm.TriggerAppear();
                    }
                    return; //拋出npc欄後 , 玩家關閉時會主動發使用物品式道具
                }

                if (DataMgrs.ItemData.IsDesign_Drawings(player.Thing[No].ID))
                {
                    this.OpenTrafficDesignDrawingForm(player.Thing[No].ID);
                    return;
                }

                if (DataMgrs.ItemData.IsMagicSpar(player.Thing[No].ID))
                {
                    OpenCompoundForm(No);
                    return;
                }

                if (DataMgrs.ItemData.IsFishingTool(player.Thing[No].ID) != 0)
                {
                    DoFishingProcess(No);
                    return;
                }
            }

            if (WL.IsDebug && WL.GameManager.isShowUseItem)
            {
                WL.DebugLog.AddLog(DataMgrs.ItemData.GetName(player.Thing[No].ID));
            }

            if (WL.IsDebug && WL.GameManager.isShowUseItem)
            {
                WL.DebugLog.AddLog("Base.UseITem  no : " + No.ToString());
            }



            int iBindCheck;
            bool bSuccess;
            byte byStatu = 0;
            // Reset before the chain so containers that need no key send 0 as their second byte.
            UIHandle.UI_ItemForm.NeedItemNo = 0;

            if (WL.GameManager.ThingManage.IsClientLockCheck(No, true) != 0)
            {
                return;
            }

            if (!WL.GameManager.ThingManage.ThingIsIdle(No))
            {
                UIHandle.AC_shortMsgForm.showMsg("物品鎖定中,無法執行操作", 2f);
                return;
            }

            // Stall, stall-utensil and vendor items are excluded from every action below; such a
            // use falls straight through to the final cleanup.
            if (!ItemImage[No].isStallUtensil && !ItemImage[No].isStallInHome && player != null && player.Thing[No].ID != 0
                && !player.Thing[No].isVender && !player.Thing[No].isStallUtensil
                )
            {
                COneItemData item = DataMgrs.ItemData.GetOneItem(player.Thing[No].ID);
                // Items with FitType 0 that are neither fishing nor auto tools are only allowed as
                // home or component items. Inside one's own house, stickers go out as 62/10 and
                // wallpapers as 62/11. In any other case the player is told to drop the item into
                // the house, and the owner gets the furniture view. This path does not return, so
                // the chain below still runs.
                if (item.FitType == 0 && DataMgrs.ItemData.IsFishingTool(player.Thing[No].ID) == 0 && (DataMgrs.ItemData.IsAutoTool(player.Thing[No].ID) == false))
                {
                    if (DataMgrs.ItemData.IsHomeKind(player.Thing[No].ID) || DataMgrs.ItemData.IsComponent(player.Thing[No].ID))
                    {
                        if (gGameRuleFunc.IsFurSysSceneNum(player.SceneNum))
                        {
                            if (CUtensilManage.Instance.OwnerId != player.ID)
                            {
                                UIHandle.AC_shortMsgForm.showMsg("不在自己家裡，不能執行此功能", 2f);
                                return;
                            }

                            if (DataMgrs.ItemData.IsSrickItem(player.Thing[No].ID))
                            {
                                WL.GameManager.FConnect.SedMessage(62, 10, CBaseConnect.ByteToChar((byte)No));
                                return;
                            }
                            else if (DataMgrs.ItemData.IsWallpaperItem(player.Thing[No].ID))
                            {
                                WL.GameManager.FConnect.SedMessage(62, 11, CBaseConnect.ByteToChar((byte)No));
                                return;
                            }
                        }

                        UIHandle.AC_shortMsgForm.showMsg("此物品請拖放到住宅中使用", 2f);
                        if (CUtensilManage.Instance.isOwner())
                        {
                            UIHandle.UI_ItemForm.Disappear();
                            CHouseForm.Instance.OpenOwnFur(null);
                        }
                    }
                    else
                    {
                        UIHandle.AC_shortMsgForm.showMsg("此物品不可使用", 2f);
                        return;
                    }
                }
                // Restrict bit 0x100 blocks use during a fight.
                if (WL.IsFighting && (item.Restrict & 0x100) != 0)
                {
                    UIHandle.AC_shortMsgForm.showMsg("戰鬥中無法使用", 1f);
                    return;
                }

                if (DataMgrs.ItemData.IsEquipItemId(player.Thing[No].ID))
                {
                    WL.GameManager.EquipManage.SedFitEquip(No);
                }
                else if (DataMgrs.ItemData.IsTrafficTool(player.Thing[No].ID)) //交通工具類
                {
                    if (WL.InGamePlayer.IsChangeStus == 1)
                    {
                        UIHandle.AC_shortMsgForm.showMsg("變身不可使用交通工具", 1f);
                        return;
                    }
                    // The form closes only when CheckAndUseThingTraffic reports success.
                    if (CTrafficManage.CheckAndUseThingTraffic((byte)No))
                    {
                        UIHandle.UI_ItemForm.Disappear();
                    }
                    return;
                }
                else if (DataMgrs.ItemData.IsEggItem(player.Thing[No].ID) == 1)
                {
                    WL.GameManager.FConnect.SedMessage(62, 34, CBaseConnect.ByteToChar((byte)No));
                }
                else if (player.Thing[No].ID == 34078) //聖誕禮物盒
                {
                    bSuccess = false;
                    for (int i = 1; i <= 50; i++)
                    {
                        if (ItemGrid.ItemInfoAry[i].Id == 0)
                        {
                            bSuccess = true;
                            break;
                        }
                    }

                    if (!bSuccess)
                    {
                        UIHandle.AC_shortMsgForm.showMsg("最少要空出一格物品欄才可以使用", 2f);
                        return;
                    }

                    WL.GameManager.FConnect.SedMessage(23, 74, CBaseConnect.ByteToChar((byte)No));
                }
                else if (player.Thing[No].ID == 34080 || player.Thing[No].ID == 34082 || player.Thing[No].ID == 34118 || player.Thing[No].ID == 34127 || player.Thing[No].ID == 34162 ||
                    player.Thing[No].ID == 34141 || player.Thing[No].ID == 34142 || player.Thing[No].ID == 34149 || player.Thing[No].ID == 34150 || player.Thing[No].ID == 34151 ||
                    player.Thing[No].ID == 34016 || player.Thing[No].ID == 34020 || player.Thing[No].ID == 34015 ||
                    player.Thing[No].ID == 34159 || player.Thing[No].ID == 34025 || player.Thing[No].ID == 34030 || player.Thing[No].ID == 34023 ||
                    player.Thing[No].ID == 34174 || player.Thing[No].ID == 34172 || player.Thing[No].ID == 34171 ||
                    player.Thing[No].ID == 34178 || player.Thing[No].ID == 34193 || player.Thing[No].ID == 34192 || player.Thing[No].ID == 34199 || player.Thing[No].ID == 34197 ||
                    player.Thing[No].ID == 30256 || player.Thing[No].ID == 34229 || player.Thing[No].ID == 34201 ||
                    player.Thing[No].ID == 30265 || player.Thing[No].ID == 34234 ||
                    player.Thing[No].ID == 34241 || player.Thing[No].ID == 34242 || 
                    player.Thing[No].ID == 34248 || player.Thing[No].ID == 34252 ||
                    player.Thing[No].ID == 34257 || player.Thing[No].ID == 34260 ||
                    player.Thing[No].ID == 34262 || player.Thing[No].ID == 34266 || player.Thing[No].ID == 34268) //想開啟需要其他物品道具
                {
                    // Only this ID needs a second item. FindGoldenKey supplies its slot, and 0
                    // means none was found.
                    if (player.Thing[No].ID == 34268)
                    {
                        UIHandle.UI_ItemForm.NeedItemNo = WL.GameManager.ThingManage.FindGoldenKey();
                        if (UIHandle.UI_ItemForm.NeedItemNo == 0)
                        {
                            UIHandle.AC_shortMsgForm.showMsg("需要紫金鑰匙才能開啟", 2f);
                            return;
                        }
                    }


                    bSuccess = false;
                    for (int i = 1; i <= 50; i++)
                    {
                        if (UIHandle.UI_ItemForm.ItemGrid.ItemInfoAry[i].Id == 0)
                        {
                            bSuccess = true;
                            break;
                        }
                    }

                    if (!bSuccess)
                    {
                        UIHandle.AC_shortMsgForm.showMsg("最少要空出一格物品欄才可以使用", 2f);
                        return;
                    }

                    // Payload is the item slot byte followed by the NeedItemNo byte, for example
                    // slot 12 with no key gives bytes 12 and 0.
                    WL.GameManager.FConnect.SedMessage(23, 75, CBaseConnect.ByteToChar((byte)No) + CBaseConnect.ByteToChar(UIHandle.UI_ItemForm.NeedItemNo));

                }
                else if (player.Thing[No].ID == 30340 || player.Thing[No].ID == 34082 || player.Thing[No].ID == 34274 || player.Thing[No].ID == 34288 ||
                    player.Thing[No].ID == 34293 || player.Thing[No].ID == 34296 || player.Thing[No].ID == 34297 ||
                    player.Thing[No].ID == 34308 || player.Thing[No].ID == 34310 ||
                    player.Thing[No].ID == 34322 || player.Thing[No].ID == 34333 || player.Thing[No].ID == 34341 || player.Thing[No].ID == 34334 ||
                    player.Thing[No].ID == 34343 || player.Thing[No].ID == 34346 || player.Thing[No].ID == 34349 || player.Thing[No].ID == 34355 || player.Thing[No].ID == 34357 || player.Thing[No].ID == 34363 || player.Thing[No].ID == 34365 || player.Thing[No].ID == 34366 || player.Thing[No].ID == 34367 || player.Thing[No].ID == 34369 ||
                    player.Thing[No].ID == 34379 || player.Thing[No].ID == 34380 || player.Thing[No].ID == 34381 || player.Thing[No].ID == 34382 || player.Thing[No].ID == 34383 || player.Thing[No].ID == 34384 || player.Thing[No].ID == 34385 ||
                    player.Thing[No].ID == 34386 || player.Thing[No].ID == 34387 || player.Thing[No].ID == 34388 ||
                    player.Thing[No].ID == 34400 || player.Thing[No].ID == 34401 || player.Thing[No].ID == 34406 ||
                    DataMgrs.ItemData.IsLuckyBag(player.Thing[No].ID))
                {
                    bSuccess = false;
                    for (int i = 1; i <= 50; i++)
                    {
                        if (UIHandle.UI_ItemForm.ItemGrid.ItemInfoAry[i].Id == 0)
                        {
                            bSuccess = true;
                            break;
                        }
                    }

                    if (!bSuccess)
                    {
                        UIHandle.AC_shortMsgForm.showMsg("最少要空出一格物品欄才可以使用", 2f);
                        return;
                    }


                    WL.GameManager.FConnect.SedMessage(23, 128, CBaseConnect.ByteToChar((byte)No) + CBaseConnect.ByteToChar(UIHandle.UI_ItemForm.NeedItemNo));
                }
                else if (DataMgrs.ItemData.IsCellPhoneBag(player.Thing[No].ID))
                {
                    WL.GameManager.FConnect.SedMessage(23, 120, CBaseConnect.ByteToChar((byte)No));
                }

                else if (player.Thing[No].ID == 34028) // 牛肉乾(迷你版)
                {
                    // CheckCanUse shows its own message on failure, so nothing more is shown here.
                    if (!CheckCanUse())
                    {
                        return;
                    }

                    WL.GameManager.FConnect.SedMessage(23, 75, CBaseConnect.ByteToChar((byte)No) + CBaseConnect.ByteToChar(UIHandle.UI_ItemForm.NeedItemNo));
                }
                else if (player.Thing[No].ID == 34179 || player.Thing[No].ID == 34376 ||  //食用型 
                    player.Thing[No].ID == 34377)
                {

                }
                else if (DataMgrs.ItemData.IsMissionBook(player.Thing[No].ID)) //任務本類
                {
                    if (!WL.IsFighting)
                    {
                        if (UIHandle.UI_TaskViewForm != null)
                        {
                            UIHandle.UI_TaskViewForm.Appear();
                        }

                        if (UIHandle.UI_ItemForm != null)
                        {
                            UIHandle.UI_ItemForm.Disappear();
                        }
                    }
                }
                else if (DataMgrs.ItemData.IsItemBag(player.Thing[No].ID)) //整理物品道具類
                {
                    if (!WL.IsFighting)
                    {
                        WL.GameManager.FConnect.SedMessage(62, 50, string.Empty);
                    }
                }
                else if (DataMgrs.ItemData.IsButiTool(player.Thing[No].ID)) //美容卡類
                {
                    if (WL.IsDebug)
                    {
                        WL.DebugLog.AddLog("TH_ChangeColorForm.TriggerAppear;");
                    }
                }
                else if (DataMgrs.ItemData.IsCellBook(player.Thing[No].ID)) //收集本類
                {
                    if (WL.IsDebug)
                    {
                        WL.DebugLog.AddLog("TH_CellectionForm.TriggerAppear;");
                    }
                    UIHandle.UI_ItemForm.Disappear();
                }
                else if (DataMgrs.ItemData.IsBluePrint(player.Thing[No].ID) != 0)
                {
                    if (WL.IsDebug)
                    {
                        WL.DebugLog.AddLog("TH_blueprintForm.TriggerAppear;");
                    }
                    UIHandle.UI_ItemForm.Disappear();
                }
                else if (DataMgrs.ItemData.IsBattleItem(player.Thing[No].ID)) //戰鬥道具類
                {
                    if (WL.IsFighting)
                    {
                        WL.GameManager.FightManage.SetConItem(player.Thing[No].ID, No);
                        UIHandle.UI_ItemForm.Disappear();
                    }
                    else
                    {
                        COneItemData temp = DataMgrs.ItemData.GetOneItem(player.Thing[No].ID);
                        if (temp.SpecialAbility == 25)
                        {
                            if (byFnpcIndex == 99)
                            {
                                WL.GameManager.ThingManage.SedUseItem((byte)No, 1, UIHandle.UI_ItemForm.currentPlayer, 0, 0);
                            }
                            else
                            {
                                WL.GameManager.ThingManage.SedUseItem((byte)No, 1, byFnpcIndex, 0, 0);
                            }
                        }
                        else
                        {
                            UIHandle.AC_shortMsgForm.showMsg("[ " + temp.Name + " ]僅能在戰鬥中使用", 1.5f);
                            return;
                        }
                    }
                }
                else if (DataMgrs.ItemData.IsAutoTool(player.Thing[No].ID)) //懶人包類
                {
                    // Refused while riding or while any stall is open. Otherwise the slot is
                    // recorded for auto-play and sent as 23/76, and the auto-play form replaces
                    // this one.
                    if ((byte)player.isTrafficTool != 0)
                    {
                        UIHandle.AC_shortMsgForm.showMsg("使用交通工具中，不可使用遙控器", 1.5f);
                        return;
                    }
                    if (player.isVender || player.isStallPet || player.isStallUtensil)
                    {
                        UIHandle.AC_shortMsgForm.showMsg("請先結束擺攤，才可以執行這個動作", 2f);
                        return;
                    }
                    Game.Logic.Flags.AutoPlay.AutoPlayIdx = No;
                    WL.GameManager.FConnect.SedMessage(23, 76, CBaseConnect.ByteToChar((byte)No));
                    UIHandle.UI_AutoPlayForm.Appear();
                    UIHandle.UI_ItemForm.Disappear();
                }
                else if (player.Thing[No].ID == 34167 || player.Thing[No].ID == 34170) //針線包
                {
                    UIHandle.SewingKitForm.SetFormTypeThenOpen((byte)No);
                }
                else if (DataMgrs.ItemData.IsAttrAddPlusItem(player.Thing[No].ID) != 0) //能力強化卷
                {
                    if (WL.IsFighting)
                    {
                        UIHandle.AC_shortMsgForm.showMsg("戰鬥中無法使用", 1f);
                        return;
                    }

                    // The group is the hundreds digit of the returned value, for example 205 gives
                    // group 2. A nonzero AnalyseBit result for that group in AttrAddPlusKind
                    // blocks use; otherwise ConfirmUseAttrAPItem sends the request.
                    int idx = DataMgrs.ItemData.IsAttrAddPlusItem(player.Thing[No].ID);
                    byStatu = (byte)(idx / 100);
                    iBindCheck = Game.Utility.g_Func.AnalyseBit(player.AttrAddPlusKind, 4, byStatu);
                    if (iBindCheck != 0)
                    {
                        UIHandle.AC_shortMsgForm.showMsg("無法使用", 1f);
                        return;
                    }

                    ConfirmUseAttrAPItem((byte)No);
                    return;
                }
                else if (DataMgrs.ItemData.IsPortableWarehouse(player.Thing[No].ID)) //便携仓库
                {
                    mbyPortableWarehouseIdx = (byte)No;
                    Disappear();
                    if (UIHandle.UI_BankForm != null)
                    {
                        UIHandle.UI_BankForm.Appear();
                    }
                    return;
                }
                else if (DataMgrs.ItemData.IsAbilityUpgradeItem(player.Thing[No].ID))
                {
                    WL.GameManager.UpgradeAbilityManage.UseAbilityUpgradeItem((byte)No);
                    return;
                }
                else if (DataMgrs.ItemData.IsAutoGatherItem(player.Thing[No].ID))
                {
                    WL.GameManager.AutoGatherManage.C_GSSendUseAutoGatherItem((byte)No);
                    return;
                }
                else
                {
                    // Vehicle exchange items need to be out of a fight, need a vehicle mapping,
                    // and need room for that vehicle, checked with FindEmpty on the mapped ID.
                    if (DataMgrs.ItemData.IsTrafficExchangeItem(player.Thing[No].ID))
                    {
                        if (WL.IsFighting)
                        {
                            UIHandle.AC_shortMsgForm.showMsg("戰鬥中不能兌換交通工具", 2f);
                            return;
                        }

                        if (DataMgrs.ItemData.TrafficExchangeItemToTrafficId(player.Thing[No].ID) == 0)
                        {
                            UIHandle.AC_shortMsgForm.showMsg("目前無法兌換交通工具", 2f);
                            return;
                        }
                        else
                        {
                            ushort wTrafficId = DataMgrs.ItemData.TrafficExchangeItemToTrafficId(player.Thing[No].ID);
                            if (WL.GameManager.ThingManage.FindEmpty(wTrafficId) == 0)
                            {
                                UIHandle.AC_shortMsgForm.showMsg("身上空間不足", 2f);
                                return;
                            }
                        }
                    }

                    // A camp is refused while stalling, fishing, auto-gathering, running
                    // auto-play, in a no-camp scene or at home; each case has its own message.
                    if (DataMgrs.ItemData.IsCamp(player.Thing[No].ID))
                    {
                        if (player.isVender || player.isStallPet || player.isStallUtensil)
                        {
                            UIHandle.AC_shortMsgForm.showMsg("擺攤中，無法使用帳篷", 1.5f);
                            return;
                        }
                        if (player.isDoFishing)
                        {
                            UIHandle.AC_shortMsgForm.showMsg("釣魚中，無法使用帳篷", 1.5f);
                            return;
                        }
                        if (player.isAutoGather)
                        {
                            UIHandle.AC_shortMsgForm.showMsg("自動採集中，無法使用帳篷", 2f);
                            return;
                        }
                        if (Game.Logic.Flags.AutoPlay.IsWorking)
                        {
                            UIHandle.AC_shortMsgForm.showMsg("使用自動遙控器中，無法使用帳篷", 1.5f);
                            return;
                        }
                        if (DataMgrs.SceneData.IsNoCamp(player.SceneNum))
                        {
                            UIHandle.AC_shortMsgForm.showMsg("本場景不可使用帳篷", 1.5f);
                            return;
                        }
                        if (gGameRuleFunc.IsFurSysSceneNum(player.SceneNum))
                        {
                            UIHandle.AC_shortMsgForm.showMsg("家裡不可使用" + player.Thing[No].Name, 1.5f);
                            return;
                        }

                    }

                    if (WL.IsFighting) //戰鬥狀態
                    {
                        WL.GameManager.FightManage.SetConItem(player.Thing[No].ID, No);
                        UIHandle.UI_ItemForm.Disappear();
                    }
                    else
                    {
                        // Before use, these two IDs need no BeQ state and at least one empty slot,
                        // and the form closes. Every item reaching this point outside a fight is
                        // then sent through SedUseItem with quantity 1 and the chosen target.
                        if (player.Thing[No].ID == 34083 || player.Thing[No].ID == 34240) //拉霸類
                        {
                            if (player.IsBeQ != 0)
                            {
                                return;
                            }

                            bSuccess = false;
                            for (int i = 1; i <= 50; i++)
                            {
                                if (UIHandle.UI_ItemForm.ItemGrid.ItemInfoAry[i].Id == 0)
                                {
                                    bSuccess = true;
                                    break;
                                }
                            }

                            if (!bSuccess)
                            {
                                UIHandle.AC_shortMsgForm.showMsg("最少要空出一格物品欄才可以使用", 2f);
                                return;
                            }

                            UIHandle.UI_ItemForm.Disappear();
                        }
                        if (byFnpcIndex == 99)
                        {
                            WL.GameManager.ThingManage.SedUseItem((byte)No, 1, UIHandle.UI_ItemForm.currentPlayer, 0, 0);
                        }
                        else
                        {
                            WL.GameManager.ThingManage.SedUseItem((byte)No, 1, byFnpcIndex, 0, 0);
                        }
                    }
                }
            }

            // Reached only when no earlier branch returned.
            SetUseNoZero();
            UIHandle.UI_HotKeyForm.ReturnHotState(false);
        }

        /// <summary>
        /// Ends a point session without sending. When m_uOrgAbilityVal is nonzero, AttrPot is set
        /// back to it, undoing every local decrement. For example, a session started at 5 with 3
        /// spent goes from 2 back to 5. When it is zero, no session was open, and the large panel
        /// is hidden after the redraw.
        /// </summary>
        private void CancleAddStates()
        {
            Cplayer player = WL.InGamePlayer;
            if (!player)
            {
                return;
            }

            bool bGanrateError = false;
            if (m_uOrgAbilityVal > 0)
            {
                player.AttrPot = m_uOrgAbilityVal;
            }
            else
            {
                bGanrateError = true;
            }

            AddStatesSetShow(false);
            m_uOrgAbilityVal = 0; //用於判定 衝點時 未按下確認鍵之前 , 暫存不滿點數
            

            for (int i = 1; i <= 5; i++)
            {
                m_AbilityUpValAry[i] = 0;
            }

            SetItemFormContents(true);

            if (bGanrateError)
            {
                g_Func.SetGOActive(Tf_LargePoints, false);
            }
        }

        /// <summary>
        ///  衝點數 ,按下確認並送出位置
        /// </summary>
        private void ConfirmAddStates()
        {
            Cplayer player = WL.InGamePlayer;
            if (!player)
            {
                return;
            }

            string strConfirm = string.Empty;
            string strAbilities = string.Empty;
            byte nie_Abilities = 0;
            byte byAbilityIndex = 0;
            bool bSetOriZero = true;

            AddStatesSetShow(false);

            if (player.War_Style != E_WarType.War_None && player.War_Style != E_WarType.War_Guest)
            {
                UIHandle.AC_shortMsgForm.showMsg("戰鬥中不得調整能力點數", 2);
                CancleAddStates();
                return;
            }
            m_uOrgAbilityVal = 0;
            for (int i = 1; i <= 5; i++)
            {
                if (m_AbilityUpValAry[i] != 0)
                {
                    bSetOriZero = false;
                    // Fixed stat-to-code table: 1 sends 28, 2 sends 29, 3 sends 27, 4 sends 33 and
                    // 5 sends 30. For example, Str +2 and Agi +1 build the count 2 followed by
                    // (28, 2) and (30, 1).
                    switch (i)
                    {
                        case 1:
                            nie_Abilities = 28;
                            break;
                        case 5:
                            nie_Abilities = 30;
                            break;
                        case 3:
                            nie_Abilities = 27;
                            break;
                        case 2:
                            nie_Abilities = 29;
                            break;
                        case 4:
                            nie_Abilities = 33;
                            break;
                    }

                    byAbilityIndex++;
                    strAbilities = strAbilities + CBaseConnect.ByteToChar(nie_Abilities) + CBaseConnect.IntToChar(m_AbilityUpValAry[i]);
                }
            }

            strConfirm = CBaseConnect.ByteToChar(0) + CBaseConnect.ByteToChar(byAbilityIndex);
            strAbilities = strConfirm + strAbilities;
            // The request goes out even when every entry is 0; the count byte is then 0.
            WL.GameManager.FConnect.SedMessage(8, 1, strAbilities);
            SetItemFormContents(true);

            g_Func.SetGOActive(Go_LabelsPlus, false);
            g_Func.SetGOActive(Go_BigLabelsPlus, false);

            if (player.AttrPot == 0)
            {
                g_Func.SetGOActive(Tf_Points, false);
            }

            if (player.AttrPot == 0)
            {
                bSetOriZero = true;
            }

            // The large panel closes when nothing was pending or no points remain; with points
            // left after a real send it stays open for another round.
            if (bSetOriZero)
            {
                g_Func.SetGOActive(Tf_LargePoints, false);
            }
            
            for (int i = 1; i <= 5; i++)
            {
                m_AbilityUpValAry[i] = 0;
            }
        }

        /// <summary>
        /// 開啟 顯示加點數字 , 衝點介面
        /// </summary>
        /// <param name="bBegin"></param>
        private void AddStatesSetShow(bool bBegin)
        {
            //==========衝點=========
            if (!m_oShow)
            {
                return;
            }

            if (bBegin)//==按下衝點按鈕
            {
                if (Go_Labels != null)
                {
                    g_Func.SetGOActive(Go_Labels, true);
                }

                if (Go_BigLabels != null)
                {
                    g_Func.SetGOActive(Go_BigLabels, true);
                }
            }
            else
            {
                if (Go_Labels != null)
                {
                    g_Func.SetGOActive(Go_Labels, false);
                }

                if (Go_BigLabels != null)
                {
                    g_Func.SetGOActive(Go_BigLabels, false);
                }
            }
        }

        /// <summary>
        /// 右半部開啟物品道具UI
        /// </summary>
        private void ShowRightPart()
        {
            if (!m_oShow)
            {
                return;
            }

            UIType = CUI_ItemForm.E_UIType.RP;
            if (Bg_RightPart != null)
            {
                g_Func.SetGOActive(Bg_Equipment, false);
                g_Func.SetGOActive(StateStufs, false);
                g_Func.SetGOActive(Bg_LeftPart, false);
                g_Func.SetGOActive(Bg_RightPart, true);

                CMainForm.Instance.ShowPopItemInfo(false);

                CancleAddStates();
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// 左半部 開啟 人物能力
        /// </summary>
        private void ShowLeftPart()
        {
            if (!m_oShow)
            {
                return;
            }

            UIType = CUI_ItemForm.E_UIType.LP;
            if (Bg_LeftPart != null)
            {
                g_Func.SetGOActive(Bg_Equipment, false);
                g_Func.SetGOActive(StateStufs, true);
                g_Func.SetGOActive(Bg_RightPart, false);
                g_Func.SetGOActive(go_ItemGridParent, false);
                g_Func.SetGOActive(Bg_LeftPart, true);

                CMainForm.Instance.ShowPopItemInfo(false);
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// 開啟 全部UI 介面 ( 人物能力 , 右半部 , 物品道具)
        /// </summary>
        private void ShowAllPart()
        {
            if (!m_oShow)
            {
                return;
            }

            UIType = CUI_ItemForm.E_UIType.All;
            if (Bg_Equipment != null)
            {
                g_Func.SetGOActive(Bg_LeftPart, false);
                g_Func.SetGOActive(StateStufs, true);
                g_Func.SetGOActive(Bg_RightPart, false);
                g_Func.SetGOActive(go_ItemGridParent, true);
                g_Func.SetGOActive(Bg_Equipment, true);

                CMainForm.Instance.ShowPopItemInfo(false);
            }
        }

        /// <summary>
        /// Allows derived classes to more robustly update image 
        /// information when dealing with commands that shift items around in 
        /// arrays. (Deletion, Addition, Trash, etc.)
        /// </summary>
        public override void UpdateItemImage()
        {
            Cplayer player = WL.InGamePlayer;
            if (!player)
            {
                return;
            }
            
            if (!ItemGrid)
            {
                ItemGrid = CTRE_ItemGrid.Create(50, 50);
            }
            else
            {
                ItemGrid.DoReset(50);
            }

            
            for (int i = 1; i <= 50; i++)
            {
                if ((player.Thing[i] != null) && (player.Thing[i].ID != 0))
                {
                    byte idx = (byte)i;
                    byte leftQuant = ItemGrid.AddItemInto(player.Thing[i].ID, player.Thing[i].Quant, ref idx);
                }
            }
           

            base.UpdateItemImage();
            UIHandle.UI_ComPoundForm.UpdateItemImage();
            UIHandle.SaleToNpcForm.UpdateItemImage();
            UIHandle.UI_BankForm.UpdateItemImage();
            UIHandle.UI_StorageForm.UpdateItemImage();
            UIHandle.UI_ShopForm.UpdateItemImage();

            UIHandle.SewingKitForm.UpdateItemImage();
        }

        /// <summary>
        /// Redraws for the viewed character; needs a player and a shown form. For a follower the
        /// points block is hidden and SetFNPCInfo runs. For the player, unspent points show and
        /// animate the point buttons, then SetPlayerInfo runs. The grid is redrawn last, only when
        /// bSetContents is true.
        /// </summary>
        private void SetItemFormContents(bool bSetContents = true)
        {
            Cplayer player = WL.InGamePlayer;
            if (!player)
            {
                return;
            }

            if (!m_oShow)
            {
                return;
            }

            if (bUseFocusHum)
            {
                g_Func.SetGOActive(Tf_Points, false);
                SetFNPCInfo();
            }
            else
            {
                if (player.AttrPot > 0)
                {
                    g_Func.SetGOActive(Tf_Points, true);
                    g_Func.SetGOActive(Tf_Btns, true);
                    g_Func.SetGOActive(Tf_BigBtns, true);

                    UISpriteAnimation ysp = Tf_Points.GetComponent<UISpriteAnimation>();
                    if (ysp != null)
                    {
                        ysp.Play();
                    }
                }

                SetPlayerInfo();
            }

            // 必須先設定完道具表格 材料後 , 才能在設定成功與否時 , 強制更新道具表格
            if (bSetContents)
            {
                SetGridContents();
            }
        }

        /// <summary>
        /// Copies the player's data into every linked widget; a missing widget is skipped. Attack,
        /// defence, magic attack, magic defence and speed go through SetAndShowPlayerAttr to show
        /// upgrade bonuses, while the large panel shows plain totals. Gold shows and faith hides.
        /// The model and potential level update only when the player has an inventory array.
        /// </summary>
        private void SetPlayerInfo()
        {
            Cplayer gPlayer = WL.GameManager.HumManage.GetInGamePlayer();
            if (!gPlayer)
            {
                return;
            }

            if (Label_PlayerName != null)
            {
                Label_PlayerName.text = gPlayer.Name;
            }

            if (Label_Lv != null)
            {
                Label_Lv.text = gPlayer.Lv.ToString();
            }

            if (Sprite_Element != null)
            {
                Sprite_Element.spriteName = string.Format("Icon_Element_{0:D}_1", gPlayer.Element);
            }

            if (Label_Hp != null)
            {
                Label_Hp.text = Convert.ToString(gPlayer.Hp) + " / " + Convert.ToString(gPlayer.MaxHp);
            }

            if (Label_Sp != null)
            {
                Label_Sp.text = Convert.ToString(gPlayer.Sp) + " / " + Convert.ToString(gPlayer.MaxSp);
            }

            if (Label_Exp != null)
            {
                // The experience ratio is clamped at 0 below and drawn as a whole percent. For
                // example, 0.456 shows "45%" and scales the bar front to 0.456 on x.
                float Temp = gGameRuleFunc.GetExpBarPercent(gPlayer.Exp, gPlayer.Lv, (byte)gPlayer.Degree);

                if (Temp < 0) Temp = 0;
                Label_Exp.text = (int)(Temp * 100) + "%";

                if (Sprite_ExpBarFront != null)
                {
                    Sprite_ExpBarFront.transform.localScale = new Vector3(Temp, 1, 1);
                }
            }

            if (Label_Gold != null)
            {
                g_Func.SetGOActive(Label_Gold, true);
                Label_Gold.text = gPlayer.Gold.ToString();
            }

            // 信仰值隱藏
            if (Go_Faith != null)
            {
                g_Func.SetGOActive(Go_Faith, false);
            }

            if (Sprite_Career != null)
            {
                if (gPlayer.Job != E_CareerType.None)
                {
                    string jobName = GetJobSpriteName(gPlayer.Job);
                    Sprite_Career.spriteName = jobName;
                    g_Func.SetGOActive(Sprite_Career, true);
                }
                else
                {
                    Sprite_Career.spriteName = string.Empty;
                    g_Func.SetGOActive(Sprite_Career, false);
                }
            }

            if (Sprite_Career1 != null)
            {
                if (gPlayer.Job != E_CareerType.None)
                {
                    string jobName = GetJobSpriteName2(gPlayer.Job);
                    Sprite_Career1.spriteName = jobName;
                    g_Func.SetGOActive(Sprite_Career1, true);
                }
                else
                {
                    Sprite_Career1.spriteName = string.Empty;
                    g_Func.SetGOActive(Sprite_Career1, false);
                }
            }



            if (Label_Atk != null)
            {
                SetAndShowPlayerAttr(Label_Atk, gPlayer.Atk, E_AbilityKind.E_AbilityKind_ATK);
            }

            if (Label_BigAtk != null)
            {
                Label_BigAtk.text = gPlayer.Atk.ToString();
            }

            if (Label_Def != null)
            {
                SetAndShowPlayerAttr(Label_Def, gPlayer.Def, E_AbilityKind.E_AbilityKind_DEF);
            }

            if (Label_BigDef != null)
            {
                Label_BigDef.text = gPlayer.Def.ToString();
            }

            if (Label_Mat != null)
            {
                SetAndShowPlayerAttr(Label_Mat, gPlayer.MAtk, E_AbilityKind.E_AbilityKind_MATK);
            }

            if (Label_BigMat != null)
            {
                Label_BigMat.text = gPlayer.MAtk.ToString();
            }

            if (Label_Mdf != null)
            {
                SetAndShowPlayerAttr(Label_Mdf, gPlayer.MDef, E_AbilityKind.E_AbilityKind_MDEF);
            }

            if (Label_BigMdf != null)
            {
                Label_BigMdf.text = gPlayer.MDef.ToString();
            }

            if (Label_Spd != null)
            {
                SetAndShowPlayerAttr(Label_Spd, gPlayer.Spd, E_AbilityKind.E_AbilityKind_SPD);
            }

            if (Label_BigSpd != null)
            {
                Label_BigSpd.text = gPlayer.Spd.ToString();
            }

            if (Label_Str != null)
            {
                Label_Str.text = gPlayer.Str.ToString();
            }

            if (Label_BigStr != null)
            {
                Label_BigStr.text = gPlayer.Str.ToString();
            }

            if (Label_Con != null)
            {
                Label_Con.text = gPlayer.Con.ToString();
            }

            if (Label_BigCon != null)
            {
                Label_BigCon.text = gPlayer.Con.ToString();
            }

            if (Label_Int != null)
            {
                Label_Int.text = gPlayer.Int.ToString();
            }

            if (Label_BigInt != null)
            {
                Label_BigInt.text = gPlayer.Int.ToString();
            }

            if (Label_Wis != null)
            {
                Label_Wis.text = gPlayer.Wis.ToString();
            }

            if (Label_BigWis != null)
            {
                Label_BigWis.text = gPlayer.Wis.ToString();
            }

            if (Label_Agi != null)
            {
                Label_Agi.text = gPlayer.Agi.ToString();
            }

            if (Label_BigAgi != null)
            {
                Label_BigAgi.text = gPlayer.Agi.ToString();
            }


            if (Label_Point != null)
            {
                Label_Point.text = gPlayer.AttrPot.ToString();
            }

            if (Label_BigPoints != null)
            {
                Label_BigPoints.text = gPlayer.AttrPot.ToString();
            }


            if (Sprite_HpBarFront != null)
            {
                // The bar front is scaled on x to Hp / MaxHp, keeping y and z. For example, 300 of
                // 1200 gives 0.25.
                float temp = ((float)gPlayer.Hp / (float)gPlayer.MaxHp);
                Sprite_HpBarFront.gameObject.transform.localScale = new Vector3(temp, Sprite_HpBarFront.gameObject.transform.localScale.y, Sprite_HpBarFront.gameObject.transform.localScale.z);
            }

            if (Sprite_SpBarFront != null)
            {
                float temp = ((float)gPlayer.Sp / (float)gPlayer.MaxSp);
                Sprite_SpBarFront.gameObject.transform.localScale = new Vector3(temp, Sprite_SpBarFront.gameObject.transform.localScale.y, Sprite_SpBarFront.gameObject.transform.localScale.z);
            }


            // Points each equipment icon at the player's slot 1 to 6 and refreshes its picture.
            for (int i = 1; i <= 6; i++)
            {
                if (BodyEquipImg[i] != null)
                {
                    BodyEquipImg[i].SetReferenceThing(gPlayer.Equip[i]);
                    BodyEquipImg[i].DoCorrectShowItemPic();
                }
            }

            if (gPlayer.Thing == null)
                return;

            UpdateRoleFace();
            SetPotentialLv(gPlayer.PotentialEnergy);
        }

        /// <summary>
        /// Follower counterpart of SetPlayerInfo, reading FocusHum. Gold is hidden, faith is shown,
        /// the point label is fixed at "0", and all stats are plain numbers, with Str taken from
        /// Stg. The large-panel labels are not touched. Equipment icons take FocusHum's slots 1 to
        /// 6, and the model switches to the follower.
        /// </summary>
        private void SetFNPCInfo()
        {
            Cplayer player = WL.InGamePlayer;
            if (Label_PlayerName != null)
            {
                Label_PlayerName.text = FocusHum.Name;
            }

            if (Label_Lv != null)
            {
                Label_Lv.text = FocusHum.Lv.ToString();
            }

            if (Sprite_Element != null)
            {
                Sprite_Element.spriteName = string.Format("Icon_Element_{0:D}_1", FocusHum.Element);
            }

            if (Label_Hp != null)
            {
                Label_Hp.text = Convert.ToString(FocusHum.HP) + " / " + Convert.ToString(FocusHum.MaxHp);
            }

            if (Label_Sp != null)
            {
                Label_Sp.text = Convert.ToString(FocusHum.SP) + " / " + Convert.ToString(FocusHum.MaxSp);
            }

            if (Label_Exp != null)
            {
                float Temp = gGameRuleFunc.GetExpBarPercent(FocusHum.Exp, FocusHum.Lv, (byte)FocusHum.Degree);
                if (Temp < 0)
                    Temp = 0;

                Label_Exp.text = (int)(Temp * 100) + "%";

                if (Sprite_ExpBarFront != null)
                {
                    Sprite_ExpBarFront.transform.localScale = new Vector3(Temp, 1, 1);
                }
            }

            if (Label_Gold != null)
            {
                g_Func.SetGOActive(Label_Gold, false);
            }

            if (Go_Faith != null)
            {
                g_Func.SetGOActive(Go_Faith, true);
                if (Label_Faith != null)
                {
                    Label_Faith.text = FocusHum.Faith.ToString();
                }
            }

            if (Sprite_Career != null)
            {
                if (FocusHum.Job != E_CareerType.None)
                {
                    string jobName = GetJobSpriteName(FocusHum.Job);
                    Sprite_Career.spriteName = jobName;
                    g_Func.SetGOActive(Sprite_Career, true);
                }
                else
                {
                    Sprite_Career.spriteName = string.Empty;
                    g_Func.SetGOActive(Sprite_Career, false);
                }
            }

            if (Sprite_Career1 != null)
            {
                if (FocusHum.Job != E_CareerType.None)
                {
                    string jobName = GetJobSpriteName2(FocusHum.Job);
                    Sprite_Career1.spriteName = jobName;
                    g_Func.SetGOActive(Sprite_Career1, true);
                }
                else
                {
                    Sprite_Career1.spriteName = string.Empty;
                    g_Func.SetGOActive(Sprite_Career1, false);
                }
            }

            if (Label_Point != null)
            {
                Label_Point.text = "0";
            }


            if (Label_Atk != null)
            {
                Label_Atk.text = FocusHum.Atk.ToString();
            }

            if (Label_Def != null)
            {
                Label_Def.text = FocusHum.Def.ToString();
            }

            if (Label_Mat != null)
            {
                Label_Mat.text = FocusHum.MAtk.ToString();
            }

            if (Label_Mdf != null)
            {
                Label_Mdf.text = FocusHum.MDef.ToString();
            }

            if (Label_Spd != null)
            {
                Label_Spd.text = FocusHum.Spd.ToString();
            }

            if (Label_Str != null)
            {
                Label_Str.text = FocusHum.Stg.ToString();
            }

            if (Label_Con != null)
            {
                Label_Con.text = FocusHum.Con.ToString();
            }

            if (Label_Int != null)
            {
                Label_Int.text = FocusHum.Int.ToString();
            }

            if (Label_Wis != null)
            {
                Label_Wis.text = FocusHum.Wis.ToString();
            }

            if (Label_Agi != null)
            {
                Label_Agi.text = FocusHum.Agi.ToString();
            }

            if (Sprite_HpBarFront != null)
            {
                float temp = ((float)FocusHum.HP / (float)FocusHum.MaxHp);
                Sprite_HpBarFront.gameObject.transform.localScale = new Vector3(temp, Sprite_HpBarFront.gameObject.transform.localScale.y, Sprite_HpBarFront.gameObject.transform.localScale.z);
            }

            if (Sprite_SpBarFront != null)
            {
                float temp = ((float)FocusHum.SP / (float)FocusHum.MaxSp);
                Sprite_SpBarFront.gameObject.transform.localScale = new Vector3(temp, Sprite_SpBarFront.gameObject.transform.localScale.y, Sprite_SpBarFront.gameObject.transform.localScale.z);
            }

            for (int i = 1; i <= 6; i++)
            {
                BodyEquipImg[i].SetReferenceThing(FocusHum.Equips[i]);
                BodyEquipImg[i].DoCorrectShowItemPic();
            }
            SetPotentialLv(FocusHum.PotentialEnergy);

            if (player.Thing == null)
                return;
            UpdateFNPCFace();
        }

        /// <summary>
        /// 開啟 Bg_Equip 介面 , 內部會決定是否開啟 物品道具介面
        /// </summary>
        public void OpenPartUI()
        {
            UpdateItemImage();

            switch (UIType)
            {
                case CUI_ItemForm.E_UIType.LP:  /// 開啟人物能力值介面 + 道具物品
                    ShowLeftPart();
                    break;
                case CUI_ItemForm.E_UIType.RP:  ///開啟人物能力值介面 + 角色
                    ShowRightPart();
                    break;
                case CUI_ItemForm.E_UIType.All: ///開啟人物能力值介面 + 角色 + 道具物品
                    ShowAllPart();
                    break;
            }
        }

        /// <summary>
        /// 開啟交通工具設計圖
        /// </summary>
        /// <param name="wItemID">道具ID</param>
        private void OpenTrafficDesignDrawingForm(ushort wItemID)
        {
            if (wItemID == 0)
            {
                return;
            }

            if (Data.DataMgrs.Compound2Data.DesingID_To_CompoundID(wItemID) == 0)
            { 
                return;
            }

            if (WL.IsFighting)
            {
                UIHandle.AC_shortMsgForm.showMsg("戰鬥中無法使用", 1f);
                return;
            }
            if (UIHandle.TrafficDesignDrawingForm != null)
            {
                if (UIHandle.TrafficDesignDrawingForm.GetVisible())
                {
                    UIHandle.TrafficDesignDrawingForm.DoDisappear();
                }
                UIHandle.TrafficDesignDrawingForm.mViewItemID = wItemID;
                UIHandle.TrafficDesignDrawingForm.Appear();
                this.Disappear();
            }
        }

        /// <summary>
        /// 打開系列物品視窗
        /// </summary>
        /// <param name="iNo"></param>
        private void OpenCompoundForm(int iNo)
        {
            if (iNo <= 0)
            {
                return;
            }

            if (WL.IsFighting)
            {
                UIHandle.AC_shortMsgForm.showMsg("戰鬥中無法使用", 1f);
                return;
            }
            Disappear();
            if (UIHandle.UI_ComPoundForm != null)
            {
                UIHandle.UI_ComPoundForm.mbyMagicSparIndex = (byte)iNo;
                UIHandle.UI_ComPoundForm.Appear();
            }
        }

        /// <summary>
        /// 切換物品道具欄下一筆資料 , 透過左右方向鍵盤切換.
        /// </summary>
        private void ShowNextCharacter()
        {
            Cplayer player = WL.InGamePlayer;
            if (!player)
            {
                return;
            }

            int iID_Idx = 0;

            //逐一加1 , 先判定是否超過陣列邊界 , 再遞增 ( 0 -> 1 -> 2 -> 0 ) 
            currentPlayer++;
            if (currentPlayer > player.Npc.Length-1)
            {
                currentPlayer = 0;
                bUseFocusHum = false;
                FocusHum = null;
            }
            else
            {
                //判定NPC跟隨表格是否醒著
                iID_Idx = player.FindOrderFNpc(currentPlayer);
                if (iID_Idx != 0)
                {
                    bUseFocusHum = true;
                    FocusHum = player.Npc[iID_Idx];

                }
                else
                {
                    currentPlayer = 0;
                    bUseFocusHum = false;
                    FocusHum = null;
                }
            }
    
            SetItemFormContents(true);
            ClearEquipSelection();
        }

        /// <summary>
        /// 切換物品道具欄 上一筆資料 , 透過左右方向鍵盤切換.
        /// </summary>
        private void ShowPrevCharacter()
        {
            Cplayer player = WL.InGamePlayer;
            if (!player)
            {
                return;
            }

            int iID_Idx = 0;
            byte byIndex = 0;

            if (currentPlayer == 0)
            {
                for (int i = player.Npc.Length-1; i >= 0; i--)
                {
                    if (player.Npc[i] != null)
                    {
                        if (byIndex < player.Npc[i].PosOrder)
                        {
                            byIndex = player.Npc[i].PosOrder;
                        }
                    }
                }

                currentPlayer = byIndex;
            }
            else
            {
                byIndex = currentPlayer;


                //逐一減1 , 先判定是否超過陣列邊界 , 再依照陣列內部遞減 ( 2 -> 1 -> 玩家 -> 2 ) 
                byIndex--;
                bool bFound = false;
                while (byIndex > 0 && !bFound)
                {
                    for (int i = player.Npc.Length-1; i >= 0; i--)
                    {
                        if (player.Npc[i] != null)
                        {
                            if (player.Npc[i].PosOrder == byIndex)
                            {
                                bFound = true;
                                break;
                            }
                        }
                    }
                    if (!bFound)
                    {
                        byIndex--;
                    }

                }
                currentPlayer = byIndex;
            }

            if (currentPlayer == 0)
            {
                //顯示 PC
                bUseFocusHum = false;
                FocusHum = null;
            }
            else
            {
                iID_Idx = player.FindOrderFNpc(currentPlayer);
                if (iID_Idx != 0)
                {
                    bUseFocusHum = true;
                    FocusHum = player.Npc[iID_Idx];

                }
                else
                {
                    bUseFocusHum = false;
                    FocusHum = null;
                    currentPlayer = 0;
                }
            }
            SetItemFormContents(true);
            ClearEquipSelection();
        }

        #region  FIX骨架 衝點系統

        /// <summary>
        /// 角色 衝點 ,  客戶端與服務器端的數值統計判定
        /// </summary>
        /// <param name="Go_btn"></param>
        private void OnBtn_AbilityUpTagUp(GameObject Go_btn)
        {
            Cplayer player = WL.InGamePlayer;
            if (!player)
            {
                return;
            }

            ushort[] PlayerAblity = new ushort[6];
            string strIndex = Go_btn.name;
            strIndex = strIndex.Substring(3, 1);

            int iNo;
            bool bSuccess = int.TryParse(strIndex, out iNo);

            if (bSuccess)
            {
                if (iNo < 1 || iNo > 5)
                    return;

                if (player.War_Style != E_WarType.War_None && player.War_Style != E_WarType.War_Guest)
                {
                    UIHandle.AC_shortMsgForm.showMsg("戰鬥中不得調整能力點數", 2);
                    return;
                }

                PlayerAblity[1] = player.Str; //先存基礎點數 , 避免意外
                PlayerAblity[2] = player.Con;
                PlayerAblity[3] = player.Int;
                PlayerAblity[4] = player.Wis;
                PlayerAblity[5] = player.Agi;
                if (player.AttrPot > 0)
                {
                    if (m_uOrgAbilityVal == 0)
                    {
                        for (int j = 1; j <= 5; j++)
                        {
                            m_AbilityUpValAry[j] = 0;
                        }

                        m_uOrgAbilityVal = player.AttrPot;  //暫存開始衝點時 玩家原來不滿點數
                        AddStatesSetShow(true);
                    }


                    //使用此衝點 可強化 , 原本能力值 + 暫存 + 1個 <= 最大值
                    if (PlayerAblity[iNo] + m_AbilityUpValAry[iNo] + 1 > (602 + Game.Const.gRoleConst.PotentialAry[(int)player.PotentialEnergy]) )
                    {
                        return;
                    }

                    player.AttrPot--;
                    m_AbilityUpValAry[iNo]++;

                    if (player.AttrPot == 0)
                    {
                        g_Func.SetGOActive(Tf_Btns, false);
                        g_Func.SetGOActive(Tf_BigBtns, false);

                        g_Func.SetGOActive(Go_LabelsPlus, true);
                        g_Func.SetGOActive(Go_BigLabelsPlus, true);

                        UISpriteAnimation ysp = Tf_Points.GetComponent<UISpriteAnimation>();
                        if (ysp != null)
                        {
                            ysp.Pause();    //停止動畫 , 换sprite圖
                        }

                        UISprite tex = Tf_Points.GetComponent<UISprite>();
                        if (tex != null)
                        {
                            tex.spriteName = "Btn_Point_1-01";
                        }

                        
                    }
                }
            }
            UpdateAddStatesLabel();
        }

        /// <summary>
        /// 更新衝點數字欄資料
        /// </summary>
        private void UpdateAddStatesLabel()
        {
            Cplayer player = WL.InGamePlayer;
            if (!player)
            {
                return;
            }

            if (Label_Point != null)
            {
                Label_Point.text = player.AttrPot.ToString();
            }

            if (Label_BigPoints != null)
            {
                Label_BigPoints.text = player.AttrPot.ToString();
            }

            if (Lab_AddStr != null)
            {
                Lab_AddStr.text = m_AbilityUpValAry[1].ToString();
            }
            if (Lab_BigAddStr != null)
            {
                Lab_BigAddStr.text = m_AbilityUpValAry[1].ToString();
            }

            if (Lab_AddCon != null)
            {
                Lab_AddCon.text = m_AbilityUpValAry[2].ToString();
            }
            if (Lab_BigAddCon != null)
            {
                Lab_BigAddCon.text = m_AbilityUpValAry[2].ToString();
            }

            if (Lab_AddInt != null)
            {
                Lab_AddInt.text = m_AbilityUpValAry[3].ToString();
            }
            if (Lab_BigAddInt != null)
            {
                Lab_BigAddInt.text = m_AbilityUpValAry[3].ToString();
            }

            if (Lab_AddWis != null)
            {
                Lab_AddWis.text = m_AbilityUpValAry[4].ToString();
            }

            if (Lab_BigAddWis != null)
            {
                Lab_BigAddWis.text = m_AbilityUpValAry[4].ToString();
            }

            if (Lab_AddAgi != null)
            {
                Lab_AddAgi.text = m_AbilityUpValAry[5].ToString();
            }

            if (Lab_BigAddAgi != null)
            {
                Lab_BigAddAgi.text = m_AbilityUpValAry[5].ToString();
            }

            
        }

        #endregion End FIX骨架 衝點系統

        /// <summary>
        /// Allows parent class to request a refresh of the information on this
        /// form.
        /// </summary>
        public void RenewPlayerInfo()
        {
            if (Visible)
            {
                OnShowStateChange();
            }
        }

        /// <summary>
        /// Builds "Bg_" plus the career name, for example "Bg_Sage". None and any unlisted career
        /// give an empty string.
        /// </summary>
        private string GetJobSpriteName(E_CareerType EJobType)
        {
            string Temp = "Bg_";

            switch (EJobType)
            {
                case E_CareerType.Asn:  //暗殺盜賊
                    return Temp + "Asn";
                case E_CareerType.Clergyman: // 神官
                    return Temp + "Clergyman";
                case E_CareerType.Knight: // 武僧
                    return Temp + "Knight";
                case E_CareerType.Prophet: //預言者
                    return Temp + "Prophet";
                case E_CareerType.Sage: //咒術
                    return Temp + "Sage";
                case E_CareerType.Samurai: //劍士
                    return Temp + "Samurai";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Builds "Icon_&lt;career&gt;_2", for example "Icon_Knight_2". None and any unlisted
        /// career give an empty string.
        /// </summary>
        private string GetJobSpriteName2(E_CareerType EJobType)
        {
            string Temp = "Icon_{0}_2";

            switch (EJobType)
            {
                case E_CareerType.Asn:  //暗殺盜賊
                    return string.Format(Temp, "Asn");
                case E_CareerType.Clergyman: // 神官
                    return string.Format(Temp, "Clergyman");
                case E_CareerType.Knight: // 武僧
                    return string.Format(Temp, "Knight");
                case E_CareerType.Prophet: //預言者
                    return string.Format(Temp, "Prophet");
                case E_CareerType.Sage: //咒術
                    return string.Format(Temp, "Sage");
                case E_CareerType.Samurai: //劍士
                    return string.Format(Temp, "Samurai");
                default:
                    return string.Empty;
            }
        }

        #region  FIX骨架 能力值 UI
        /// <summary>
        /// 關閉 衝點 大UI
        /// </summary>
        private void CloseBigPointUI()
        {
            if (Visible)
            {
                g_Func.SetGOActive(Tf_LargePoints, false);
                CancleAddStates(); //關閉大UI , 相當於按下 取消按鈕
            }
        }

        /// <summary>
        /// 開啟 衝點 大UI
        /// </summary>
        private void OpenBigPointUI()
        {
            Cplayer player = WL.GameManager.HumManage.GetInGamePlayer();
            if (player.AttrPot > 0 && m_uOrgAbilityVal == 0)
            {
                g_Func.SetGOActive(Tf_LargePoints, true);
            }
        }
        #endregion  End FIX骨架 能力值 UI

        /// <summary>
        /// Removes the selection highlight from each linked equipment icon, only while the form is
        /// visible.
        /// </summary>
        private void CloseEquipmentUIDo()
        { 
            if (Visible)
            {
                for (int i = 1; i <= 6; i++)
                {
                    if (BodyEquipImg[i] != null)
                    {
                        BodyEquipImg[i].DoSwitchSelectionShow(false);
                    }
                }
            }
        }
        

        /// <summary>
        /// Unchecks any checked equipment toggle with notification on, so change handlers such as
        /// OffCallClosePopInfo run and the popup closes.
        /// </summary>
        private void ClearEquipSelection()
        {
            for (int i = 1; i <= 6; i++)
            { 
                if (BodyEquipImg[i] == null)
                {
                    continue;
                }

                if (BodyEquipImg[i].GroupedToggle != null && BodyEquipImg[i].GroupedToggle.value == true)
                {
                    BodyEquipImg[i].GroupedToggle.Set(false, true);
                }
            }
        }

        /// <summary>
        /// 取消選取時關閉物品資訊
        /// </summary>
        /// <param name="cTog"></param>
        private void OffCallClosePopInfo(UIToggle cTog)
        {
            if (cTog.value == false)
            {
                if (UIHandle.MainForm != null)
                {
                    UIHandle.MainForm.ClosePopInfoIfToggle(cTog);
                }
            }
        }
        
        #region 快捷鍵拖曳事件

        /// <summary>
        /// Recovers the slot number from a hot-slot name by removing the prefix and any "(Clone)".
        /// For example, "ItemFormHotKey_3(Clone)" gives 3. Names that do not parse give 0, which
        /// every caller treats as "not a hot slot".
        /// </summary>
        private int GetHotIndex(UnityEngine.GameObject oHot)
        {
            int iIdx = 0;
            string strIdx = oHot.name;

            strIdx = strIdx.Replace(C_HotGridsNameHead, string.Empty);
            strIdx = strIdx.Replace("(Clone)", string.Empty);
            if (int.TryParse(strIdx, out iIdx))
            {
                return iIdx;
            }
            return 0;
        }

        /// <summary>
        /// Mirrors onEpItemDragStart for hot slots: starts the drag, records OriItem, and lifts the
        /// "(Clone)" copy to panel depth 40010.
        /// </summary>
        private void onHotDragStart(UnityEngine.GameObject go)
        {
            int iIdx = GetHotIndex(go);
            if (iIdx <= 0)
            {
                return;
            }

            if (HotKeyImg[iIdx].CtrlDragDrop)
            {
                HotKeyImg[iIdx].CtrlDragDrop.StartDragging();
                OriItem = HotKeyImg[iIdx].CtrlDragDrop;
            }

            GameObject preObj = UnityEngine.GameObject.Find(go.name + "(Clone)");
            if (preObj != null)
            {
                UIPanel childPanel = preObj.GetComponent<UIPanel>();
                if (childPanel == null)
                {
                    childPanel = preObj.AddComponent<UIPanel>();
                }
                if (childPanel != null)
                {
                    childPanel.depth = 40010;
                }
            }
        }

        /// <summary>
        /// A drop onto anything outside the hot-slot row clears the source slot; a drop back onto
        /// itself does nothing. Otherwise, when the source holds an entry, both slots are cleared
        /// and the source entry is set on the target. The target's old entry is moved back only if
        /// it had one. For example, slot 2 holding A dropped on an empty slot 5 leaves 5 = A and 2
        /// empty.
        /// </summary>
        private void onHotDragEnd(UnityEngine.GameObject oTrig)
        {
            int oHotIdx = GetHotIndex(oTrig);
            if (oHotIdx <= 0)
            {
                return;
            }

            GameObject oTarget = UICamera.hoveredObject;
            if (!oTarget)
            {
                return;
            }

            int iTargetIdx = 0;
            if (oTrig.transform.parent == oTarget.transform.parent)
            {
                // Only targets sharing the source's parent count. Unlike GetHotIndex, "(Clone)" is
                // not stripped here, so such a name parses to 0 and counts as outside the row.
                int.TryParse(oTarget.name.Replace(C_HotGridsNameHead, string.Empty), out iTargetIdx);
            }

            if (iTargetIdx <= 0)
            {
                ClearHotKey((byte)oHotIdx);
            }
            else if (oHotIdx != iTargetIdx)
            {
                //兩欄位都有資料才互換
                THotKey org = UIHandle.UI_HotKeyForm.GetHotKeyAry((byte)oHotIdx);
                THotKey target = UIHandle.UI_HotKeyForm.GetHotKeyAry((byte)iTargetIdx);
                if (org.ID > 0)
                {
                    ClearHotKey((byte)oHotIdx);// 先刪除兩個快捷圖示
                    ClearHotKey((byte)iTargetIdx);
                    UIHandle.UI_HotKeyForm.SetHotKey((E_HotKeyKind)org.Kind, org.ID, iTargetIdx); //原始目標 組到新欄位
                    if (target.ID > 0)
                    { 
                        UIHandle.UI_HotKeyForm.SetHotKey((E_HotKeyKind)target.Kind, target.ID, oHotIdx); //舊欄位資料 組到原始目標
                    }
                }
            }
        }

        /// <summary>
        /// Selects a hot slot only when its drag control belongs to the equipment form and holds a
        /// HotKey-kind image.
        /// </summary>
        private void onHotClick(UnityEngine.GameObject go)
        {
            int iIdx = GetHotIndex(go);
            if (iIdx <= 0)
            {
                return;
            }

            if (HotKeyImg[iIdx].CtrlDragDrop != null)
            {
                if (HotKeyImg[iIdx].CtrlDragDrop.WhichForm == Game.Type.E_FormType.Equip
                    && HotKeyImg[iIdx].CtrlDragDrop.EquipImage.Item_Kind == E_Itemkind.HotKey)
                {
                    SetCurHotGrid(iIdx);
                }
            }
        }

        #endregion

        /// <summary>
        /// Sends the attribute-enhancement use as 23/119 with the bytes 3 and the slot; slots
        /// outside 1 to 50 send nothing.
        /// </summary>
        private void ConfirmUseAttrAPItem(byte No)
        {
            if (No == 0 || No > 50)
            { 
                return;
            }
            string tempSend = string.Empty;
            tempSend = CBaseConnect.ByteToChar(3) + CBaseConnect.ByteToChar(No);
            WL.GameManager.FConnect.SedMessage(23, 119, tempSend);
        }

        

        /// <summary>
        /// Checks whether the current situation permits the item, showing the first failing reason
        /// and returning false. It checks, in order: party, fight, vehicle, a fixed scene number,
        /// restricted scene kinds or LimitType bit 4, fishing, stalls, auto-gathering, a running
        /// event and land type 14.
        /// </summary>
        public bool CheckCanUse()
        {
            Cplayer player = WL.InGamePlayer;
            if (!player)
            {
                return false;
            }

            if (player.TeamStatus != 0)
            {
                UIHandle.AC_shortMsgForm.showMsg("組隊中不能使用", 1.5f);
                return false;
            }
            if (WL.IsFighting)
            {
                UIHandle.AC_shortMsgForm.showMsg("戰鬥中不可使用", 1.5f);
                return false;
            }
            if ((byte)player.isTrafficTool != 0)
            {
                UIHandle.AC_shortMsgForm.showMsg("使用交通工具中,不可使用", 1.5f);
                return false;
            }

            if (player.SceneNum == 11094)
            {
                UIHandle.AC_shortMsgForm.showMsg("遊樂場不可使用", 1.5f);
                return false;
            }

            COneSceneData sceneData2;
            DataMgrs.SceneData.FindOne(player.SceneNum, out sceneData2);
            if (gGameRuleFunc.IsTreasureScene(player.SceneNum)
                ||
                gGameRuleFunc.IsTreasureScene2(player.SceneNum)
                ||
                gGameRuleFunc.IsFurSysSceneNum(player.SceneNum)
                ||
                gGameRuleFunc.IsTowerSceneNum(player.SceneNum)
                ||
                gGameRuleFunc.IsQGameScene(player.SceneNum)
                 ||
                 gGameRuleFunc.IsGPSRestrainScene(player.SceneNum)
                ||
                (sceneData2.LimitType & 4) != 0
                )
            {
                UIHandle.AC_shortMsgForm.showMsg("此場景不可使用", 1.5f);
                return false;
            }

            if (player.isDoFishing || player.FishIdx != 0 || player.FishKind != 0)
            {
                UIHandle.AC_shortMsgForm.showMsg("釣魚中,不可使用", 1.5f);
                return false;
            }

            if (player.isVender || player.isStallPet || player.isStallUtensil)
            {
                UIHandle.AC_shortMsgForm.showMsg("擺攤中,不可使用", 1.5f);
                return false;
            }
            if (player.isAutoGather)
            {
                UIHandle.AC_shortMsgForm.showMsg("自動採集中,不可使用", 1.5f);
                return false;
            }
            if (WL.GameManager.EventManage.DoingEvent)
            {
                UIHandle.AC_shortMsgForm.showMsg("事件進行中,不可使用", 1.5f);
                return false;
            }
            if (sceneData2.LandType == 14)
            {
                UIHandle.AC_shortMsgForm.showMsg("水中場景不可使用", 1.5f);
                return false;
            }

            return true;
        }


        /// <summary>
        /// Shows or hides the hint marker in this form and the matching marker on the main form
        /// together.
        /// </summary>
        private void ShowRedHint(bool bShow)
        {
            if (Go_RedHint != null)
            {
                g_Func.SetGOActive(Go_RedHint, bShow); 
            }

            if (CMainForm.Instance != null)
            { 
                CMainForm.Instance.SetRedHintShow(bShow);
            }
        }

        #region 物品刪價相關

        /// <summary>
        /// 按下販賣按鈕
        /// </summary>
        private void OnPressSellItemBtn()
        {
            if (m_byUseNo == 0)
            {
                UIHandle.AC_shortMsgForm.showMsg("請選擇想要賣出的物品", 1f);
                return;
            }

            DoSellItem(m_byUseNo); 
        }

        /// <summary>
        /// Clears the selection first, so any failed check leaves nothing selected. For slot 1 to
        /// 50 with a sellable item, it closes the popup, highlights and reselects the slot, and
        /// asks for confirmation with the total SellPrice times quantity. For example, 15 per item
        /// with 4 items shows 60. DoConfirmSell and DoCancel read m_byUseNo, so it must not change
        /// while the dialog is open.
        /// </summary>
        public void DoSellItem(byte byThingGridIdx)
        {
            ushort wItemID = 0;
            byte byQuant = 0;
            int iTotalPrice = 0;
            COneItemData oItem;

            Cplayer player = WL.InGamePlayer;
            if (player == null)
            { 
                return;
            }

            m_byUseNo = 0; // 取消物品選定
            if (byThingGridIdx > 0 && byThingGridIdx <= 50)
            {
                wItemID = player.Thing[byThingGridIdx].ID;
                byQuant = player.Thing[byThingGridIdx].Quant;

                if (!CheckCanSell(byThingGridIdx))
                {
                    return;
                }

                oItem = DataMgrs.ItemData.GetOneItem(wItemID);
                if (oItem.ID == 0)
                { 
                    return;
                }
                 
                if (CMainForm.Instance != null)
                {
                    CMainForm.Instance.ShowPopItemInfo(false);
                }

                ItemImage[byThingGridIdx].DoSwitchSelectionShow(true); 

                m_byUseNo = byThingGridIdx;
                iTotalPrice = oItem.SellPrice * byQuant;
                UIHandle.WarningMsgForm.showMsg(DoConfirmSell, DoCancel, string.Format("[FF0000]{0:G}{1:D}個\n[F9F900]販賣後可獲得[FF0000]{2:D}金幣[F9F900]，是否確定",
                        oItem.Name,
                        byQuant,
                        iTotalPrice)
                        );
            }
        }

        /// <summary>
        /// 開始釣魚
        /// </summary>
        /// <param name="iNo"></param>
        private void DoFishingProcess(int iNo)
        {
            if (iNo <= 0 || iNo > 50)
            {
                return;
            }
            Cplayer player = WL.InGamePlayer;
            if (player == null)
            { 
                return;
            }
            if (player.Thing[iNo].ID == 0)
            {
                return;
            }

            if (WL.GameManager.ThingManage.IsClientLockCheck(iNo, true) != 0)
            {
                return;
            }

            if (!WL.GameManager.ThingManage.ThingIsIdle(iNo))
            {
                UIHandle.AC_shortMsgForm.showMsg("物品鎖定中,無法執行操作", 2f);
                return;
            }

            if (player.isVender || player.isStallPet || player.isStallUtensil)
            {
                UIHandle.AC_shortMsgForm.showMsg("請先結束擺攤，才可以釣魚", 2f);
                return;
            }
            if (!player.isDoFishing)
            {
                player.FishKind = DataMgrs.ItemData.IsFishingTool(player.Thing[iNo].ID);
                player.FishIdx = (byte)iNo;
                player.DoFishing();
                this.Disappear();
            }
            else
            {
                player.UnDoFishing();
            }
        }

        /// <summary>
        /// 檢察是否可以賣出
        /// </summary>
        /// <param name="byThingGridIdx"></param>
        /// <returns></returns>
        private bool CheckCanSell(byte byThingGridIdx)
        {
            bool bResult = false;
            ushort wItemID = 0;
            byte byQuant = 0;
            int iTotalPrice = 0;
            COneItemData oItem;

            Cplayer player = WL.InGamePlayer;
            if (player == null)
            {
                return bResult;
            }

            wItemID = player.Thing[byThingGridIdx].ID;
            byQuant = player.Thing[byThingGridIdx].Quant;
            oItem = DataMgrs.ItemData.GetOneItem(wItemID);
            if (oItem.ID == 0)
            {
                return bResult;
            }

            // The whole Drop flag must be set for the refusal, checked with a mask-and-compare.
            if ((oItem.Restrict & (ushort)E_ItemRestrict.Drop) == (ushort)E_ItemRestrict.Drop)
            {
                UIHandle.AC_shortMsgForm.showMsg("此物品不可販賣", 1f);
                return bResult;
            }

            iTotalPrice = oItem.Price * byQuant;
            if (player.IsOverMaxGold(iTotalPrice))
            {
                UIHandle.AC_shortMsgForm.showMsg("賣出後所獲得金幣將超過上限", 1f);
                return bResult;
            }
            
            bResult = true;
            return bResult;
        }

        /// <summary>
        /// Re-checks at confirmation time because the inventory may have changed while the dialog
        /// was open. It then sends 27/3 with the slot and clears the selection and highlight.
        /// </summary>
        private void DoConfirmSell()
        {
            if (!CheckCanSell(m_byUseNo))
            {
                return;
            }

            WL.GameManager.FConnect.SedMessage(27, 3, CBaseConnect.ByteToChar(m_byUseNo));

            ItemImage[m_byUseNo].DoSwitchSelectionShow(false); 
            m_byUseNo = 0; // 取消物品選定
        }

        /// <summary>
        /// Removes the highlight and selection that DoSellItem set before asking.
        /// </summary>
        private void DoCancel()
        {
            ItemImage[m_byUseNo].DoSwitchSelectionShow(false); 
            m_byUseNo = 0; // 取消物品選定
        }

        #endregion

        /// <summary>
        /// 顯示 主角能力值 及加成
        /// </summary>
        /// <param name="uilabel"></param>
        /// <param name="wAttrVal"></param>
        /// <param name="eAbilityKind"></param>
        private void SetAndShowPlayerAttr(UILabel uilabel, ushort wAttrVal, E_AbilityKind eAbilityKind)
        {
            byte AbilityUpgradeValue = 0;
            int oriValue = 0;
            if (uilabel == null)
            {
                return;
            }

            AbilityUpgradeValue = WL.GameManager.UpgradeAbilityManage.GetAbilityValue(eAbilityKind);

            if (AbilityUpgradeValue == 0)
            {
                uilabel.text = wAttrVal.ToString();
            }
            else
            {
                if (wAttrVal > AbilityUpgradeValue)
                {
                    oriValue = wAttrVal - AbilityUpgradeValue;
                }

                uilabel.text = string.Format("{0:D}+{1:D}",
                    oriValue,
                    AbilityUpgradeValue
                    );
            }
        }

        /// <summary>
        /// 更新 主角能力值
        /// </summary>
        public void UpdatePlayerAttr()
        {
            Cplayer player = WL.InGamePlayer;
            if (player == null)
            {
                return;
            }

            if (currentPlayer > 0)
                return;

            if (Label_Atk != null)
            {
                 SetAndShowPlayerAttr(Label_Atk, player.Atk, E_AbilityKind.E_AbilityKind_ATK);
            }

            if (Label_Def != null)
            {
                SetAndShowPlayerAttr(Label_Def, player.Def, E_AbilityKind.E_AbilityKind_DEF);
            }

            if (Label_Mat != null)
            {
                SetAndShowPlayerAttr(Label_Mat, player.MAtk, E_AbilityKind.E_AbilityKind_MATK);
            }

            if (Label_Mdf != null)
            {
                SetAndShowPlayerAttr(Label_Mdf, player.MDef, E_AbilityKind.E_AbilityKind_MDEF);
            }

            if (Label_Spd != null)
            {
                SetAndShowPlayerAttr(Label_Spd, player.Spd, E_AbilityKind.E_AbilityKind_SPD);
            }
        }

        

        public bool GetVisible()
        {
            return Visible;
        }

        /// <summary>
        /// Clears the hint through the property, so the main form's marker turns off too when it
        /// was on.
        /// </summary>
        public void LogoutDo()
        {
            RedHintShow = false;
        }

        /// <summary>
        /// Layout choices read by OpenPartUI: LP is 1, RP is 2 and All is 3.
        /// </summary>
        private enum E_UIType
        {
            LP = 1,
            RP,
            All
        }
    }

}
