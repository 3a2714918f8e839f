/*
 * Builds and tracks an isometric house grid of NGUI sprites. On start it loads the house form
 * under the UI root. In a furniture-system scene it then lays out floor tiles, floor decor sprites
 * and walls before CUtensilManage adds the furniture and indexes it onto the floor. Grid cell (i,
 * j) sits at local position x = -680 + 30i + 30(50 - j), y = -182 + 15(50 - j) - 15i.
 * Localpos2Grid inverts that mapping, which lets HasGrid and GetDestFarAvailableGridPos test
 * points against the tiles CreateFloor made. The live instance is published through the static
 * Instance from Start until OnDestroy.
 */
using UnityEngine;
using static WL;
using Game.Const;
using Game.Data;
using Game.Type;

public class CHouseManager: MonoBehaviour {
    public const int C_MaxRoom = 2;
	public const int C_OneRoomGrid_X = 13;   // 一格13乘以一格高
	public const int C_MaxGrid_X = 26;
	public const int C_MaxGrid_Y = 16;
	public const int C_GridSpace_X = 8;
	public const int C_GridSpace_Y = 4;    // 每個gid大小 8*4pixel
	public const int C_WallStart_X = -405;
	public const int C_WallStart_Y = -186;//牆面的起點座標

    public static CHouseManager Instance = null;

    UIRoot m_UIForm;
    TGdUtensil m_SelectFurniture;

    /// <summary>
    /// Indexed [i, j]. j can reach 51 here, one more than m_Wall allows, because CreateFloor runs
    /// its rows to height + 1.
    /// </summary>
    UISprite[,] m_Floor = new UISprite[45, 52];    // 地板
    UISprite[,] m_FloorSprite = new UISprite[45, 52];    // 呈現地板
    UISprite[,] m_Wall = new UISprite[45, 51];    // 牆
    int[ , ,] m_FloorUtensilIdx = new int[45, 51, 5];

    public UISprite[ , ] Floor
    {
        get { return m_Floor; }
        set { m_Floor = value; }
    }

    public UISprite[ , ] Wall
    {
        get { return m_Wall; }
        set { m_Wall = value; }
    }

    public TGdUtensil SelectFurniture
    {
        get { return m_SelectFurniture; }
        set { m_SelectFurniture = value; }
    }

    public int[,,] FloorUtensilIdx {
        get { return m_FloorUtensilIdx; }
        set { m_FloorUtensilIdx = value; }
    }

    void Start() {
        
        Instance = this;

        GameObject tempGameObj = GameObject.Find("UI Root");
        m_UIForm = tempGameObj.GetComponent<UIRoot>();

        GameObject PopMenu = Game.Utility.g_Func.LoadPrefabFormResources("Prefabs/Form_House", m_UIForm.transform);
        PopMenu.name = "Form_House";
        
        // The floor and walls are built before furniture is added and its indices are set onto the
        // floor.
        if( Game.Utility.gGameRuleFunc.IsFurSysSceneNum( WL.InGamePlayer.SceneNum ) ) {
            CreateFloor(1);
            CreateWall(1);
            CUtensilManage.Instance.AddAllUtensil();
            CUtensilManage.Instance.SetFurIdxToFloor();
        }
    }

    /// <summary>
    /// Clears the static Instance so callers stop reaching a destroyed manager.
    /// </summary>
    void OnDestroy() {
        Instance = null;

        m_Floor = null;
        m_FloorSprite = null;
        m_Wall = null;
        m_UIForm = null;
        m_SelectFurniture = null;
    }

    public void CreateFloor(ushort wID = 1) {
        // An ID of 1 reuses the floor ID stored in CUtensilManage, so default calls redraw the
        // current floor. Any other ID replaces the stored one.
        if (wID == 1) {
            wID = CUtensilManage.Instance.wFloorID;
        }else {
            CUtensilManage.Instance.wFloorID = wID;
        }

        Transform HouseFloor = transform.FindChild("Floor/Floor");

        if (HouseFloor == null) {
            return;
        }

        SetFloorSprite(wID);

        UIEventTrigger trigger;
        // The rect's x and y are the first column and row, while width and height are used as the
        // last inclusive indices rather than as sizes.
        Rect defaultRect = gFurConst.SizeKindToValidRect[(int)CUtensilManage.Instance.HomeSceneSize];
        
        for (byte i = (byte)defaultRect.x; i <= (byte)defaultRect.width; ++i)
        {
            for (byte j = (byte)defaultRect.y; j <= (byte)defaultRect.height + 1; ++j)
            {
                // Row 51 is only reached because this loop runs to height + 1, and in that row
                // only columns 36 and 37 are kept.
                if (j == 51 && (i > 37 || i < 36)){
                    continue;
                }

                // Tiles are reused across calls. Only newly cloned tiles get press and release
                // handlers, so calling CreateFloor again to change the floor does not stack
                // duplicate triggers.
                bool bNewFloor = Floor[i, j] == null;
                if(bNewFloor)
                    Floor[i, j] =  CDupFunc.CloneGameObject<UISprite>(HouseFloor.gameObject,new Vector3(-680 + i * 30 + (50 - j) * 30, -182 + (50 - j) * 15 - i * 15));
                
                Floor[i, j].transform.name = "Floor_" + i + "," + j;

                if (bNewFloor) {
                    trigger = Floor[i, j].gameObject.AddComponent<UIEventTrigger>();
                    trigger.onPress.Add(new EventDelegate(GameManager.MapManage, "InHousePressDo"));
                    trigger.onRelease.Add(new EventDelegate(GameManager.MapManage, "ReleaseDo"));
                }
            }
        }
        
    }

