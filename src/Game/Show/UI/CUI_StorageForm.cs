/*
 * Runs a storage window that pairs the player's 50 carried slots, shown in an upper grid, with one
 * lower storage grid taken from the shared storage forms. StorageManager.m_eStorageKind chooses
 * which lower grid is used. On creation LinkAllObjs finds the child objects, wires the buttons by
 * method name and builds all four grids. It then applies the layout, collider, scale and title for
 * the current kind, and Appear repeats the kind-dependent steps each time the window opens. Clicks
 * on carried slots toggle flags in selectVal, while picks in the lower grid live in the storage
 * forms' StorageVal arrays. DoSaveThing and DoDrawThing turn those flags into a server message or
 * a StorageManager call, and Disappear clears them.
 */
using UnityEngine;
using System;
using Game.Type;
using Game.Utility;
using Game.Logic;
using Game.Connect;
using Game.Type.Thing;

namespace Game.Show.UI
{
    /// <summary>
    /// Selection flags are indexed by 1-based slot number throughout: every loop starts at 1, and
    /// index 0 of each flag array is never touched.
    /// </summary>
    public class CUI_StorageForm : CUI_ItemGridForm
    {
        /// <summary>
        /// Root object of the window, taken from FShowObj in LinkAllObjs. SetFormScale uses it
        /// without a null check, so it must be set before any scale change.
        /// </summary>
        private GameObject Form_Storage;

        /// <summary>
        /// Drag component on the root. SetFormScale switches it between locked (small window) and
        /// vertical momentum dragging (big window).
        /// </summary>
        private UIDragObject
            Compo_DragObj;

        /// <summary>
        /// Root collider. SetColliderScale sets its size and center to fit the frame of the current
        /// storage kind.
        /// </summary>
        private BoxCollider FormBoxCol;

        /// <summary>
        /// Frame shared by the 5- and 10-slot layouts. Tf_S5To10_F10 is its Form_S10 child, which
        /// is shown only for the 10-slot layout.
        /// </summary>
        private Transform Tf_S5To10;

        private Transform Tf_S5To10_F10;

        /// <summary>
        /// Frame for the 15/20-slot layouts; FormSizeKindShow only ever hides it.
        /// </summary>
        private Transform Tf_S15To20;

        private Transform Tf_S50;

        /// <summary>
        /// Grid containers found under StorageItems. For S5, S10 and S50, FormSizeKindShow makes
        /// exactly one of them active. Grid5, Grid10 and Grid50 are handed to the lower grid forms
        /// to build their slots in.
        /// </summary>
        private GameObject Go_Grid5;

        private GameObject Go_Grid10;

        private GameObject Go_Grid15;

        private GameObject Go_Grid20;

        private GameObject Go_Grid50;

        /// <summary>
        /// Buttons wired in LinkAllObjs through EventDelegate using method-name strings. Renaming
        /// Disappear, DoDrawThing, DoSaveThing, EnlargeScale or NarrowScale breaks the wiring
        /// without a compile error.
        /// </summary>
        private UIButton
            Btn_Close,
            Btn_ToStorage,
            Btn_ToBody,
            Btn_ScalingUp,
            Btn_ScalingDown;

        /// <summary>
        /// Title label: emptied in LinkAllObjs, then filled for each kind by SetFormNameShow.
        /// </summary>
        private UILabel Lab_Name;

        /// <summary>
        /// 50:748f, 640f, 1f
        /// </summary>
        private readonly Vector3 v_s50 = new Vector3(748f, 640f, 1f);

        /// <summary>
        /// 5_10:748f, 415f, 1f
        /// </summary>
        private readonly Vector3 v_s5_10 = new Vector3(748f, 415f, 1f);

        /// <summary>
        /// 5_10:y:110f
        /// </summary>
        private readonly Vector3 v_s5_10Height = new Vector3(0f, 110f, 0f);

        /// <summary>
        /// 15_20:748f, 480f, 1f
        /// </summary>
        private readonly Vector3 v_s15_20 = new Vector3(748f, 480f, 1f);

        /// <summary>
        /// 15_20:y:80f
        /// </summary>
        private readonly Vector3 v_s15_20Height = new Vector3(0f, 80f, 0f);

        /// <summary>
        /// Current window size. It starts small, changes only in EnlargeScale and NarrowScale, and
        /// Appear does not reset it, so the chosen size carries over between openings.
        /// </summary>
        public E_BigOrSmall
            BorS = E_BigOrSmall.small;

        /// <summary>
        /// Flags for carried slots, indexed by slot number 1 to 50, hence 51 entries. SelectItem
        /// sets them, DoSaveThing reads them, and DoSaveThing, ResetSelectedKind and Disappear
        /// clear them.
        /// </summary>
        public bool[] selectVal = new bool[51];

        /// <summary>
        /// The three grid properties return forms held by UIHandle rather than fields of this
        /// class. Several methods below null-check them before use.
        /// </summary>
        public CUI_Storage5in1Form.CUI_StorageGrid50Form StorageGrid
        {
            get
            {
                return UIHandle.UI_StorageGrid50Form;
            }
        }

