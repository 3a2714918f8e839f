/*
 * Models a storage grid where items may span several cells and stackable items share one quantity.
 * Cells live 1-based in ItemInfoAry (entry 0 unused) and are addressed as row times
 * ThingGrid_Right plus column, with columns from 1 and rows from 0; every cell an item covers
 * holds the same head index, id and quantity. GetItemSize and GetItemGridArea turn an item id and
 * head index into the inclusive rectangle of covered cells, CanMoveItemTo checks that rectangle
 * for room, and AddItemInto, RemoveItem and SetItemGridAry write it. Create allocates through
 * DoInitq and DoReset, which also sets the grid bounds.
 */
using UnityEngine;
using Game.Type;
using Game.Data;
using static Game.Data.DataMgrs;

/// <summary>
/// 服务器使用结构的类型物品信息<para></para>
/// 包括 头物品编号、物品编号、物品数量
/// </summary>
public struct rdRe_ItemGridInfo
{
    /// <summary> 物品结构相对头物品编号, 不大于ItemInfoArySize </summary>
    public byte HeadIdx;
    /// <summary> 物品编号 </summary>
    public ushort Id;
    /// <summary> 物品数量 </summary>
    public byte Quant;

    /// <summary> 外部清除函数 </summary>
    public void DoClear() { HeadIdx = 0; Id = 0; Quant = 0; }
}

/// <summary>
/// 存储空间的信息，一般会有一组相关物品信息结构的数组对象，用来描述 超过一个物品信息<para></para>
/// 默认给予1个保存空间结构大小的数组空间，由外部创建实例后通过初始化函数设置空间大小<para></para>
/// </summary>
public class CTRE_ItemGrid : CBaseClientObj
{
    /// <summary> 该空间可用物品信息结构的数组大小 </summary>
    public byte ItemInfoArySize;
    /// <summary> 物品信息结构的数组 </summary>
    public rdRe_ItemGridInfo[] ItemInfoAry;
    /// <summary> 一个空间可用最大物品数量 </summary>
    public byte OneGridMaxQuant;

    /// <summary> 空间左边界 x 值，此项不和数组维度成对应关系，应该是数组范围对应的是页而非横纵维度 </summary>
    public byte ThingGrid_Left;
    /// <summary> 空间右边界 x 值，此项不和数组维度成对应关系，应该是数组范围对应的是页而非横纵维度 </summary>
    public byte ThingGrid_Right;
    /// <summary> 空间上边界 y 值，此项不和数组维度成对应关系，应该是数组范围对应的是页而非横纵维度 </summary>
    public byte ThingGrid_Top = 0;
    /// <summary> 空间下边界 y 值，此项不和数组维度成对应关系，应该是数组范围对应的是页而非横纵维度 </summary>
    public byte ThingGrid_Bottom;

    /// <summary> 静态创建函数 </summary>
    /// <param name="aOneGridMaxQuant"> 数量具体化，设置一个空间最大的物品数量 </param>
    /// <param name="aItemInfoArySize"> 默认当前物品信息结构的数组大小数量 </param>
    static public CTRE_ItemGrid Create(byte aOneGridMaxQuant, byte aItemInfoArySize = 50)
    {
        // The default of 50 cells matches the default 5-by-10 layout set in DoReset.
        CTRE_ItemGrid cItemGrid = ScriptableObject.CreateInstance<CTRE_ItemGrid>();
        cItemGrid.DoInitq(aOneGridMaxQuant, aItemInfoArySize);

        return cItemGrid;
    }

    /// <summary>
    /// 上面的静态创建函数会用到，通常作为物品 Item 初始化使用，还有其他也会调用<para></para>
    /// 初始化，赋予 结构数组 实例及相关参数
    /// </summary>
    /// <param name="aOneGridMaxQuant"> 数量具体化，设置一个空间最大的物品数量 </param>
    /// <param name="aItemInfoArySize"> 物品信息结构的数组大小 </param>
    public void DoInitq(byte aOneGridMaxQuant, byte aItemInfoArySize = 50)
    {
        OneGridMaxQuant = aOneGridMaxQuant;
        ItemInfoArySize = aItemInfoArySize;
        // One extra entry because indices start at 1: 50 cells need 51 entries.
        ItemInfoAry = new rdRe_ItemGridInfo[ItemInfoArySize + 1];

        // ItemInfoArySize already equals the requested size, so DoReset takes its clearing branch
        // on the fresh array and then sets the bounds.
        DoReset(aItemInfoArySize);
    }