    public void SetFloorSprite(ushort wID) {

        string sSpriteName = string.Empty;

        // An item lookup that comes back with ID 0 gives sprite name "0". Otherwise the item's
        // PicLeftId becomes the sprite name.
        if (DataMgrs.ItemData.GetOneItem(wID).ID == 0)
        {
            sSpriteName = "0";
        }
        else
        {
            COneItemData cOneItem = DataMgrs.ItemData.GetOneItem(wID);
            sSpriteName = cOneItem.PicLeftId.ToString();
        }

        Transform HouseFloorSprite = transform.FindChild("Floor/Sprite");

        Rect defaultRect = gFurConst.SizeKindToValidRect[(int)CUtensilManage.Instance.HomeSceneSize];

        for (byte i = (byte)defaultRect.x; i <= (byte)defaultRect.width; ++i) {
            for (byte j = (byte)defaultRect.y; j <= (byte)defaultRect.height; ++j) {
                // Decor sprites are sparse: columns 1, 5, 9 and so on, crossed with rows divisible
                // by 3 plus the first row. For example, with rect.y = 2 the rows are 2, 3, 6, 9
                // and so on. Sprites that already exist only have their sprite name changed.
                if ((i - 1) % 4 == 0) {
                    if (j % 3 == 0 || j == defaultRect.y) {
                        if (m_FloorSprite[i, j] == null)
                            m_FloorSprite[i, j] = CDupFunc.CloneGameObject<UISprite>(HouseFloorSprite.gameObject, new Vector3(-680 + i * 30 + (50 - j) * 30, -182 + (50 - j) * 15 - i * 15));

                        m_FloorSprite[i, j].spriteName = sSpriteName;
                    } 
                }
            }
        }
    }

    public void CreateWall(ushort wID = 1) {
        // Same ID rule as CreateFloor: 1 reuses the stored wall ID, and anything else replaces it.
        if (wID == 1) {
            wID = CUtensilManage.Instance.wWallID;
        }
        else {
            CUtensilManage.Instance.wWallID = wID;
        }

        string sSpriteName = string.Empty;

        if (DataMgrs.ItemData.GetOneItem(wID).ID == 0)
        {
            sSpriteName = "0";
        }
        else
        {
            COneItemData cOneItem = DataMgrs.ItemData.GetOneItem(wID);
            sSpriteName = cOneItem.PicLeftId.ToString();
        }

        Transform HouseWall = transform.FindChild("Wall/Wall");

        if(HouseWall == null) {
            return;
        }

        Rect defaultRect = gFurConst.SizeKindToValidRect[(int)CUtensilManage.Instance.HomeSceneSize];

        // First pass builds a single column at i = rect.x running along j. Its scale x of -1
        // mirrors these walls relative to the row built in the second pass.
        for (byte i = (byte)defaultRect.x; i <= (byte)defaultRect.x; ++i)
        {
            for (byte j = (byte)defaultRect.y; j <= (byte)defaultRect.height; ++j)
            {
                if(Wall[i, j] == null)
                    Wall[i, j] = CDupFunc.CloneGameObject<UISprite>(HouseWall.gameObject, new Vector3(-680 + i * 30 + (50 - j) * 30, -182 + (50 - j) * 15 - i * 15));

                Wall[i, j].transform.name = "Wall_" + i + "," + j;
                Wall[i, j].transform.localScale = new Vector3(-1, 1, 1);
                Wall[i, j].spriteName = sSpriteName;
                Wall[i, j].MakePixelPerfect();
            }
        }

        // Second pass builds the row at j = rect.y running along i, without mirroring.
        for (byte i = (byte)defaultRect.x; i <= (byte)defaultRect.width; ++i) {
            for (byte j = (byte)defaultRect.y; j <= (byte)defaultRect.y; ++j) {
                Wall[i, j] =  CDupFunc.CloneGameObject<UISprite>(HouseWall.gameObject,new Vector3(-680 + i * 30 + (50 - j) * 30, -182 + (50 - j) * 15 - i * 15));

                Wall[i, j].transform.name = "Wall_" + i + "," + j;
                Wall[i, j].spriteName = sSpriteName;
                Wall[i, j].MakePixelPerfect();
            }
        }
        
    }

    