        /// <summary>
        /// Besides the 10-slot cupboard, the store, potion and medical boxes also use this grid,
        /// for display, saving and drawing.
        /// </summary>
        public CUI_Storage5in1Form.CUI_StorageGrid10Form BigCupboardGrid
        {
            get
            {
                return UIHandle.UI_StorageGrid10Form;
            }
        }

        public CUI_Storage5in1Form.CUI_StorageGrid5Form SmallCupboardGrid
        {
            get
            {
                return UIHandle.UI_StorageGrid5Form;
            }
        }

        /// <summary>
        /// Item source for the base grid: the in-game player's Thing array, or null when there is
        /// no player.
        /// </summary>
        protected override CBaseThing[] FRefThingAry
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
            get { return -354f; }
        }

        public override float C_GridStartY
        {
            get { return 272f; }
        }

        public override string MyObjName
        {
            get { return "Form_Storage"; }
        }

        /// <summary>
        /// Creation only links objects and builds grids; nothing happens if the shown object does
        /// not exist yet.
        /// </summary>
        public override void OnCreateDo()
        {
            LinkAllObjs();
        }

        /// <summary>
        /// On a show-state change from the base class, refreshes the images of UIHandle.UI_ItemForm
        /// rather than this form's own.
        /// </summary>
        public override void OnShowStateChange()
        {
            UIHandle.UI_ItemForm.UpdateItemImage();
        }

        /// <summary>
        /// The base call refreshes the carried grid. The lower grid is then refreshed by kind, and
        /// the three box kinds share BigCupboardGrid. S15 and S20 match no case, so only the
        /// carried grid updates for them.
        /// </summary>
        public override void UpdateItemImage()
        {
            base.UpdateItemImage();

            // The lower grids are skipped while hidden, though the base refresh above still ran.
            if (!m_oShow)
            {
                return;
            }
            switch (WL.GameManager.StorageManager.m_eStorageKind)
            {
                case E_StorageKind.S50:
                    {
                        StorageGrid.UpdateItemImage();
                    } break;
                case E_StorageKind.S10:
                case E_StorageKind.StoreBox:
                case E_StorageKind.PotionBox:
                case E_StorageKind.MedicalBox:
                    BigCupboardGrid.UpdateItemImage();
                    break;
                case E_StorageKind.S5:
                    SmallCupboardGrid.UpdateItemImage();
                    break;
            }
        }

        /// <summary>
        /// Sets the base flag m_bCloseDestroyed when Unity first runs the component.
        /// </summary>
        void Start()
        {
            m_bCloseDestroyed = true;
        }