    /// <summary>
    /// 上面的 DoInitq 函数会用到，通常作为物品 Item 初始化使用，还有其他也会调用<para></para>
    /// 设定该空间物品数组的大小，当一个物品数组初始化后，可以设定到仓库或托运箱的大小
    /// </summary>
    /// <param name="aItemInfoArySize"> 需要设定到该空间的大小 </param>
    public void DoReset(byte aItemInfoArySize = 50)
    {
        // A size change allocates a new array and drops all contents; the same size keeps the
        // array and clears each entry.
        if (ItemInfoArySize != aItemInfoArySize)
        {
            ItemInfoArySize = aItemInfoArySize;
            ItemInfoAry = new rdRe_ItemGridInfo[ItemInfoArySize + 1];
        }
        else { for (int x = 0; x < ItemInfoAry.Length; x++) { ItemInfoAry[x].DoClear(); } }

        // Default layout is 5 columns by rows 0 to 9; only size 25 gets rows 0 to 4, and every
        // other size keeps the default bounds.
        ThingGrid_Left = 1;
        ThingGrid_Right = 5;
        ThingGrid_Top = 0;
        ThingGrid_Bottom = 9;

        if (ItemInfoArySize == 25)
        {
            ThingGrid_Left = 1;
            ThingGrid_Right = 5;
            ThingGrid_Top = 0;
            ThingGrid_Bottom = 4;
        }
    }

    /// <summary>
    /// 尝试在当前空间结构数组添加物品，或者添加物品后物品数量滚动累加
    /// /// </summary>
    /// <param name="uItemID"> 物品编号 </param>
    /// <param name="byQuant"> 物品数量 </param>
    /// <param name="byInsPos"> 插入位置，优先使用 byInsPos 指定的位置，为0则自动搜寻最近的合适空位 </param>
    public byte AddItemInto(ushort uItemID, byte byQuant, ref byte byInsPos)
    {
        TPoint ItemSize;
        UnityEngine.Rect AreaRc;
        AreaRc = new UnityEngine.Rect();
        byte Ret;
        byte ResultQuant;

        Ret = 0;
        ResultQuant = 0;

        // A zero position asks FindInsPos for the first spot where the whole quantity fits; the
        // chosen position is passed back through byInsPos.
        if (byInsPos == 0) { byInsPos = FindInsPos(uItemID, byQuant); }

        if (byInsPos == 0) { return ResultQuant; }
        if (uItemID == 0) { return ResultQuant; }
        if (byQuant == 0) { return ResultQuant; }

        // Ret is the amount that fits: all of byQuant or the room left for stackable items, 1 for
        // others, 0 on any conflict.
        Ret = CanMoveItemTo(byInsPos, uItemID, byQuant);
        if (Ret == 0) { return ResultQuant; }
        byQuant -= Ret;
        ResultQuant += Ret;

        ItemSize = GetItemSize(uItemID);
        AreaRc = GetItemGridArea(byInsPos, ItemSize);
        // Every covered cell gets this position as head and the old quantity plus Ret; e.g. with
        // limit 20, 15 stored and 10 offered at a given position, 20 is stored and 5 returned.
        SetItemGridAry(AreaRc, byInsPos, uItemID, (byte)(ItemInfoAry[byInsPos].Quant + Ret));

        return ResultQuant;
    }

