/*
 * Binds a UI grid cell to one slot of the player's item storage and keeps the cell's widgets in
 * line with the item found there. HandleCreate reuses or creates an instance, registers it in a
 * static list and sets its slot index and storage kind; the GameObject overload also links the
 * cell's child sprites, label, collider, drag handler and toggle. Every item property reads
 * through GetReferenceThing, which looks the item up by kind and index only while nothing is
 * cached, and each property returns a zero-like default when no item is found. Changing the static
 * player clears the cached item of every registered instance, and the DoCorrect methods then
 * redraw icon, selection, lock, background and collider from the item's id and grid size.
 */
using UnityEngine;
using Game.Type;
using Game.Utility;
using System.Collections.Generic;
using static Game.Data.DataMgrs;
using Game.Type.Thing;
using static Game.Logic.UIHandle;


/// <summary>
/// 用于身上装备窗体UI身上装备格子<para></para>
/// 仓库相关<para></para>
/// 其他穿戴任何装备的客户端对象<para></para>
/// CTGA_EG 的前身
/// </summary>
public partial class CTCY_EquipImage : CBaseClientObj
{
    /// <summary> 物品类型 </summary>
    private E_Itemkind mItemKind;
    /// <summary> 物品格子 索引 </summary>
    protected int mIndex = 0;

    /// <summary> 关联的物品 </summary>
    private CBaseThing mThingReference = null;


    /// <summary>
    /// Registry of instances made through DoGetImg, left again in OnDestroy; the PPL setter walks
    /// it to drop each cached item when the player changes.
    /// </summary>
    static private List<CTCY_EquipImage> FImgList = new List<CTCY_EquipImage>();
    public int Index { get { return mIndex; } }
    /// <summary> 关联的数据奉献者 </summary>
    static private Cplayer mPPL = null;
    /// <summary> 关联绑定的数据奉献者。在数据模块推送后，该静态属性会自动赋值（需在前置订阅中绑定奉献者数据） </summary>
    static public Cplayer PPL
    {
        // Falls back to WL.InGamePlayer on a read while no player is set, so a plain getter call
        // can be what fills the field.
        get
        {
            if (mPPL == null)
            {
                mPPL = WL.InGamePlayer;
            }
            return mPPL;
        }
        // Assigning the current player does nothing; a different value, null included, clears the
        // cached item of every registered cell so each one resolves again against the new player
        // on its next read.
        set
        {
            if (mPPL != value)
            {
                mPPL = value;
                for (int a = 0; a < FImgList.Count; a++) { FImgList[a].SetReferenceThing(null); }
            }
        }
    }