        /// <summary>
        /// Each child lookup is guarded, so a missing child leaves its field null instead of
        /// throwing. The steps after the lookups assume the root was found, which the early return
        /// guarantees.
        /// </summary>
        private void LinkAllObjs()
        {
            // A destroyed or unassigned object converts to false through Unity's bool operator, so
            // nothing is linked until the shown object exists.
            if (!FShowObj)
            {
                return;
            }
            Form_Storage = FShowObj;
            // Resets the root to its parent's origin; SetFormScale at the end of this method moves
            // it to the spot for the current size.
            Form_Storage.transform.localPosition = Vector3.zero;
            //
            Transform child;
            Transform tfForm = Form_Storage.transform;

            Compo_DragObj = Form_Storage.GetComponent<UIDragObject>();//clik form

            FormBoxCol = Form_Storage.GetComponent<BoxCollider>();

            //UI_Button
            child = tfForm.Find("Btn_Close");
            if (child != null)
            {
                Btn_Close = child.GetComponent<UIButton>();
                if (Btn_Close != null)
                {
                    Btn_Close.onClick.Add(new EventDelegate(this, "Disappear"));
                }
            }
            child = tfForm.Find("Btn_ToBody");
            if (child != null)
            {
                Btn_ToBody = child.GetComponent<UIButton>();
                if (Btn_ToBody != null)
                {
                    Btn_ToBody.onClick.Add(new EventDelegate(this, "DoDrawThing"));
                }
            }
            child = tfForm.Find("Btn_ToStorage");
            if (child != null)
            {
                Btn_ToStorage = child.GetComponent<UIButton>();
                if (Btn_ToStorage != null)
                {
                    Btn_ToStorage.onClick.Add(new EventDelegate(this, "DoSaveThing"));
                }
            }
            child = tfForm.Find("Btn_Enlarge");
            if (child != null)
            {
                Btn_ScalingUp = child.GetComponent<UIButton>();
                if (Btn_ScalingUp != null)
                {
                    Btn_ScalingUp.onClick.Add(new EventDelegate(this, "EnlargeScale"));
                    // The enlarge button starts hidden; SetFormScale at the end of this method
                    // sets both scaling buttons' visibility from BorS anyway.
                    Game.Utility.g_Func.SetGOActive(Btn_ScalingUp, false);
                }
            }
            child = tfForm.Find("Btn_Narrow");
            if (child != null)
            {
                Btn_ScalingDown = child.GetComponent<UIButton>();
                if (Btn_ScalingDown != null)
                {
                    Btn_ScalingDown.onClick.Add(new EventDelegate(this, "NarrowScale"));
                }
            }

            //UI_Label
            child = tfForm.Find("Label_Name");
            if (child != null)
            {
                Lab_Name = child.GetComponent<UILabel>();
                if (Lab_Name != null)
                {
                    // Cleared so the label stays blank for any kind SetFormNameShow does not name.
                    Lab_Name.text = string.Empty;
                }
            }
            //
            child = tfForm.Find("Storage_5_10");
            if (child != null)
            {
                Tf_S5To10 = child;
                // Form_S10 is looked up under Storage_5_10, not under the root, because it is
                // nested in that frame.
                child = Tf_S5To10.Find("Form_S10");
                if (child != null)
                {
                    Tf_S5To10_F10 = child;
                }
            }
            child = tfForm.Find("Storage_15_20");
            if (child != null)
            {
                Tf_S15To20 = child;
            }
            child = tfForm.Find("Storage_50");
            if (child != null)
            {
                Tf_S50 = child;
            }
            //Grid
            child = tfForm.Find("StorageItems/Grid5");
            if (child != null)
            {
                Go_Grid5 = child.gameObject;
            }
            child = tfForm.Find("StorageItems/Grid10");
            if (child != null)
            {
                Go_Grid10 = child.gameObject;
            }
            child = tfForm.Find("StorageItems/Grid15");
            if (child != null)
            {
                Go_Grid15 = child.gameObject;
            }
            child = tfForm.Find("StorageItems/Grid20");
            if (child != null)
            {
                Go_Grid20 = child.gameObject;
            }
            child = tfForm.Find("StorageItems/Grid50");
            if (child != null)
            {
                Go_Grid50 = child.gameObject;
            }



            // The carried grid is built on the root with this form's FirstGridInitDelg, and each
            // lower grid inside its own container with its own form's delegate. Clicks on lower
            // slots therefore go to those forms, not to SelectItem. The paired size arguments
            // multiply to 50, 50, 10 and 5, matching the slot counts of each grid.
            DoCreateGrids(Form_Storage, FirstGridInitDelg, E_FormType.StorageAbove, E_Itemkind.Body, 0, 0f,10, 5, false, true);
            StorageGrid.DoCreateGrids(Go_Grid50, StorageGrid.FirstGridInitDelg, E_FormType.Storage50, E_Itemkind.GarageSpace,  0f, 0f, 10, 5, false, true);
            BigCupboardGrid.DoCreateGrids(Go_Grid10,BigCupboardGrid.FirstGridInitDelg, E_FormType.Storage10,E_Itemkind.BigCupboardSaveItem, 0f, 0f, 10, 1, false, false);
            SmallCupboardGrid.DoCreateGrids(Go_Grid5,SmallCupboardGrid.FirstGridInitDelg,E_FormType.Storage5,E_Itemkind.SmallCupboardSaveItem, 0f, 0f,5, 1, false, false);
            // The layout steps run after every grid exists. SetShowObj may call SetItemContents,
            // and SetFormScale needs Form_Storage, which was set above.
            SetShowObj();
            SetColliderScale();
            SetFormScale();
            SetFormNameShow();
        }

        /// <summary>
        /// Sends the carried slots flagged in selectVal into the current storage. For the 50-slot
        /// room the request is built here: WordToChar(m_UseFurIdx), then one ByteToChar per
        /// selected slot in ascending order, sent as message 62/18. For example, picking slots 3
        /// and 7 sends WordToChar(idx) + ByteToChar(3) + ByteToChar(7). Other kinds hand the whole
        /// flag array to StorageManager.
        /// </summary>
        private void DoSaveThing()
        {
            switch (WL.GameManager.StorageManager.m_eStorageKind)
            {
                case E_StorageKind.S50:
                    string sSaveThings = string.Empty;
                    // Loops over the fixed carried range 1 to 50, not a storage capacity.
                    for (int i = 1; i <= 50; i++)
                    {
                        if (selectVal[i])
                        {
                            sSaveThings += CBaseConnect.ByteToChar((byte)i);
                        }
                    }
                    // With nothing selected, no message is sent and a short notice asks the player
                    // to choose items in the upper grid.
                    if (!string.IsNullOrEmpty(sSaveThings))
                    {
                        WL.GameManager.FConnect.SedMessage(62, 18, CBaseConnect.WordToChar(StorageGrid.m_UseFurIdx) + sSaveThings);
                    }
                    else
                    {
                        UIHandle.AC_shortMsgForm.showMsg("請在上方選擇想要儲存的物品",2f);
                    }
                    break;
                case E_StorageKind.S5:
                    // Cupboards pass their capacity constant along with the flags; the three box
                    // kinds share DoSaveItemMulti without one.
                    WL.GameManager.StorageManager.SaveCupBoardItemMulti(selectVal, CConst.Const.AMT_Storage5InGame);
                    break;
                case E_StorageKind.S10:
                    WL.GameManager.StorageManager.SaveCupBoardItemMulti(selectVal, CConst.Const.AMT_Storage10InGame);
                    break;
                case E_StorageKind.StoreBox:
                case E_StorageKind.PotionBox:
                case E_StorageKind.MedicalBox:
                    WL.GameManager.StorageManager.DoSaveItemMulti(selectVal);
                    break;
            }

            // Runs for every kind, whether or not anything was sent. It hides the item popup,
            // clears all 50 flags and turns SelectSwitch marks on the main item form back to None.
            CMainForm.Instance.ShowPopItemInfo(false, null, E_PopInfoShowkind.None, true);
            for (int i = 1; i <= 50; i++)
            {
                selectVal[i] = false;
                if (UIHandle.UI_ItemForm.ItemImage[i].SelectedKind == BaseSelectKind.SelectSwitch)
                {
                    UIHandle.UI_ItemForm.ItemImage[i].SelectedKind = BaseSelectKind.None;
                }
            }
        }