    /// <summary>
    /// 找到一个适合该物品的空位<para></para>
    /// 会考虑当前物品是否可叠加且是否存在已存在叠加位套之
    /// </summary>
    /// <param name="uItemID"> 物品编号 </param>
    /// <param name="byQuant"> 物品数量 </param>
    /// <param name="byBeginIdx"> 开始搜索 </param>
    public byte FindInsPos(ushort uItemID, byte byQuant, byte byBeginIdx = 0)
    {
        int curIdx;
        int curCol;
        int curRow;
        TPoint ItemSize;
        byte byRet = 0;

        // The start index is clamped to 1..ItemInfoArySize.
        if (byBeginIdx < 1) { byBeginIdx = 1; }
        if (byBeginIdx > ItemInfoArySize) { byBeginIdx = ItemInfoArySize; }

        ItemSize = GetItemSize(uItemID);

        for (curIdx = byBeginIdx; curIdx <= ItemInfoArySize; curIdx++)
        {
            // Same split as GetItemGridArea: with 5 columns, index 12 is row 2, column 2.
            curRow = (curIdx - 1) / ThingGrid_Right;
            curCol = curIdx - curRow * ThingGrid_Right;

            // Skips positions where the item would cross the right or bottom edge; a 2-wide item
            // cannot start at column 5.
            if (curCol + (ItemSize.x - 1) > ThingGrid_Right) { continue; }
            if (curRow + (ItemSize.y - 1) > ThingGrid_Bottom) { continue; }

            // Only a spot taking the whole requested quantity counts; partial fits are passed
            // over, and 0 means nothing fits.
            if (CanMoveItemTo((byte)curIdx, uItemID, byQuant) == byQuant) { byRet = (byte)curIdx; break; }
        }

        return byRet;
    }

    /// <summary>
    /// 找到空间结构数组中一个足够放下该物品，范围大小是物品范围大小的区域
    /// </summary>
    /// <param name="uItemId"> 物品编号 </param>
    public byte FindEmpty(ushort uItemId)
    {
        int a;
        int row, col;
        UnityEngine.Rect AreaRc;
        AreaRc = new UnityEngine.Rect();
        TPoint ItemSize;
        byte idx;
        bool bEmpty;
        byte byRet = 0;

        ItemSize = GetItemSize(uItemId);

        // Unlike FindInsPos this ignores stacking: a position qualifies only if no covered cell
        // has a head, and the first such index is returned, or 0.
        for (a = 1; a <= ItemInfoArySize; a++)
        {
            AreaRc = GetItemGridArea((byte)a, ItemSize);

            bEmpty = true;

            // height and width hold the bottom row and right column of the area, not sizes.
            if (AreaRc.height > ThingGrid_Bottom) { continue; }
            if (AreaRc.width > ThingGrid_Right) { continue; }

            for (row = (int)AreaRc.y; row <= (int)AreaRc.height; row++)
            {
                for (col = (int)AreaRc.x; col <= (int)AreaRc.width; col++)
                {
                    // Same cell addressing as everywhere in this class: row times ThingGrid_Right
                    // plus column.
                    idx = (byte)(row * ThingGrid_Right + col);
                    if (ItemInfoAry[idx].HeadIdx != 0)
                    {
                        bEmpty = false;
                        break;
                    }
                }
                if (bEmpty == false) { break; }
            }

            if (bEmpty == true) { byRet = (byte)a; break; }
        }

        return byRet;
    }