    /// <summary> 当前绑定对象的物品数据（可能为空） </summary>
    protected CBaseThing Thing { get { return GetReferenceThing(); } }
    /// <summary> 物品类型 </summary>
    public E_Itemkind Item_Kind { get { return mItemKind; } protected set { mItemKind = value; } }
    /// <summary> 物品ID，可能引用 物品数据 </summary>
    public int ID { get { return GetItemDataID(); } }
    /// <summary> 物品装备类型, None = 255 </summary>
    public byte Equip_Kind { get { return ((Thing != null) && (Thing is TEquip)) ? (Thing as TEquip).Equip_Kind : (byte)255; } }
    /// <summary>
    /// 耐久度, r_ing = -1
    /// </summary>
    public int Durable { get { return (Thing == null) ? (int)0 : Thing.Durable; } }
    /// <summary>
    /// 火力值
    /// </summary>
    public ushort Firing { get { return (Thing == null) ? (ushort)0 : Thing.Firing; } }
    /// <summary>
    /// 伤害
    /// </summary>
    public byte Damage { get { return (Thing == null) ? (byte)0 : Thing.Damage; } }
    /// <summary>
    /// 属性
    /// </summary>
    public byte Element { get { return (Thing == null) ? (byte)0 : Thing.Element; } }
    /// <summary>
    /// 属性点数
    /// </summary>
    public byte ElementValue { get { return (Thing == null) ? (byte)0 : Thing.ElementValue; } }
    /// <summary>
    /// 魔石内容物ID
    /// </summary>
    public ushort MagicSparId { get { return (Thing == null) ? (ushort)0 : Thing.MagicSparId; } }
    /// <summary>
    /// 有效日期
    /// </summary>
    public double AvailTime { get { return (Thing == null) ? (double)0 : Thing.AvailTime; } }
    /// <summary>
    /// 合成次数
    /// </summary>
    public byte BeatLv { get { return (Thing == null) ? (byte)0 : Thing.BeatLv; } }
    /// <summary>
    /// 伤害类型
    /// </summary>
    public byte Differ { get { return (Thing == null) ? (byte)0 : Thing.Differ; } }
    /// <summary>
    /// Modeling, GetItemID and number work like the properties above: forwarded from the bound
    /// item, or 0 when none is bound; number reads the item's Quant.
    /// </summary>
    public ushort Modeling { get { return (Thing == null) ? (ushort)0 : Thing.Modeling; } }
    public ushort GetItemID { get { return (Thing == null) ? (ushort)0 : Thing.GetItemID; } }
    public int number { get { return (Thing == null) ? (int)0 : Thing.Quant; } }
    /// <summary> 相关的 GameObject 对象，一般为格子对象 </summary>
    public GameObject Go_Item { get; private set; }
    /// <summary> 物品显示图片 </summary>
    public UISprite ItemPic { get; private set; }
    /// <summary> 物品数量Label </summary>
    public UILabel Lab_Quant { get; private set; }
    /// <summary> 物品toggle </summary>
    public UIToggle GroupedToggle { get; private set; }
    /// <summary> 物品选中图片 </summary>
    public UISprite SelectedPic { get; private set; }
    /// <summary> 物品锁 粉红色 </summary>
    public UISprite PinkLockPic { get; private set; }
    /// <summary> 道具灰色锁 </summary>
    public UISprite mGrayLockPic { get; private set; }
    /// <summary> 蓝色大背景图 </summary>
    public UISprite BlueBigBGPic { get; private set; }
    /// <summary> UI Collider </summary>
    public BoxCollider CtrlCollider { get; private set; }
    /// <summary> 拖拽处理对象 UIDragDropItem， 该拖拽处理对象应绑定相关 GameObject </summary>
    public CustomDragDropItem CtrlDragDrop { get; set; }
    /// <summary>
    /// Both flags are false when no item is bound or the bound item is not a CThing.
    /// </summary>
    public bool isVender { get { return ((Thing != null) && (Thing is CThing)) ? (Thing as CThing).isVender : false; } }
    public bool isStallUtensil { get { return ((Thing != null) && (Thing is CThing)) ? (Thing as CThing).isStallUtensil : false; } }

    /// <summary> 是否可拖拽，目前增为允许物品拖入交易框、交易框里的双击取消功能 </summary>
    public bool canDrag;

    /// <summary> 屋内摊位使用道具,最终判断有效使用，是根据服务器返回码</summary>
    public bool isStallInHome = false;

    /// <summary> 是否使用魂骨道具</summary>
    public bool isUseBone = false;
    /// <summary> 是否使用魂骨道具</summary>
    public E_TrafficUse isUsed = E_TrafficUse.None;
    /// <summary>
    /// 是否显示为锁图标(包含品级不足、放入出售框、使用后等状态)
    /// 0 没有锁, 1 锁定粉色, 2 物品使用成功,使用后加锁逻辑, 3 GM物品不可使用, 4 拍卖中的物品锁
    /// </summary>
    public byte isLockKind = 0;
    /// <summary>
    /// 当前选中状态，为保证点击其他 Toggle 也会变为 false 才手动按钮按下处理事件触发数据来源
    /// 0 没选中，1 因 Toggle 而选中，2 点击按钮而选中（此时 Toggle 装作没被按下）
    /// 应该在处理某次 选中/取消 会进入按钮事件或 Toggle 事件时设置为相关值
    /// </summary>
    private byte mSelectedKind = 0;

    /// <summary>
    /// Raises UI_ItemForm.OnShowStateChange only on a real change, so writing the current value
    /// again, as DoReset and ClearLock may, triggers nothing.
    /// </summary>
    public byte SelectedKind
    {
        get { return mSelectedKind; }
        set
        {
            if (mSelectedKind != value)
            {
                mSelectedKind = value;
                UI_ItemForm.OnShowStateChange();
            }
        }
    }