        /// <summary>
        /// Moves the items flagged in the lower grid's StorageVal back to the carried inventory.
        /// The 50-slot case mirrors DoSaveThing, using message 62/19 and slots up to
        /// AMT_Storage50InGame. Cupboards call DoRvItemMulti and boxes call DoGetItemMulti. Each
        /// branch clears only its own grid's flags, whereas DoSaveThing clears only the carried
        /// ones.
        /// </summary>
        private void DoDrawThing()
        {
            switch (WL.GameManager.StorageManager.m_eStorageKind)
            {
                case E_StorageKind.S50:
                    string sDrawThings = string.Empty;
                    // The upper bound is the 50-room capacity constant because the flags come from
                    // StorageGrid, not selectVal.
                    for (int i = 1; i <= CConst.Const.AMT_Storage50InGame; i++)
                    {
                        if (StorageGrid.StorageVal[i])
                        {
                            sDrawThings += CBaseConnect.ByteToChar((byte)i);
                        }
                    }
                    if (sDrawThings != string.Empty)
                    {
                        WL.GameManager.FConnect.SedMessage(62, 19, CBaseConnect.WordToChar(StorageGrid.m_UseFurIdx) + sDrawThings);
                    }
                    else
                    {
                        UIHandle.AC_shortMsgForm.showMsg("請在下方選擇想要提領的物品",2f);
                    }
                    // Cleared even when nothing was selected and no message went out.
                    for (int i = 1; i <= CConst.Const.AMT_Storage50InGame; i++)
                    {
                        StorageGrid.StorageVal[i] = false;
                        if (StorageGrid.ItemImage[i].SelectedKind == BaseSelectKind.SelectSwitch)
                        {
                            StorageGrid.ItemImage[i].SelectedKind = BaseSelectKind.None;
                        }
                    }
                    break;
                case E_StorageKind.S5:
                    // The same capacity constant bounds both the request and the clearing loop
                    // below.
                    WL.GameManager.StorageManager.DoRvItemMulti(SmallCupboardGrid.StorageVal, CConst.Const.AMT_Storage5InGame);
                    for (int i = 1; i <= CConst.Const.AMT_Storage5InGame; i++)
                    {
                        SmallCupboardGrid.StorageVal[i] = false;
                        if (SmallCupboardGrid.ItemImage[i].SelectedKind == BaseSelectKind.SelectSwitch)
                        {
                            SmallCupboardGrid.ItemImage[i].SelectedKind = BaseSelectKind.None;
                        }
                    }
                    break;
                case E_StorageKind.S10:
                    WL.GameManager.StorageManager.DoRvItemMulti(BigCupboardGrid.StorageVal, CConst.Const.AMT_Storage10InGame);
                    for (int i = 1; i <= CConst.Const.AMT_Storage10InGame; i++)
                    {
                        BigCupboardGrid.StorageVal[i] = false;
                        if (BigCupboardGrid.ItemImage[i].SelectedKind == BaseSelectKind.SelectSwitch)
                        {
                            BigCupboardGrid.ItemImage[i].SelectedKind = BaseSelectKind.None;
                        }
                    }
                    break;
                case E_StorageKind.StoreBox:
                    // The three box kinds make the same call on the shared 10-slot grid;
                    // UnLockStorageGrid then clears its flags and marks.
                    WL.GameManager.StorageManager.DoGetItemMulti(BigCupboardGrid.StorageVal, CConst.Const.AMT_Storage10InGame);
                    UnLockStorageGrid();
                    break;
                case E_StorageKind.PotionBox:
                    WL.GameManager.StorageManager.DoGetItemMulti(BigCupboardGrid.StorageVal, CConst.Const.AMT_Storage10InGame);
                    UnLockStorageGrid();
                    break;
                case E_StorageKind.MedicalBox:
                    WL.GameManager.StorageManager.DoGetItemMulti(BigCupboardGrid.StorageVal, CConst.Const.AMT_Storage10InGame);
                    UnLockStorageGrid();
                    break;
            }

            // Hides the item popup for every kind, including kinds no case handles.
            CMainForm.Instance.ShowPopItemInfo(false, null, E_PopInfoShowkind.None, true);
        }
        /// <summary>
        /// Clears the flags and SelectSwitch marks for slots 1 to AMT_Storage10InGame on the shared
        /// 10-slot grid; called after each box draw.
        /// </summary>
        void UnLockStorageGrid()
        {
            for (int i = 1; i <= CConst.Const.AMT_Storage10InGame; i++)
            {
                BigCupboardGrid.StorageVal[i] = false;
                if (BigCupboardGrid.ItemImage[i].SelectedKind == BaseSelectKind.SelectSwitch)
                {
                    BigCupboardGrid.ItemImage[i].SelectedKind = BaseSelectKind.None;
                }
            }
        }