    /// <summary>
    /// 判断第三个参数传入的ID对应物品，是否可以移动到当前空间的第一个参数范围内<para></para>
    /// 是否可以放入当前运行结构空间指定位置，主要用于计算出前端可放入指定位置的最大叠加物品数量
    /// </summary>
    /// <param name="DestItemIdx"> 目的索引 </param>
    /// <param name="SrcItemID"> 物品编号 </param>
    /// <param name="SrcItemIdx"> 来源索引，当发生了物品位置上的移动，该参数不为0 </param>
    public byte CanMoveItemTo(byte DestItemIdx, ushort SrcItemID, byte aQuant, byte SrcItemIdx = 0)
    {
        int col, row;
        UnityEngine.Rect AreaRc;
        AreaRc = new UnityEngine.Rect();

        TPoint ItemSize;
        bool bOverlap;
        byte byRet = 0;

        // Every covered cell must lie inside the bounds, and a single failing cell returns 0.
        // Stackable items may share cells holding the same id, and in a move also the source's own
        // cells; other items need empty cells or, in a move, the source's own cells.
        ItemSize = GetItemSize(SrcItemID);
        AreaRc = GetItemGridArea(DestItemIdx, ItemSize);

        bOverlap = GetOverlap(SrcItemID);

        for (col = (int)AreaRc.x; col <= (int)AreaRc.width; col++)
        {
            for (row = (int)AreaRc.y; row <= (int)AreaRc.height; row++)
            {
                // A head index of 0 maps to column 0 and is rejected here.
                if (col > ThingGrid_Right || col < ThingGrid_Left) { return byRet; }

                if (row > ThingGrid_Bottom || row < ThingGrid_Top) { return byRet; }

                if (bOverlap)
                {
                    if (SrcItemIdx == 0)
                    {
                        if (ItemInfoAry[row * ThingGrid_Right + col].HeadIdx != 0 &&
                        ItemInfoAry[row * ThingGrid_Right + col].Id != SrcItemID) { return byRet; }
                    }
                    else
                    {
                        if (ItemInfoAry[row * ThingGrid_Right + col].HeadIdx != 0 &&
                            ItemInfoAry[row * ThingGrid_Right + col].HeadIdx != SrcItemIdx &&
                            ItemInfoAry[row * ThingGrid_Right + col].Id != SrcItemID) { return byRet; }
                    }

                    // A covered cell at the stack limit refuses more; since the destination is the
                    // area's first cell, this also keeps the subtraction below from going
                    // negative.
                    if (ItemInfoAry[row * ThingGrid_Right + col].Quant >= OneGridMaxQuant) { return byRet; }
                }
                else
                {
                    if (SrcItemIdx == 0)
                    {
                        if (ItemInfoAry[row * ThingGrid_Right + col].HeadIdx != 0) { return byRet; }
                    }
                    else
                    {
                        if (ItemInfoAry[row * ThingGrid_Right + col].HeadIdx != 0 &&
                            ItemInfoAry[row * ThingGrid_Right + col].HeadIdx != SrcItemIdx) { return byRet; }
                    }

                }
            }
        }

        // Stackable items take all of aQuant if it fits, else the room left (limit 20, 15 stored,
        // 10 offered gives 5); any other item counts as 1 regardless of aQuant.
        if (bOverlap)
        {
            if (ItemInfoAry[DestItemIdx].Quant + aQuant <= OneGridMaxQuant) { byRet = aQuant; }
            else { byRet = (byte)(OneGridMaxQuant - ItemInfoAry[DestItemIdx].Quant); }
        }
        else { byRet = 1; }

        return byRet;
    }

    /// <summary>
    /// Stackability comes from the item data table.
    /// </summary>
    private bool GetOverlap(ushort uItemId)
    {
        return ItemData.GetCanOverlap(uItemId);
    }

    /// <summary>
    /// 根据物品编号获取该物品占用的格子范围，宽或高为 0 时按 1x1 处理
    /// </summary>
    /// <param name="uItemID"> 物品编号 </param>
    static public TPoint GetItemSize(ushort uItemID)
    {
        TPoint ItemSize;
        ItemSize = new TPoint();

        // Width and height come from the item data table, in cells.
        ItemSize.x = ItemData.GetOneItem(uItemID).ItemW;
        ItemSize.y = ItemData.GetOneItem(uItemID).ItemH;
        // A zero width or height is treated as a single cell.
        if (ItemSize.x == 0 || ItemSize.y == 0) { ItemSize = new TPoint(1, 1); }

        return ItemSize;
    }

    /// <summary>
    /// 根据索引和物品 Id 获取到该物品和放置的区域范围
    /// </summary>
    /// <param name="BeginIdx"> 开始索引，根据此索引确定开始位置 </param>
    /// <param name="ItemSize"> 物品范围，根据此范围确定物品放置之后的范围 </param>
    public UnityEngine.Rect GetItemGridArea(byte BeginIdx, TPoint ItemSize)
    {
        UnityEngine.Rect AreaRc;
        AreaRc = new UnityEngine.Rect();

        // Integer division: head 12 with 5 columns gives row 2, column 2, so a 2x2 item spans rows
        // 2 to 3 and columns 2 to 3, i.e. cells 12, 13, 17 and 18.
        AreaRc.y = ((BeginIdx - 1) / ThingGrid_Right);

        AreaRc.height = AreaRc.y + (ItemSize.y - 1);

        AreaRc.x = BeginIdx - AreaRc.y * ThingGrid_Right;
        AreaRc.width = AreaRc.x + (ItemSize.x - 1);

        return AreaRc;
    }