    #region Private 逻辑代码块
    /// <summary>
    /// Resolves the bound item lazily: a lookup happens only while the cache is null, and a found
    /// item stays cached until DoReset, SetReferenceThing or a player change clears it. A failed
    /// lookup leaves null, so the next read tries again. Valid indices are 1 to 50 for body, bank,
    /// garage and cupboard slots and 1 to 10 for the three boxes; outside these, or with no player,
    /// whatever is cached is returned.
    /// </summary>
    private CBaseThing GetReferenceThing()
    {
        switch (mItemKind)
        {
            case E_Itemkind.Body:
                if ((mThingReference == null) &&
                    (PPL != null) && (mIndex > 0) && (mIndex <= 50))
                {
                    mThingReference = PPL.Thing[mIndex];
                }
                break;
            case E_Itemkind.Equip:
                if (mThingReference == null)
                {
                    // While the form shows a focused character, the item comes from that
                    // character's equipment instead of the player, without the player index range
                    // check.
                    if (UI_ItemForm.bUseFocusHum)
                    {
                        if (UI_ItemForm.FocusHum != null)
                            mThingReference = UI_ItemForm.FocusHum.Equips[mIndex];
                    }
                    else
                    if ((PPL != null) && (mIndex > 0) && (mIndex <= 6))
                    {
                        // Player equipment slots are limited to indices 1 to 6.
                        mThingReference = PPL.Equip[mIndex];
                    }
                }
                break;
            case E_Itemkind.Bank:
                if ((mThingReference == null) &&
                     (PPL != null) && (mIndex > 0) && (mIndex <= 50))
                {
                    mThingReference = PPL.BankThing[mIndex];
                }
                break;
            case E_Itemkind.GarageSpace:
                if ((mThingReference == null) &&
                    (PPL != null) && (mIndex > 0) && (mIndex <= 50))
                {
                    mThingReference = PPL.Storage50Space[mIndex];
                }
                break;
            case E_Itemkind.SmallCupboardSaveItem:
            case E_Itemkind.BigCupboardSaveItem:
                if ((mThingReference == null) &&
                    (PPL != null) && (mIndex > 0) && (mIndex <= 50))
                {
                    // Cupboard slots read from the shared storage manager, yet a player must still
                    // be set for the lookup to run.
                    mThingReference = WL.GameManager.StorageManager.CupBoardItem[mIndex];
                }
                break;
            case E_Itemkind.RetainFurniture:
                // Furniture never binds an item here; GetItemDataID reads its id straight from the
                // furniture array instead.
                return null;
            case E_Itemkind.StoreBox:
                if ((mThingReference == null) &&
                    (PPL != null) && (mIndex > 0) && (mIndex <= 10))
                {
                    mThingReference = PPL.StoreBoxSpace[mIndex];
                }
                break;
            case E_Itemkind.PotionBox:
                if ((mThingReference == null) &&
                   (PPL != null) && (mIndex > 0) && (mIndex <= 10))
                {
                    mThingReference = PPL.PotionBoxSpace[mIndex];
                }
                break;
            case E_Itemkind.MedicalBox:
                if ((mThingReference == null) &&
                  (PPL != null) && (mIndex > 0) && (mIndex <= 10))
                {
                    mThingReference = PPL.MedicalBoxSpace[mIndex];
                }
                break;
        }

        return mThingReference;
    }
    /// <summary>
    /// Prefers the bound item's ID; otherwise only furniture slots 1 to 130 report an id, taken
    /// from the utensil manager when it and the game manager exist. Every other case gives 0, which
    /// the drawing methods treat as an empty cell.
    /// </summary>
    private int GetItemDataID()
    {
        if (Thing != null) { return Thing.ID; }
        if ((Item_Kind == E_Itemkind.RetainFurniture) &&
            (mIndex > 0) && (mIndex <= 130))
        {
            if ((WL.GameManager) && (WL.GameManager.UtensilManage))
            { return WL.GameManager.UtensilManage.FurnitureAry[mIndex].ID; }
        }
        return (int)0;
    }

    /// <summary>
    /// Unity's bool test on cImg is false for both null and destroyed objects, so either case gets
    /// a fresh instance while a live one is reset and reused. The Contains check keeps a reused
    /// instance from being registered twice.
    /// </summary>
    static private void DoGetImg(ref CTCY_EquipImage cImg)
    {
        if (!cImg) { cImg = ScriptableObject.CreateInstance<CTCY_EquipImage>(); }
        else { cImg.DoReset(); }
        if (!FImgList.Contains(cImg)) { FImgList.Add(cImg); }
    }
    #endregion