        /// <summary>
        /// Both handlers can be called repeatedly: the state only ever moves one way, and
        /// SetFormScale reapplies the layout in either case.
        /// </summary>
        private void EnlargeScale()
        {
            if (BorS == E_BigOrSmall.small)
            {
                BorS = E_BigOrSmall.big;
            }
            SetFormScale();
        }

        private void NarrowScale()
        {
            if (BorS == E_BigOrSmall.big)
            {
                BorS = E_BigOrSmall.small;
            }
            SetFormScale();
        }

        /// <summary>
        /// Small: 0.7 scale, dragging off with zero movement, enlarge button shown. Big: full
        /// scale, vertical-only dragging with momentum and spring, narrow button shown. Both cases
        /// keep the current z position.
        /// </summary>
        private void SetFormScale()
        {
            if (BorS == E_BigOrSmall.small)
            {
                Form_Storage.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
                // The small window sits 130 to the right of center and cannot be dragged.
                Form_Storage.transform.localPosition = new Vector3(130f, 0f, Form_Storage.transform.localPosition.z);
                if (Compo_DragObj != null)
                {
                    Compo_DragObj.dragEffect = UIDragObject.DragEffect.None;
                    Compo_DragObj.dragMovement = new Vector3(0f, 0f, 0f);
                }
                Game.Utility.g_Func.SetGOActive(Btn_ScalingUp, true);
                Game.Utility.g_Func.SetGOActive(Btn_ScalingDown, false);
            }
            else
            {
                Form_Storage.transform.localScale = Vector3.one;
                // The big window sits 90 below center, and a (0, 1, 0) drag movement lets it move
                // only vertically.
                Form_Storage.transform.localPosition = new Vector3(0f, -90f, Form_Storage.transform.localPosition.z);
                if (Compo_DragObj != null)
                {
                    Compo_DragObj.dragEffect = UIDragObject.DragEffect.MomentumAndSpring;
                    Compo_DragObj.dragMovement = new Vector3(0f, 1f, 0f);
                }
                Game.Utility.g_Func.SetGOActive(Btn_ScalingUp, false);
                Game.Utility.g_Func.SetGOActive(Btn_ScalingDown, true);
            }
        }

        /// <summary>
        /// Sets the dragged slot's CustomDragDropItem m_fScale to the factor the window is scaled
        /// by (0.7 small, 1 big), so the value is in place before the base onDragStart runs. Slots
        /// without that component go straight to onDragStart.
        /// </summary>
        private void OnDragBegin(GameObject go)
        {
            CustomDragDropItem go_DragDrop = go.GetComponent<CustomDragDropItem>();

            if (go_DragDrop != null)
            {
                if (BorS == E_BigOrSmall.small)
                {
                    go_DragDrop.m_fScale = 0.7f;
                }
                else
                {
                    go_DragDrop.m_fScale = 1f;
                }
            }


            onDragStart(go);
        }

        /// <summary>
        /// Reapplies the layout, collider, selection reset and title on every opening, because each
        /// of these reads the current storage kind. The window size from BorS is kept as it was.
        /// </summary>
        public override void Appear()
        {
            base.Appear();

            // The kind-dependent steps need the window object; before it exists, only the base
            // Appear runs.
            if (FShowObj)
            {
                SetShowObj();
                SetColliderScale();
                ResetSelectedKind();
                SetFormNameShow();
            }
        }

        /// <summary>
        /// Clears all carried-slot flags and marks, then those of the lower grid for S50, S10 or
        /// S5. The box kinds and S15/S20 leave the lower grid's flags as they are.
        /// </summary>
        private void ResetSelectedKind()
        {
            for (int i = 1; i <= 50; i++)
            {
                selectVal[i] = false;
                if (UIHandle.UI_ItemForm.ItemImage[i].SelectedKind == BaseSelectKind.SelectSwitch)
                {
                    UIHandle.UI_ItemForm.ItemImage[i].SelectedKind = BaseSelectKind.None;
                }
            }
            switch (WL.GameManager.StorageManager.m_eStorageKind)
            {
                case E_StorageKind.S50:
                    if (StorageGrid != null)
                    {
                        for (int i = 1; i <= CConst.Const.AMT_Storage50InGame; i++)
                        {
                            StorageGrid.StorageVal[i] = false;
                            if (StorageGrid.ItemImage[i].SelectedKind == BaseSelectKind.SelectSwitch)
                            {
                                StorageGrid.ItemImage[i].SelectedKind = BaseSelectKind.None;
                            }
                        }
                    }
                    break;
                case E_StorageKind.S20:
                    break;
                case E_StorageKind.S15:
                    break;
                case E_StorageKind.S10:
                    if (BigCupboardGrid != null)
                    {
                        for (int i = 1; i <= CConst.Const.AMT_Storage10InGame; i++)
                        {
                            BigCupboardGrid.StorageVal[i] = false;
                            if (BigCupboardGrid.ItemImage[i].SelectedKind == BaseSelectKind.SelectSwitch)
                            {
                                BigCupboardGrid.ItemImage[i].SelectedKind = BaseSelectKind.None;
                            }
                        }
                    }
                    break;
                case E_StorageKind.S5:
                    if (SmallCupboardGrid != null)
                    {
                        for (int i = 1; i <= CConst.Const.AMT_Storage5InGame; i++)
                        {
                            SmallCupboardGrid.StorageVal[i] = false;
                            if (SmallCupboardGrid.ItemImage[i].SelectedKind == BaseSelectKind.SelectSwitch)
                            {
                                SmallCupboardGrid.ItemImage[i].SelectedKind = BaseSelectKind.None;
                            }
                        }
                    }
                    break;
            }
        }