    public byte GetHeadIdx(byte byGridIdx)
    {
        byte Ret = 0;

        // Index 0 or above 50 returns 0, as do cells without id or quantity.
        if (byGridIdx == 0 || byGridIdx > 50) { return Ret; }

        if (ItemInfoAry[byGridIdx].Id == 0) { return Ret; }

        if (ItemInfoAry[byGridIdx].Quant == 0) { return Ret; }

        Ret = ItemInfoAry[byGridIdx].HeadIdx;

        return Ret;
    }

    /// <summary>
    /// 根据物品的索引移除特定的物品数量
    /// </summary>
    /// <param name="RemoveIdx"> 物品索引果儿 </param>
    /// <param name="RemoveQuant"> 物品要移除的数量 </param>
    public bool RemoveItem(byte RemoveIdx, byte RemoveQuant)
    {
        TPoint ItemSize;
        UnityEngine.Rect AreaRc;
        AreaRc = new UnityEngine.Rect();
        bool bRet = false;

        // Only the head cell can be removed from; empty cells and other covered cells return
        // false.
        if (ItemInfoAry[RemoveIdx].Id == 0) { return bRet; }

        if (ItemInfoAry[RemoveIdx].HeadIdx != RemoveIdx) { return bRet; }

        ItemSize = GetItemSize(ItemInfoAry[RemoveIdx].Id);
        AreaRc = GetItemGridArea(RemoveIdx, ItemSize);

        //格子剩余量大于0
        if (RemoveQuant < ItemInfoAry[RemoveIdx].Quant)
        {
            // Removing fewer than stored lowers every covered cell, e.g. 8 stored minus 3 leaves
            // 5.
            SetItemGridAry(AreaRc, ItemInfoAry[RemoveIdx].HeadIdx, ItemInfoAry[RemoveIdx].Id, (byte)(ItemInfoAry[RemoveIdx].Quant - RemoveQuant));
        }
        else
        {
            // Removing all or more than stored clears every covered cell to zero.
            SetItemGridAry(AreaRc, 0, (ushort)0, (byte)0);
        }

        return true;
    }

    public bool SetItemGridAry(UnityEngine.Rect AreaRc, byte byHeadIdx, ushort uItemID, byte byQuant)
    {
        // Writes the same values to every cell of the inclusive rectangle without bounds checks,
        // so the area must come from CanMoveItemTo-checked or existing positions.
        for (int c = (int)AreaRc.x; c <= (int)AreaRc.width; c++)
        {
            for (int r = (int)AreaRc.y; r <= (int)AreaRc.height; r++)
            {
                ItemInfoAry[c + ThingGrid_Right * r].HeadIdx = byHeadIdx;
                ItemInfoAry[c + ThingGrid_Right * r].Id = uItemID;
                ItemInfoAry[c + ThingGrid_Right * r].Quant = byQuant;
            }
        }
        // Returns true in every case.
        return true;
    }

    /// <summary>
    /// 拷贝当前对象对应相关物品信息 到 指定物品结构数组实例对象
    /// </summary>
    /// <param name="aDestItemGrid"> 指定己方应该资料结构，在此函数内会改变其状态 </param>
    public bool CloneTo(CTRE_ItemGrid aDestItemGrid)
    {
        bool btRet = false;

        try
        {
            if (aDestItemGrid == null) { return btRet; }
            // Copies entries 1..ItemInfoArySize only; entry 0 and the destination's size, bounds
            // and stack limit are left as they are. The entries are structs, so the copies are
            // independent.
            for (int i = 1; i <= ItemInfoArySize; i++)
            {
                aDestItemGrid.ItemInfoAry[i] = ItemInfoAry[i];
            }
            btRet = true;
        }
        catch { };

        // Any exception, such as a shorter destination array, is swallowed and gives false.
        return btRet;
    }

}