    public void ClickFurniture(TGdUtensil cFurniture)
    {
        m_SelectFurniture = cFurniture;

        

        CHouseForm.Instance.Appear();
        
    }

    /// <summary>
    /// Inverts the placement formula, and rounding snaps a point to the nearest cell. For (-650,
    /// -197): x = ((-182 + 197) * 2 + 680 - 650) / 60 = 1, and y = (30 - 680 + 650) / 60 + 50 = 50.
    /// </summary>
    public static TPoint Localpos2Grid(Vector3 transLocalPos)
    {
        TPoint temp = TPoint.zero;
        temp.x = Mathf.RoundToInt(((-182f - transLocalPos.y) * 2 - (-680f) + transLocalPos.x) / 60);
        temp.y = Mathf.RoundToInt(((-182f - transLocalPos.y) * 2 + (-680f) - transLocalPos.x) / 60 + 50);

        return temp;
    }

    public bool HasGrid(Vector3 transLocalPos)
    {
        TPoint tpLocatePos = Localpos2Grid(transLocalPos);

        // Index 0 on either axis is rejected, as are coordinates past the Floor array, before the
        // array is indexed. Inside that range, a cell counts only if CreateFloor made a tile for
        // it.
        if (tpLocatePos.x <=0 || tpLocatePos.x > 44 || tpLocatePos.y <= 0 || tpLocatePos.y > 51)
        {
            return false;
        }

        return Floor[tpLocatePos.x, tpLocatePos.y] != null;
    }

    public Vector3 GetDestFarAvailableGridPos(Vector3 v3Src, Vector3 v3Dest)
    {
        Vector3 v3Result = v3Src;

        float fDeltaX = v3Dest.x - v3Src.x;
        float fDeltaY = v3Dest.y - v3Src.y;

        float fDistance = Mathf.Sqrt(Mathf.Pow(fDeltaX, 2.0f) + Mathf.Pow(fDeltaY, 2.0f));
        // Walks from v3Dest back toward v3Src in steps of about 12 units. For src (0,0) and dest
        // (30,40): distance 50 gives 4 steps of (7.5, 10), so it tests (30,40), (22.5,30), (15,20)
        // and (7.5,10) and returns the first point that has a tile. v3Src itself is never tested.
        // It is returned when nothing matches or when the distance is under 12.
        int nStep = Mathf.FloorToInt(fDistance / 12f);

        if (nStep <= 0)
        {
            return v3Result;
        }

        float fStepX = fDeltaX / nStep;
        float fStepY = fDeltaY / nStep;

        for (int i = nStep; i > 0; i--)
        {
            int x = nStep - i;
            Vector3 v3Current = new Vector3(v3Dest.x - x * fStepX, v3Dest.y - x * fStepY);
            if (HasGrid(v3Current))
            {
                v3Result = v3Current;
                break;
            }
        }

        return v3Result;
    }


/// <summary>
/// Returns true for an index outside 1..130, an empty slot, or an ID missing from item data.
/// Returns false for furniture that has a vendor index, a status other than kNone, or is a carpet.
/// Every path past the item lookup also returns false.
/// </summary>
public bool CheckHaveAboveFur(ushort aSrcFurIdx) {
        bool flag = true;
        if (aSrcFurIdx <= 0 || aSrcFurIdx > 130) return flag;
        if (CUtensilManage.Instance.FurnitureAry[aSrcFurIdx].ID == 0) return flag;
        if (CUtensilManage.Instance.FurnitureAry[aSrcFurIdx].VenderIdx != 0) {
            flag = false;
            return flag;
        }
        if (CUtensilManage.Instance.FurnitureAry[aSrcFurIdx].UseStatus != CUtensilManage.E_UsedStatus.kNone) {
            flag = false;
            return flag;
        }
        if (DataMgrs.ItemData.IsCarpet(CUtensilManage.Instance.FurnitureAry[aSrcFurIdx].ID)) {
            flag = false;
            return flag;
        }

        COneItemData m_OneItem = DataMgrs.ItemData.GetOneItem(CUtensilManage.Instance.FurnitureAry[aSrcFurIdx].ID);
        if(m_OneItem.ID == 0) return flag;

        // When the piece's top layer (Z + SizeL - 1) is below 4 and Direction is 1, width and
        // height are swapped on the looked-up item. The returned flag is false either way.
        if( CUtensilManage.Instance.FurnitureAry[aSrcFurIdx].Z + m_OneItem.SizeL - 1 < 4 ) {
            switch (CUtensilManage.Instance.FurnitureAry[aSrcFurIdx].Direction) {
                    case 1:
                        byte btempW = m_OneItem.SizeW;
                        m_OneItem.SizeW = m_OneItem.SizeH;
                        m_OneItem.SizeH = btempW;
                        break;
                    default: break;
                }
        }
        flag = false;
        return flag;
    }
}