        /// <summary>
        /// Chooses the layout for each kind. S10 and S5 also have StorageManager fill the contents
        /// through SetItemContents. The box kinds reuse the 10-slot layout without that call, and
        /// S50 only sets its layout.
        /// </summary>
        private void SetShowObj()
        {
            switch (WL.GameManager.StorageManager.m_eStorageKind)
            {
                case E_StorageKind.S50:
                    FormSizeKindShow(E_StorageKind.S50);
                    break;
                case E_StorageKind.S10:
                    FormSizeKindShow(E_StorageKind.S10);
                    WL.GameManager.StorageManager.SetItemContents();
                    break;
                case E_StorageKind.S5:
                    FormSizeKindShow(E_StorageKind.S5);
                    WL.GameManager.StorageManager.SetItemContents();
                    break;
                case E_StorageKind.StoreBox:
                case E_StorageKind.PotionBox:
                case E_StorageKind.MedicalBox:
                    FormSizeKindShow(E_StorageKind.S10);
                    break;
            }
        }

        /// <param name="SizeKind"></param>
        private void FormSizeKindShow(E_StorageKind SizeKind)
        {
            // For S5 the shared 5/10 frame stays on but its Form_S10 part is hidden; S10 shows
            // both. S50 shows only the 50-slot frame and Grid50, leaving Form_S10 as it is since
            // its parent frame is hidden. S15 and S20 change nothing.
            switch (SizeKind)
            {
                case E_StorageKind.S5:
                    Game.Utility.g_Func.SetGOActive(Tf_S5To10, true);
                    Game.Utility.g_Func.SetGOActive(Tf_S5To10_F10, false);
                    Game.Utility.g_Func.SetGOActive(Tf_S15To20, false);
                    Game.Utility.g_Func.SetGOActive(Tf_S50, false);
                    Game.Utility.g_Func.SetGOActive(Go_Grid5, true);
                    Game.Utility.g_Func.SetGOActive(Go_Grid10, false);
                    Game.Utility.g_Func.SetGOActive(Go_Grid15, false);
                    Game.Utility.g_Func.SetGOActive(Go_Grid20, false);
                    Game.Utility.g_Func.SetGOActive(Go_Grid50, false);
                    break;
                case E_StorageKind.S10:
                    Game.Utility.g_Func.SetGOActive(Tf_S5To10, true);
                    Game.Utility.g_Func.SetGOActive(Tf_S5To10_F10, true);
                    Game.Utility.g_Func.SetGOActive(Tf_S15To20, false);
                    Game.Utility.g_Func.SetGOActive(Tf_S50, false);
                    Game.Utility.g_Func.SetGOActive(Go_Grid5, false);
                    Game.Utility.g_Func.SetGOActive(Go_Grid10, true);
                    Game.Utility.g_Func.SetGOActive(Go_Grid15, false);
                    Game.Utility.g_Func.SetGOActive(Go_Grid20, false);
                    Game.Utility.g_Func.SetGOActive(Go_Grid50, false);
                    break;
                case E_StorageKind.S15:
                    break;
                case E_StorageKind.S20:
                    break;
                case E_StorageKind.S50:
                    Game.Utility.g_Func.SetGOActive(Tf_S5To10, false);
                    Game.Utility.g_Func.SetGOActive(Tf_S15To20, false);
                    Game.Utility.g_Func.SetGOActive(Tf_S50, true);
                    Game.Utility.g_Func.SetGOActive(Go_Grid5, false);
                    Game.Utility.g_Func.SetGOActive(Go_Grid10, false);
                    Game.Utility.g_Func.SetGOActive(Go_Grid15, false);
                    Game.Utility.g_Func.SetGOActive(Go_Grid20, false);
                    Game.Utility.g_Func.SetGOActive(Go_Grid50, true);
                    break;
            }
        }