    /// <summary>
    /// Sets only slot index and kind, linking no widgets. Any exception is logged and reported as
    /// false, possibly after cImg was already created or reset.
    /// </summary>
    static public bool HandleCreate(ref CTCY_EquipImage cImg, int iGridIdx, E_Itemkind kind)
    {
        try
        {
            DoGetImg(ref cImg);
            cImg.DoEquipImgInit(iGridIdx, kind);

            return true;
        }
        catch (System.Exception e) { WL.DebugLog.AddErrLog(e.Message + "Trace: " + e.StackTrace); return false; }
    }
    /// <summary>
    /// Full setup for a visible cell: reuse or create, then link the GameObject; exceptions are
    /// logged and give false as in the short overload.
    /// </summary>
    static public bool HandleCreate(ref CTCY_EquipImage cImg, E_FormType eFormType,
                                            GameObject oMyGrid, int iGridIdx, E_Itemkind kind,
                                            bool bFixColPos = true, bool bCanDrag = true)
    {
        try
        {
            DoGetImg(ref cImg);
            cImg.DoEquipImgInit(eFormType, oMyGrid, iGridIdx, kind, bFixColPos, bCanDrag);

            return true;
        }
        catch (System.Exception e) { WL.DebugLog.AddErrLog(e.Message + "Trace: " + e.StackTrace); return false; }
    }
    /// <summary>
    /// The cached item is not cleared here, so on a cell that was not just reset the earlier item
    /// stays bound.
    /// </summary>
    public void DoEquipImgInit(int iGridIdx, E_Itemkind kind)
    {
        mIndex = iGridIdx; Item_Kind = kind;
    }
    public void DoEquipImgInit(E_FormType eFormType, GameObject oMyGrid, int iGridIdx, E_Itemkind kind,
                                        bool bFixColPos = true, bool bCanDrag = true)
    {
        mIndex = iGridIdx;
        Item_Kind = kind;
        // Runs after index and kind are set because DoLinkObj passes mIndex to the drag handler
        // and logs Item_Kind.
        DoLinkObj(eFormType, oMyGrid, bFixColPos, bCanDrag);
    }

    /// <summary> 外部重置一些字段，作为重新引用对象并显示的前置操作 </summary>
    public void DoReset()
    {
        // Going through the property means a nonzero selection raises the form's state-change
        // event once.
        SelectedKind = 0;
        mThingReference = null;
        Go_Item = null;
        ItemPic = null;
        Lab_Quant = null;
        GroupedToggle = null;
        SelectedPic = null;
        PinkLockPic = null;
        BlueBigBGPic = null;
        CtrlCollider = null;
        CtrlDragDrop = null;
    }

    /// <summary>
    /// Leaving the registry keeps the PPL setter from touching destroyed cells.
    /// </summary>
    protected override void OnDestroy()
    {
        DoReset();
        FImgList.Remove(this);
        base.OnDestroy();
    }

    #region SetContainFun && SetEveryItem

    /// <summary>
    /// 关联格子对象，并查找其下的图标、数量、选中、锁、背景、碰撞及拖拽等控件
    /// </summary>
    public void DoLinkObj(E_FormType eFormType, GameObject oMyGrid, bool bFixColPos = true, bool bCanDrag = true)
    {
        // On a missing GameObject the error is logged and all widget references stay as they were,
        // which is null after DoReset.
        if (!oMyGrid)
        {
            WL.DebugLog.LogError(eFormType.ToString() + ", " + Item_Kind.ToString() + ", new EquipImage NULL reference GameObject!");
            return;
        }

        Go_Item = oMyGrid;
        ItemPic = g_Func.GetChildComponent<UISprite>(Go_Item, "ItemPic");
        Lab_Quant = g_Func.GetChildComponent<UILabel>(Go_Item, "quant");
        if (Lab_Quant) Lab_Quant.text = string.Empty;
        if (bFixColPos)
        {
            CtrlCollider = Go_Item.GetComponent<BoxCollider>();
            if (CtrlCollider != null)
            {
                // Default hit area for a single 54-by-54 cell; DoCorrectBoxCollider later widens
                // it for larger items.
                CtrlCollider.center = new Vector3(22, -22.5f, 0);
                CtrlCollider.size = new Vector3(54, 54, 1);
            }
        }
        SelectedPic = g_Func.GetChildComponent<UISprite>(Go_Item, "sprite");

        // Runs before GroupedToggle is looked up below, so it hides the selection sprite but only
        // affects a toggle linked earlier.
        DoSwitchSelectionShow(false);
        PinkLockPic = g_Func.GetChildComponent<UISprite>(Go_Item, "Lock");
        g_Func.SetGOActive(PinkLockPic, false);

        mGrayLockPic = g_Func.GetChildComponent<UISprite>(Go_Item, "LockPic");
        SetGrayLockPicActive(false);
        BlueBigBGPic = g_Func.GetChildComponent<UISprite>(Go_Item, "BigItemBg");
        g_Func.SetGOActive(BlueBigBGPic, false);

        if (bCanDrag)
        {
            CtrlDragDrop = Go_Item.GetComponent<CustomDragDropItem>();
            // An existing drag component on the GameObject is reused rather than a second one
            // being added.
            if (CtrlDragDrop == null) { CtrlDragDrop = Go_Item.AddComponent<CustomDragDropItem>(); }
            CtrlDragDrop.cloneOnDrag = true;
            // The drag handler learns this cell's index, the cell itself and the form it belongs
            // to.
            CtrlDragDrop.SetItemInfo(mIndex, this, eFormType);
        }

        GroupedToggle = Go_Item.GetComponent<UIToggle>();
        if (GroupedToggle)
        {
            // Removes handlers left by an earlier binding of the same GameObject;
            // AddToggleChangeFunc must be called after linking to attach new ones.
            GroupedToggle.onChange.Clear();
        }
    }