        /// <summary>
        /// Handles a click on a carried slot, whose object name is its slot number.
        /// </summary>
        private void SelectItem(GameObject go_itemGridIdx)
        {
            if (!FShowObj)
            {
                return;
            }

            // Read once; the checks below use this player's Thing entry at the clicked slot.
            Cplayer Player = WL.InGamePlayer;

            string sItemIdx = go_itemGridIdx.name;
            int iMyItemSlotIdx;
            // A non-numeric slot name is logged and the click is ignored.
            bool isSuccess = Int32.TryParse(sItemIdx, out iMyItemSlotIdx);
            if (!isSuccess)
            {
                WL.DebugLog.AddLog("無效索引值");
                return;
            }
            // An empty slot (ID 0 on the main item form) does nothing, not even a popup.
            if (UIHandle.UI_ItemForm.ItemImage[iMyItemSlotIdx].ID == 0)
            {
                return;
            }
            // The popup opens before the checks below, so a refused item still shows its info. The
            // small window always uses BankSmall with false. The big window uses BankBig, passing
            // true only for slots up to AMT_Storage25InGame and false for higher slots.
            if (BorS == E_BigOrSmall.small)
            {
                CMainForm.Instance.ShowPopItemInfo(true, ItemImage[iMyItemSlotIdx], E_PopInfoShowkind.BankSmall, false);
            }
            else if (iMyItemSlotIdx <= CConst.Const.AMT_Storage25InGame)
            {
                CMainForm.Instance.ShowPopItemInfo(true, ItemImage[iMyItemSlotIdx], E_PopInfoShowkind.BankBig, true);
            }
            else
            {
                CMainForm.Instance.ShowPopItemInfo(true, ItemImage[iMyItemSlotIdx], E_PopInfoShowkind.BankBig, false);
            }
            // An item with a nonzero isUsed cannot be picked; a notice asks the player to put it
            // away first.
            if (Player.Thing[iMyItemSlotIdx].isUsed != 0)
            {
                UIHandle.AC_shortMsgForm.showMsg("請先將東西收起來，才可以存入！",2f);
                return;
            }
            // Items with this ID are refused with a notice.
            if (Player.Thing[iMyItemSlotIdx].ID == 39111)
            {
                UIHandle.AC_shortMsgForm.showMsg("此物品不得存放",2f);
                return;
            }
            // A nonzero lock-check result returns without any notice from this method.
            if (WL.GameManager.ThingManage.IsClientLockCheck(iMyItemSlotIdx, true, 31) != 0)
            {
                return;
            }
            // Items that are not idle are refused with a locked notice.
            if (!WL.GameManager.ThingManage.ThingIsIdle(iMyItemSlotIdx))
            {
                UIHandle.AC_shortMsgForm.showMsg("物品鎖定中,無法執行操作",2f);
                return;
            }
            // Toggles the mark between None and SelectSwitch and mirrors it in selectVal. Any
            // other mark is left as it is, and selectVal does not change.
            if (UIHandle.UI_ItemForm.ItemImage[iMyItemSlotIdx].SelectedKind == Game.Type.BaseSelectKind.None)
            {
                UIHandle.UI_ItemForm.ItemImage[iMyItemSlotIdx].SelectedKind = Game.Type.BaseSelectKind.SelectSwitch;
                selectVal[iMyItemSlotIdx] = true;
            }
            else if (UIHandle.UI_ItemForm.ItemImage[iMyItemSlotIdx].SelectedKind == Game.Type.BaseSelectKind.SelectSwitch)
            {
                UIHandle.UI_ItemForm.ItemImage[iMyItemSlotIdx].SelectedKind = Game.Type.BaseSelectKind.None;
                selectVal[iMyItemSlotIdx] = false;
            }
        }

        /// <summary>
        /// Attaches click, drag-end and drag-start handlers to the slot held in the base field
        /// go_ItemGrid, each given that slot's object as its argument. The handlers are named by
        /// strings, so they must match SelectItem, the base onDragEnd and OnDragBegin.
        /// </summary>
        private void FirstGridInitDelg()
        {
            UIEventTrigger go_ItemGridGroup = go_ItemGrid.GetComponent<UIEventTrigger>();
            if (go_ItemGridGroup != null)
            {
                EventDelegate EG_ItemClick = new EventDelegate(this, "SelectItem");
                EG_ItemClick.parameters[0] = new EventDelegate.Parameter(go_ItemGrid, "gameObject");
                go_ItemGridGroup.onClick.Add(EG_ItemClick);
                EventDelegate EG_DragEnd = new EventDelegate(this, "onDragEnd");
                EG_DragEnd.parameters[0] = new EventDelegate.Parameter(go_ItemGrid, "gameObject");
                go_ItemGridGroup.onDragEnd.Add(EG_DragEnd);
                EventDelegate EG_DragBegin = new EventDelegate(this, "OnDragBegin");
                EG_DragBegin.parameters[0] = new EventDelegate.Parameter(go_ItemGrid, "gameObject");
                go_ItemGridGroup.onDragStart.Add(EG_DragBegin);
            }

            ItemImage[1].GroupedToggle.group = 105;
        }

        /// <summary>
        /// Does nothing when already hidden. Before base.Disappear it switches off the selection
        /// display on every 50-room slot, whatever the kind. Afterward it clears carried flags and
        /// marks, then those of the lower grid for S50, S10 or S5, and hides the popup.
        /// </summary>
        public override void Disappear()
        {
            if (!m_oShow)
            {
                return;
            }
            // Bounded by the 50-room capacity and runs for every storage kind, since the check is
            // on the grid, not the kind.
            if (StorageGrid != null && StorageGrid.ItemImage != null)
            {
                for (int i = 1; i <= CConst.Const.AMT_Storage50InGame; i++)
                {
                    if (StorageGrid.ItemImage[i] != null)
                    {
                        StorageGrid.ItemImage[i].DoSwitchSelectionShow(false);
                    }

                }
            }
            base.Disappear();

            // Clears every mark still in SelectSwitch on the main item form and all 50 carried
            // flags.
            for (int i = 1; i <= 50; i++)
            {
                if (UIHandle.UI_ItemForm.ItemImage[i].SelectedKind == Game.Type.BaseSelectKind.SelectSwitch)
                {
                    UIHandle.UI_ItemForm.ItemImage[i].SelectedKind = Game.Type.BaseSelectKind.None;
                }
                selectVal[i] = false;
            }

            switch (WL.GameManager.StorageManager.m_eStorageKind)
            {
                case E_StorageKind.S50:
                    if (StorageGrid != null && StorageGrid.ItemImage != null)
                    {
                        for (int i = 1; i <= CConst.Const.AMT_Storage50InGame; i++)
                        {
                            if (StorageGrid.ItemImage[i].SelectedKind == BaseSelectKind.SelectSwitch)
                            {
                                StorageGrid.ItemImage[i].SelectedKind = BaseSelectKind.None;
                            }
                            StorageGrid.StorageVal[i] = false;
                        }
                    }
                    break;
                case E_StorageKind.S10:
                    if (BigCupboardGrid != null)
                    {
                        for (int i = 1; i <= CConst.Const.AMT_Storage10InGame; i++)
                        {
                            BigCupboardGrid.StorageVal[i] = false;
                            if (BigCupboardGrid.ItemImage[i].SelectedKind == BaseSelectKind.SelectSwitch)
                            {
                                BigCupboardGrid.ItemImage[i].SelectedKind = BaseSelectKind.None;
                            }
                        }
                    }
                    break;
                case E_StorageKind.S5:
                    if (SmallCupboardGrid != null)
                    {
                        for (int i = 1; i <= CConst.Const.AMT_Storage5InGame; i++)
                        {
                            SmallCupboardGrid.StorageVal[i] = false;
                            if (SmallCupboardGrid.ItemImage[i].SelectedKind == BaseSelectKind.SelectSwitch)
                            {
                                SmallCupboardGrid.ItemImage[i].SelectedKind = BaseSelectKind.None;
                            }
                        }
                    }
                    break;
            }

            // Passing false with null hides any item popup left open by slot clicks.
            CMainForm.Instance.ShowPopItemInfo(false, null, E_PopInfoShowkind.None, true);
        }
        /// <summary>
        /// 設置顯示名稱
        /// </summary>
        public void SetFormNameShow()
        {
            // Each title names the kind and its slot count. S15 and S20 have no title, so the
            // label keeps its previous text.
            if (Lab_Name != null)
            {
                switch (WL.GameManager.StorageManager.m_eStorageKind)
                {
                    case E_StorageKind.S50:
                        Lab_Name.text = "儲藏室(50格)";
                        break;
                    case E_StorageKind.S10:
                        Lab_Name.text = "大櫥櫃(10格)";
                        break;
                    case E_StorageKind.S5:
                        Lab_Name.text = "小櫥櫃(5格)";
                        break;
                    case E_StorageKind.StoreBox:
                        Lab_Name.text = "材料櫃(10格)";
                        break;
                    case E_StorageKind.PotionBox:
                        Lab_Name.text = "藥水收納櫃(10格)";
                        break;
                    case E_StorageKind.MedicalBox:
                        Lab_Name.text = "醫藥箱(10格)";
                        break;
                }
            }
        }

        private void SetColliderScale()
        {
            // Sizes the root collider to the visible frame. S50: 748x640 centered at zero,
            // spanning y -320 to 320. The 5/10-slot kinds: 748x415 centered at y 110, spanning
            // -97.5 to 317.5. S15/S20: 748x480 centered at y 80, spanning -160 to 320. The shorter
            // frames thus keep nearly the same top edge and lose height at the bottom. Without a
            // collider, nothing changes.
            if (FormBoxCol == null)
            {
                return;
            }
            switch (WL.GameManager.StorageManager.m_eStorageKind)
            {
                case E_StorageKind.S50:
                    FormBoxCol.size = v_s50;
                    FormBoxCol.center = Vector3.zero;
                    break;
                case E_StorageKind.S5:
                case E_StorageKind.S10:
                case E_StorageKind.StoreBox:
                case E_StorageKind.PotionBox:
                case E_StorageKind.MedicalBox:
                    FormBoxCol.center = v_s5_10Height;
                    FormBoxCol.size = v_s5_10;
                    break;
                case E_StorageKind.S15:
                case E_StorageKind.S20:
                    FormBoxCol.center = v_s15_20Height;
                    FormBoxCol.size = v_s15_20;
                    break;
            }
        }
    }
}