    /// <summary>
    /// 根据当前物品更新并显示格子物品图标
    /// </summary>
    public void DoCorrectShowItemPic()
    {
        if (!ItemPic) { return; }
        // Empty cells show the "NoColor" sprite rather than being hidden.
        if (ID <= 0) { ItemPic.spriteName = "NoColor"; return; }

        int showId = ID;
        // A positive Modeling value replaces the id for the picture only, e.g. an item with ID
        // 1203 and Modeling 1100 shows the small picture of 1100.
        if ((Thing != null) && (Thing.Modeling > 0))
        {
            showId = Thing.Modeling;
        }

        ushort PicId = ItemData.GetItemSmallPic(showId);

        // The atlas is chosen from the picture id, and the sprite name is that id as text.
        ItemPic.atlas = WL.GameManager.AtlasManager.GetAtlas_Item(ItemPic, PicId, null);
        ItemPic.spriteName = PicId.ToString();
        ItemPic.MakePixelPerfect();

        // Applied after MakePixelPerfect has sized the sprite, so the icon ends up enlarged by
        // half.
        ItemPic.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
    }
    /// <summary>
    /// 根据当前物品更新并显示选中图标大小<para></para>
    /// 可能会使用其相关对象 Thing 并判断其 Id 为空
    /// </summary>
    public void DoCorrectSelectionPic()
    {
        if (!SelectedPic) { return; }

        // Size is in cells of 54 units each, so a 2-by-3 item gets a 108-by-162 selection frame.
        TPoint ItemSize = CTRE_ItemGrid.GetItemSize((ushort)ID);
        SelectedPic.width = 54 * ItemSize.x;
        SelectedPic.height = 54 * ItemSize.y;
    }
    /// <summary>
    /// 切换选中图标的显示及 Toggle 的选中状态
    /// </summary>
    public void DoSwitchSelectionShow(bool bEnable)
    {
        if (SelectedPic)
        {
            // Hidden by zero alpha rather than deactivation, so the sprite stays active and keeps
            // its size.
            Color rColor = SelectedPic.color;
            if (bEnable) { rColor.a = 1; }
            else { rColor.a = 0; }
            SelectedPic.color = rColor;
        }
        // NGUI's Set with true as second argument notifies, so handlers added by
        // AddToggleChangeFunc can run from here.
        if (GroupedToggle) { GroupedToggle.Set(bEnable, true); }
    }

    /// <summary>
    /// 根据当前物品更新并显示粉色锁定图标大小<para></para>
    /// 可能会使用其相关对象 Thing 并判断其 Id 为空
    /// </summary>
    public void DoCorrectPinkLockShow()
    {
        if (!PinkLockPic) { return; }
        TPoint ItemSize = CTRE_ItemGrid.GetItemSize((ushort)ID);
        // The sprite name follows the cell size, e.g. "2x3Grid_2" for a 2-by-3 item.
        PinkLockPic.spriteName = string.Format("{0:D}x{1:D}Grid_2", ItemSize.x, ItemSize.y);
        PinkLockPic.MakePixelPerfect();
        // Shown only while SelectedKind is nonzero, that is while the cell is selected by toggle
        // or button.
        g_Func.SetGOActive(PinkLockPic, SelectedKind != 0);
    }

    public void DoCorrectBlueBGPic(TPoint ItemSize)
    {
        if (!BlueBigBGPic) { return; }
        // Only items wider or taller than one cell get the background, named like "2x1Grid"; 1x1
        // items hide it.
        if (ItemSize.x > 1 || ItemSize.y > 1)
        {
            BlueBigBGPic.spriteName = string.Format("{0:D}x{1:D}Grid", ItemSize.x, ItemSize.y);
            g_Func.SetGOActive(BlueBigBGPic, true);
            BlueBigBGPic.MakePixelPerfect();
        }
        else
        {
            g_Func.SetGOActive(BlueBigBGPic, false);
        }

    }

    public void DoCorrectBlueBGPic()
    {
        if (!BlueBigBGPic) { return; }
        TPoint ItemSize = CTRE_ItemGrid.GetItemSize((ushort)ID);
        DoCorrectBlueBGPic(ItemSize);
    }

    #region 改变BoxCollider
    public void DoCorrectBoxCollider(TPoint rSize)
    {
        if (!CtrlCollider) { return; }

        // Disabled for empty cells so they take no clicks.
        CtrlCollider.enabled = ID > 0;
        // The center moves half a cell (27) right and down for each extra column and row: a 2x2
        // item gives center (49, -49.5) and size (108, 108, 1), while 1x1 reproduces DoLinkObj's
        // defaults.
        CtrlCollider.center = new Vector3(22 + (rSize.x - 1) * 27, -22.5f - (rSize.y - 1) * 27, 0);
        CtrlCollider.size = new Vector3(54 * rSize.x, 54 * rSize.y, 1);
    }

    public void DoCorrectBoxCollider()
    {
        if (!BlueBigBGPic) { return; }
        // Takes the size from the current ID and hands it to the overload above.
        TPoint ItemSize = CTRE_ItemGrid.GetItemSize((ushort)ID);
        DoCorrectBoxCollider(ItemSize);
    }
    #endregion
    #endregion

    /// <summary> 清除有关拍卖锁定相关的参数 </summary>
    public void ClearLock() { SelectedKind = 0; isStallInHome = false; isUseBone = false; isLockKind = 0; isUsed = E_TrafficUse.None; }

    /// <summary> 设置固定关联绑定的物品对象 </summary>
    public void SetReferenceThing(CBaseThing cThing) { mThingReference = cThing; }
    /// <summary>
    /// A null sprite is ignored, so the frame found by DoLinkObj is replaced only by a real one.
    /// </summary>
    public void FixSelectedPic(UISprite cPic) { if (cPic != null) { SelectedPic = cPic; } }
    /// <summary> 为想要的具体格子添加 UIToggle 时间处理 </summary>
    /// <param name="cMono"> 挂载的 MonoBehaviour 对象 </param>
    /// <param name="strFuncName"> 相关 MonoBehaviour 对象响应函数名 </param>
    /// <param name="bParam"> 是否带参数 </param>
    public void AddToggleChangeFunc(MonoBehaviour cMono, string strFuncName, bool bParam = false)
    {
        // Without a linked toggle the call does nothing.
        if (!GroupedToggle) { return; }

        // The handler is resolved by method name on cMono.
        EventDelegate eh = new EventDelegate(cMono, strFuncName);
        // With bParam the target method's first parameter is bound to this cell's toggle, so that
        // method must take at least one parameter.
        if (bParam) { eh.parameters[0] = new EventDelegate.Parameter(GroupedToggle, "UIToggle"); }

        // Added, not replaced, so repeated calls stack handlers until the next DoLinkObj clears
        // them.
        GroupedToggle.onChange.Add(eh);
    }
    /// <summary> 改变物品类型，这里主要指的是到底刷新 物品装备类型 Thing 还是 物品类型 Item_Kind </summary>
    /// <param name="kind"> 新物品类型 </param>
    public void ChangeItemKind(E_Itemkind kind)
    {
        // The cached item stays bound; the new kind affects lookups only once the cache is null.
        Item_Kind = kind;
    }
    /// <summary> 设置道具灰色锁的显示状态 </summary>
    /// <param name="bActive"></param>
    public void SetGrayLockPicActive(bool bActive)
    {
        // Does nothing when no gray lock sprite was found while linking.
        if (mGrayLockPic != null)
        {
            g_Func.SetGOActive(mGrayLockPic, bActive);
        }
    }

}
