/*
 * Drives one placed furniture item in the home scene. It converts the item's local position to
 * floor-grid cells, checks whether its footprint fits, tints the target tiles, and records
 * occupancy in the house's floor index and the ground's temporary block map. Start wires touch
 * events: only the home owner gets press, drag and release handlers, while click is wired for
 * everyone. A drag runs DragStartDo to clear occupancy, DragDo on each move to auto-turn and
 * re-tint, then DragEndDo to validate, snap, stack, re-mark and send the move. bCheckPlace fills
 * the shared m_TargetFloor list and DnFurID, which the coloring, stacking and occupancy code then
 * read, and it also calls SetSprite.
 */
using UnityEngine;
using System.Collections.Generic;

public class TGdUtensil : MonoBehaviour
{
	public rdRE_Furniture rdFur;

	public ushort ID;
	public int Index;
	public bool Visible;
	public int ShowX;
	public int ShowY;
	//for in floor index
	public int MapX;
	public int MapY;
	public ushort FurIdx;
	public Vector2 DnPtGapLeftTop;//用來判斷取得相對於身上的座標似乎是從左下角作為1,0,0來取的 上圖出來的不知道為何會差兩張movies大小
	public byte AboveKind;
	public int UsePay;
	public byte CanuseNum;
	public Vector2 MouseDownMapPt;
	public int ShowerMaskBmpIdx;		//疊加在角色上的shower遮罩Bmp
	public Vector2 AdjPoint;			//播放坐或躺動畫時人物修正座標
	public int SpecEffectBmpIdx;		//記錄特效Bmp index
	public byte SpecEffectBmpIdxStep;	//記錄目前特效Bmp index 是第幾個step
	public double ShowDelayTime;		//在播放幾秒後秀出特效,0為直接秀效果
	public byte ShowSpecEffectFlag;		//0:不秀 1:秀出來 2:用的時候再會特效 3:每塊家具都秀出來,先買到的先秀出來

	//座標修正用
	public int OffSetX;
	public int OffSetY;
	public byte TotalStep;
	public ushort PicWidth;
	public ushort PicHeight;
    public ushort DnFurID;
	public byte[] FurStallItemary = new byte[11];

	private UIEventTrigger m_Event;
	private UIDragDropItem cUIDragDropItem;
	private UISprite m_Sprite;
	private UISprite m_Mask;
	private UIPanel m_MaskPanel;
	private UIPanel m_Panel;
	/// <summary>
	/// Cells chosen by the last bCheckPlace call, each as (grid x, grid y, level). x and y index
	/// HouseManager.Floor, and z is the level the item would rest on.
	/// </summary>
	private List<Vector3> m_TargetFloor = new List<Vector3>();
	private string m_spriteName = string.Empty;
	private BoxCollider m_BoxCollider;

	public UISprite uiSprite 
	{
		get
		{
			if(m_Sprite == null)
			{
				Transform T = transform.Find("Pic");
				if (T!=null) m_Sprite = T.GetComponent<UISprite>();
			}
			return m_Sprite;
		}

		set
		{
			m_Sprite = value;
		}
	}

	public UISprite Mask
	{
		get
		{
			if(m_Mask == null)
			{
				Transform T = transform.Find("Pic/Mask/Pic");
				if (T!=null) m_Mask = T.GetComponent<UISprite>();
			}
			return m_Mask;
		}

		set
		{
			m_Mask = value;
		}
	}

	/// <summary>
	/// Unlike the other accessors, this looks the child up on every get, so a value given to the
	/// setter is replaced whenever Pic/Mask exists.
	/// </summary>
	public UIPanel MaskPanel 
	{
		get 
		{
			Transform T = transform.Find("Pic/Mask");
			if(T != null) m_MaskPanel = T.GetComponent<UIPanel>();
			return m_MaskPanel;
		}
		
		set 
		{
			m_MaskPanel = value;
		}
	}

	public UIPanel uiPanel
	{
		get
		{
			if(m_Panel == null)
			{
				m_Panel = GetComponent<UIPanel>();
			}
			return m_Panel;
		}
		
		set
		{
			m_Panel = value;
		}
	}

	/// <summary>
	/// Adds a BoxCollider when none exists, so callers always receive a collider.
	/// </summary>
	private BoxCollider cBoxCollider
	{
		get
		{
			if(m_BoxCollider == null)
			{
				m_BoxCollider = GetComponent<BoxCollider>();
			}
			if(m_BoxCollider == null)
			{
				m_BoxCollider = gameObject.AddComponent<BoxCollider>();
			}
			return m_BoxCollider;
		}
		
		set
		{
			m_BoxCollider = value;
		}
	}
	


	// Use this for initialization
	private void Start ()
	{
		// Because m_Sprite is set here, the uiSprite getter returns this sprite afterwards instead
		// of searching for the Pic child.
		m_Sprite = GetComponentInChildren<UISprite>();

		// Only the owner may drag, so the drag-drop component and the press and drag handlers are
		// added just in that case.
		if( CUtensilManage.Instance.isOwner() == true )
		{
			cUIDragDropItem = GetComponent<UIDragDropItem>();
			if(cUIDragDropItem == null)
			{
				cUIDragDropItem = gameObject.AddComponent<UIDragDropItem>();
			}
		}
		
		m_Event = GetComponent<UIEventTrigger>();
		if(m_Event == null)
		{
			m_Event = gameObject.AddComponent<UIEventTrigger>();
		}

		if( CUtensilManage.Instance.isOwner() == true )
		{
			// Handlers are bound by method name, so renaming these private methods breaks the
			// binding.
			m_Event.onPress.Add(new EventDelegate(this, "PressDo"));
			m_Event.onRelease.Add(new EventDelegate(this, "ReleaseDo"));
			m_Event.onDragStart.Add(new EventDelegate(this, "DragStartDo"));
			m_Event.onDragEnd.Add(new EventDelegate(this, "DragEndDo"));
			m_Event.onDrag.Add(new EventDelegate(this, "DragDo"));
		}
		//Visitor 家具功能
		m_Event.onClick.Add(new EventDelegate(this, "ClickDo"));
	}

	void OnDestroy()
	{
		// Drops references to components and lists; nothing is destroyed here.
		m_Event = null;
		cUIDragDropItem = null;
		m_Sprite = null;
		m_Mask = null;
		m_MaskPanel = null;
		m_Panel = null;
		m_BoxCollider = null;
		m_TargetFloor = null;
		FurStallItemary = null;
		m_spriteName = null;
	}

	private void Update ()
	{
		// Skips depth sorting when a 300 by 300 box centered on the local position is off screen.
		Rect tmpR = new Rect(transform.localPosition.x - 150, transform.localPosition.y - 150, 300, 300);
		if(WL.isInScreen(tmpR) == false)
			return;
		// Items lower on screen draw over higher ones. Depth is minus the y position plus the
		// sprite's lift, e.g. y -212 with the sprite at 30 gives 242; the mask panel sits 26 above
		// that.
		uiPanel.depth = -(int)transform.localPosition.y + (int)uiSprite.transform.localPosition.y;
		MaskPanel.depth = uiPanel.depth + 26;
	}

	//點擊用
	private void ClickDo()
	{
		//家園主人用
		if( CUtensilManage.Instance.isOwner() == true )
		{
			// Owner mode selects the item for editing; visitor mode marks it as selected and asks
			// the furniture form to use it.
			WL.GameManager.HouseManager.ClickFurniture(this);
			WL.InGamePlayer.SelectFurIdx = FurIdx;
		}
		else//訪客模式用
		{
			WL.GameManager.HouseManager.SelectFurniture = this;
			CFurnitureForm.Instance.UseFurniture(null);
		}
	}

	//---///
	private void PressDo()
	{
		//---如果有兩個以上的手指按著///
		if(UICamera.activeTouches.Count > 1)
		{
			// While two or more touches are held, the collider is disabled and the drag component
			// destroyed so the item cannot be dragged; ReleaseDo restores both.
			cBoxCollider.enabled = false;
			Game.Utility.g_Func.DestroyAndGC(cUIDragDropItem, false, false, false);
		}
	}
	//---///
	private void ReleaseDo()
	{
		//---防呆///
		if(null == cUIDragDropItem) 
		{
			// Re-adds the drag component removed by PressDo before re-enabling the collider.
			cUIDragDropItem = gameObject.AddComponent<UIDragDropItem>();
		}
		cBoxCollider.enabled = true;

	}
	//---///
	private void DragStartDo()
	{
		// Clears this item's marks at its current spot, when that spot checks as valid, so the
		// drag does not block itself; DragEndDo marks the new spot.
		SetIdxToFloor(0);
	}
	//---///
	private void DragDo()
	{
		Game.Data.COneItemData cFurItem = Game.Data.DataMgrs.ItemData.GetOneItem(rdFur.ID);
		Vector2 tGrid = Localpos2Grid();
		int i = 1;
		//---Turn direction///
		//---Only FurPutKind 4 can change direction///
		if((cFurItem.FurPutKind & 4) != 0)
		{
			// Items with FurPutKind bit 4 turn at the valid rect's edges: reaching its y limit
			// sets direction 0, and reaching its x limit sets direction 1 and mirrors the sprite.
			if((int)tGrid.y == (int)Game.Const.gFurConst.SizeKindToValidRect[(int)CUtensilManage.Instance.HomeSceneSize].y)
			{
				rdFur.Direction = 0;
				i = 1;
			}
			else if((int)tGrid.x == (int)Game.Const.gFurConst.SizeKindToValidRect[(int)CUtensilManage.Instance.HomeSceneSize].x)
			{
				rdFur.Direction = 1;
				i = -1;
			}
			//---Change sprite direction///
			Transform t = uiSprite.transform;
			// Mirroring uses the sign of the x scale, and the collider center x is flipped the
			// same way so it stays over the sprite.
			uiSprite.transform.localScale = new Vector3(Mathf.Abs(t.localScale.x) * i, t.localScale.y);
			//---Change collider direction///
			cBoxCollider.center = new Vector3(Mathf.Abs(cBoxCollider.center.x) * i, cBoxCollider.center.y, cBoxCollider.center.z);
		}
		
		// Re-runs the placement check at the new position and re-tints the tiles.
		ChangeTargetFloorColor();
	}
	//---///
	private void DragEndDo()
	{
		// Resets the tiles tinted during the drag to Color32(0,0,0,1) before the final check
		// refills m_TargetFloor.
		if(m_TargetFloor.Count != 0)
		{
			for(int i = 0; i < m_TargetFloor.Count; i++)
			{
				WL.GameManager.HouseManager.Floor[(int)m_TargetFloor[i].x, (int)m_TargetFloor[i].y].color = new Color32(0, 0, 0, 1);
			}
		}
		
		m_TargetFloor.Clear();
		
		// Restores the full opacity that ChangeTargetFloorColor lowered to 0.75 during the drag.
		m_Sprite.alpha = 1.0f;
		
		Vector3 tGrid = Localpos2Grid();
		// An invalid spot sends the item back to its stored X, Y and Z. A valid one takes its
		// level from the first target cell, because bCheckPlace only passes when all cells share
		// one level.
		if(bCheckPlace(tGrid, rdFur.Direction) == false)
		{
			tGrid = new Vector3(rdFur.X, rdFur.Y, rdFur.Z);
		}
		else if(m_TargetFloor.Count != 0)
		{
			tGrid.z = (int)m_TargetFloor[0].z;
		}
		
		// An item with other items on top cannot move; it returns to its stored cell and a short
		// message shows for two seconds.
		if(CUtensilManage.Instance.CheckHaveAboveFur(FurIdx) == true)
		{
			Game.Logic.UIHandle.AC_shortMsgForm.showMsg("請先將上面的器具取下", 2.0f);
			tGrid = new Vector3(rdFur.X, rdFur.Y, rdFur.Z);
		}
		else
		{
			//放到桌子或椅子的上方
			if(m_TargetFloor.Count != 0)
			{
				// The first target cell with a non-zero level-1 entry in FloorUtensilIdx names the
				// item this one is dropped onto.
				for(int i = 0; i < m_TargetFloor.Count; i ++)
				{
					if(WL.GameManager.HouseManager.FloorUtensilIdx[(int)m_TargetFloor[i].x, (int)m_TargetFloor[i].y, 1] != 0)
					{
						CUtensilManage.Instance.DropUtensilToUtensil(this, WL.GameManager.HouseManager.FloorUtensilIdx[(int)m_TargetFloor[i].x, (int)m_TargetFloor[i].y, 1]);
						break;
					}
				}
			}
			
			
		}
		
		// Snaps to the chosen floor tile, stores cell and level, marks the floor with Index, then
		// sends the move and refreshes the map.
		transform.localPosition = new Vector3(WL.GameManager.HouseManager.Floor[(int)tGrid.x, (int)tGrid.y].transform.localPosition.x, WL.GameManager.HouseManager.Floor[(int)tGrid.x, (int)tGrid.y].transform.localPosition.y);
		rdFur.X = (int)tGrid.x;
		rdFur.Y = (int)tGrid.y;
		rdFur.Z = (int)tGrid.z;
		
		SetIdxToFloor(Index);
		
		MoveFurniture(rdFur);
		WL.GameManager.MapManage.RefreshMap(false);
	}

	//---///
	private Vector3 Localpos2Grid()
	{
		Vector3 grid = new Vector3();
		// For example, (-680,-182) gives cell (0,50) and (-680,-212) gives (1,51), so moving down
		// 30 units raises both x and y by one. Between cells the results are fractional, and z is
		// always 1.
		grid.x = ((-182 - transform.localPosition.y) * 2 - (-680) + transform.localPosition.x) / 60;
		grid.y = ((-182 - transform.localPosition.y) * 2 + (-680) - transform.localPosition.x) / 60 + 50;
		grid.z = 1;
		return grid;
	}

	//---///
	public void ChangeTargetFloorColor()
	{
		if(m_TargetFloor.Count != 0)
		{
			for(int i = 0; i < m_TargetFloor.Count; i++)
			{
				WL.GameManager.HouseManager.Floor[(int)m_TargetFloor[i].x, (int)m_TargetFloor[i].y].color = new Color32(0, 0, 0, 1);
			}
		}

		m_TargetFloor.Clear();

		Vector2 tGrid = Localpos2Grid();
		Color32 tmpC;
		// Valid spots tint green and lift the sprite for stacking. Level z with no lower item
		// gives y = (z-1)*30+30, so level 3 gives 90; when DnFurID is set, the sprite is shifted
		// by the lower item's adjustment point.
		if(bCheckPlace(tGrid, rdFur.Direction) == true)
		{
			tmpC = Color.green;
			if(m_TargetFloor.Count != 0)
			{
				Vector2 adjTempPt = new Vector2(0.0f, 0.0f);
				if(DnFurID != 0)
				{
					adjTempPt = CUtensilManage.GetFurAdjPointUp(DnFurID);
				}
				uiSprite.transform.localPosition = new Vector3(adjTempPt.x, (((int)m_TargetFloor[0].z - 1) * 30 - adjTempPt.y) + 30);
			}
			else
			{
				uiSprite.transform.localPosition = new Vector3(0, 0);
			}

		}
		else
		{
			tmpC = Color.red;
		}

		// Every checked cell gets the tint, including the cells of a failed check.
		for(int i = 0; i < m_TargetFloor.Count; i++)
		{
			WL.GameManager.HouseManager.Floor[(int)m_TargetFloor[i].x, (int)m_TargetFloor[i].y].color = tmpC;
		}

		m_Sprite.alpha = 0.75f;
	}

	//---///
	public void SetPosition(Vector3 vWorldPos)
	{
		transform.position = vWorldPos;
	}

	//---///
	public void SetSpriteName(string SpriteName)
	{
		m_spriteName = SpriteName;
	}

	public void SetSprite()
	{
		// Names change only when they differ. The mask uses the same name with an _a suffix, and
		// both sprites are resized to pixel size.
		if(uiSprite.spriteName != m_spriteName)
		{
			uiSprite.spriteName = m_spriteName;
			Mask.spriteName = m_spriteName + "_a";
			uiSprite.MakePixelPerfect();
			Mask.MakePixelPerfect();
		}

		UISpriteData spriteData = uiSprite.GetAtlasSprite();
		Vector2 adjTempPt = new Vector2(0.0f, 0.0f);
		
		if(DnFurID != 0)
		{
			adjTempPt = CUtensilManage.GetFurAdjPointUp(DnFurID);
		}
		
		// Raises the sprite 30 units per level above 1, offset by the lower item's adjustment
		// point when it rests on one.
		uiSprite.transform.localPosition = new Vector3(adjTempPt.x, (rdFur.Z - 1) * 30 - adjTempPt.y);
		
		int i = 1;
		if(rdFur.Direction == 1)
		{
			i = -1;
		}

		if(spriteData != null)
		{
			// The center follows the trimmed padding, halved with integer division and mirrored
			// for direction 1. Padding left 10 and right 4 give x 3, or -3 when mirrored.
			cBoxCollider.center = new Vector3((spriteData.paddingLeft - spriteData.paddingRight) / 2 * i + adjTempPt.x, (spriteData.paddingBottom - spriteData.paddingTop) / 2  + ((rdFur.Z - 1) * 30) - adjTempPt.y);
		}

		if(spriteData != null)
		{
			// The collider covers two thirds of the sprite size in integer math, e.g. width 90
			// gives 60.
			cBoxCollider.size = new Vector3(spriteData.width*2/3, spriteData.height*2/3);
		}
	}

	//---///
	public void SwitchMirror()
	{
		// Turning is refused while something sits on top, and the new direction is sent only when
		// SetDirection accepts it.
		if(CUtensilManage.Instance.CheckHaveAboveFur(FurIdx) == true)
		{
			Game.Logic.UIHandle.AC_shortMsgForm.showMsg("請先將上面的器具取下", 2.0f);
			return;
		}
		if(SetDirection((byte)(1 - rdFur.Direction)) == true)
		{
			MoveFurniture(rdFur);
		}
	}

	//---///
	public bool SetDirection(byte byDirection = 0, bool bCheck = true)
	{
		// With bCheck, the item's own marks are cleared first so the check does not collide with
		// itself, then restored whether or not the new direction fits. Without bCheck the
		// direction is applied with no floor check.
		Vector2 tGrid = Localpos2Grid();

		if(bCheck == true)
		{
			SetIdxToFloor(0);
			if(bCheckPlace(tGrid, byDirection) == false)
			{
				SetIdxToFloor(Index);
				return false;
			}
		}

		int i = 1;

		Transform trans = uiSprite.transform;
		if(byDirection == 1)
		{
			i = -1;
		}
		rdFur.Direction = byDirection;
		uiSprite.transform.localScale = new Vector3(Mathf.Abs(trans.localScale.x) * i, trans.localScale.y);
		cBoxCollider.center = new Vector3(Mathf.Abs(cBoxCollider.center.x) * i, cBoxCollider.center.y, cBoxCollider.center.z);
		if(bCheck == true)
		{
			SetIdxToFloor(Index);
		}

		return true;
	}

	/// <summary>
	/// Returns whether the footprint at vGrid fits. As side effects it refills m_TargetFloor, sets
	/// DnFurID to the item it would rest on (0 if none) and repositions the sprite through
	/// SetSprite.
	/// </summary>
	private bool bCheckPlace(Vector3 vGrid, int iFurDir)
	{
		DnFurID = 0;
		int tUIIdx = 0;
		int tFloorIndex = 1;
		bool bCanFootON = true;
		
		m_TargetFloor.Clear();
		
		Game.Data.COneItemData cFurItem = Game.Data.DataMgrs.ItemData.GetOneItem(rdFur.ID);
		
		Game.Data.COneItemData cUtensilItem;
		
		Vector2 tScentSize;
		
		// Direction 1 swaps width and height, so a 2x1 item covers 1x2 cells.
		if(iFurDir == 1)
			tScentSize = new Vector2((float)cFurItem.SizeH, (float)cFurItem.SizeW);
		else
			tScentSize = new Vector2((float)cFurItem.SizeW, (float)cFurItem.SizeH);
		
		for(byte x = (byte)vGrid.x; x <= (byte)vGrid.x + tScentSize.x - 1; x ++)
		{
			for(byte y = (byte)vGrid.y; y <= (byte)vGrid.y + tScentSize.y - 1; y ++)
			{
				tUIIdx = 0;
				tFloorIndex = 1;
				
				// Cells outside the valid rect fail the check and are not added to m_TargetFloor.
				if(Game.Const.gFurConst.SizeKindToValidRect2[(int)CUtensilManage.Instance.HomeSceneSize].Overlaps(new Rect(x, y, 1, 1)) == false)
				{
					bCanFootON = false;
				}
				else if(WL.GameManager.HouseManager != null)
				{
					//變成前/後景物件
					if((cFurItem.FurPutKind & 4) != 0)
					{
						// For FurPutKind bit 4 items, cells past the rect's y limit fail in
						// direction 0, and cells past its x limit fail in direction 1.
						if(iFurDir == 0)
						{
							if(y > (int)Game.Const.gFurConst.SizeKindToValidRect[(int)CUtensilManage.Instance.HomeSceneSize].y)
								bCanFootON = false;
						}
						else if(iFurDir == 1)
						{
							if(x > (int)Game.Const.gFurConst.SizeKindToValidRect[(int)CUtensilManage.Instance.HomeSceneSize].x)
								bCanFootON = false;
						}
					}
					
					// Scans levels 1 to 4 for an item other than this one; when several occupy the
					// cell, the highest level found wins.
					for(byte i = 1; i <= 4; i ++)
					{
						if(WL.GameManager.HouseManager.FloorUtensilIdx[x, y, i] > 0 && WL.GameManager.HouseManager.FloorUtensilIdx[x, y, i] != Index)
							tUIIdx = WL.GameManager.HouseManager.FloorUtensilIdx[x, y, i];
					}
					
					//放上家具判斷
					if(tUIIdx != 0 && tUIIdx != Index)
					{
						// Stacking needs bit 2 on this item, bit 1 on the lower one, and a
						// combined height within level 4. Lower Z 1 with SizeL 2 plus own SizeL 1
						// gives 1+2+1-1 = 3, so the item fits and rests at level 3.
						if((cFurItem.FurPutKind & 2) != 0)
						{
							cUtensilItem = Game.Data.DataMgrs.ItemData.GetOneItem(CUtensilManage.Instance.UtensilAry[tUIIdx].ID);
							
							//被放的家具可以放的家具類型
							if((cUtensilItem.FurPutKind & 1) != 0)
							{
								if(CUtensilManage.Instance.UtensilAry[tUIIdx].rdFur.Z + cUtensilItem.SizeL + cFurItem.SizeL - 1 <= 4)
								{
									tFloorIndex = CUtensilManage.Instance.UtensilAry[tUIIdx].rdFur.Z + cUtensilItem.SizeL;
									DnFurID = cUtensilItem.ID;
								}
								else
									bCanFootON = false;
							}
							else
							{
								bCanFootON = false;
							}
						}
						else
						{
							bCanFootON = false;
						}
					}
					
					m_TargetFloor.Add (new Vector3(x, y, tFloorIndex));
				}
			}
		}

		// Every cell must rest on the same level, so a footprint half on another item and half on
		// the floor fails.
		for(int z = 0; z < m_TargetFloor.Count - 1; z ++)
		{
			if(m_TargetFloor[z].z != m_TargetFloor[z + 1].z)
			{
				bCanFootON = false;
			}
		}
		
		SetSprite();
		return bCanFootON;
	}

	//---進行場景的著色///
	public void SetIdxToFloor(int iNewIndex)//進行地圖上block的調整///
	{
		// Writes iNewIndex into FloorUtensilIdx at level rdFur.Z for each target cell, where 0
		// clears. Nothing is written unless the current spot passes bCheckPlace.
		if(WL.GameManager.HouseManager == null) return;
		
		Vector3 tGrid = Localpos2Grid();

		if(bCheckPlace(tGrid, rdFur.Direction) == false)//checkable input grid///
			return;

		Vector3 tGrid2;
		for(int i = 0; i < m_TargetFloor.Count; i++)
		{
			WL.GameManager.HouseManager.FloorUtensilIdx[(int)m_TargetFloor[i].x, (int)m_TargetFloor[i].y, rdFur.Z] = iNewIndex;

			// Converts the cell back to a map position before getting its block, e.g. cell (1,51)
			// gives (-680,-212).
			tGrid2 = Game.Utility.gGameRuleFunc.MapToBlockPos((int)(0 - 680 + (int)m_TargetFloor[i].x * 30 + (50 - (int)m_TargetFloor[i].y) * 30), 0 - 182 + (50 - (int)m_TargetFloor[i].y) * 15 - (int)m_TargetFloor[i].x  * 15);
			
			//--- NoTile--//
			if(null == Game.Logic.NowScene.CurrMap.CurrentGround)
				continue;
			
			// Clearing resets only block value 2 back to 0, and marking sets 2 on any block not
			// already 1, so value 1 is never changed here. The block at x+1, and the one at x-1
			// when the cell's x+y is odd, are handled the same way.
			if(0 == iNewIndex)
			{
				if(Game.Logic.NowScene.CurrMap.CurrentGround.arybyTempBlock[(int)tGrid2.x, (int)tGrid2.y] == 2)
					Game.Logic.NowScene.CurrMap.CurrentGround.arybyTempBlock[(int)tGrid2.x, (int)tGrid2.y] = 0;
				if(Game.Logic.NowScene.CurrMap.CurrentGround.arybyTempBlock[(int)tGrid2.x + 1, (int)tGrid2.y] == 2)
					Game.Logic.NowScene.CurrMap.CurrentGround.arybyTempBlock[(int)tGrid2.x + 1, (int)tGrid2.y] = 0;
				if((((int)m_TargetFloor[i].x + (int)m_TargetFloor[i].y) & 1) != 0)//判斷是否為奇數///
					if(Game.Logic.NowScene.CurrMap.CurrentGround.arybyTempBlock[(int)tGrid2.x - 1, (int)tGrid2.y] == 2)
						Game.Logic.NowScene.CurrMap.CurrentGround.arybyTempBlock[(int)tGrid2.x - 1, (int)tGrid2.y] = 0;
			}
			else
			{
				if(Game.Logic.NowScene.CurrMap.CurrentGround.arybyTempBlock[(int)tGrid2.x, (int)tGrid2.y] != 1)
					Game.Logic.NowScene.CurrMap.CurrentGround.arybyTempBlock[(int)tGrid2.x, (int)tGrid2.y] = 2;
				if(Game.Logic.NowScene.CurrMap.CurrentGround.arybyTempBlock[(int)tGrid2.x + 1, (int)tGrid2.y] != 1)
					Game.Logic.NowScene.CurrMap.CurrentGround.arybyTempBlock[(int)tGrid2.x + 1, (int)tGrid2.y] = 2;
				if((((int)m_TargetFloor[i].x + (int)m_TargetFloor[i].y) & 1) != 0)//判斷是否為奇數///
					if(Game.Logic.NowScene.CurrMap.CurrentGround.arybyTempBlock[(int)tGrid2.x - 1, (int)tGrid2.y] != 1)
						Game.Logic.NowScene.CurrMap.CurrentGround.arybyTempBlock[(int)tGrid2.x - 1, (int)tGrid2.y] = 2;
			}
		}
	}

	/// <summary>
	/// Sends FurIdx, X, Y, level and direction. For FurPutKind bit 4 items the level is the default
	/// from item data instead of Z.
	/// </summary>
	void MoveFurniture(rdRE_Furniture Fur)
	{
		int z = Fur.Z;
		
		if((Game.Data.DataMgrs.ItemData.GetOneItem(Fur.ID).FurPutKind & 4) != 0)
		{
			z = Game.Data.DataMgrs.ItemData.GetDefaultFurL(Fur.ID);
		}
		
		WL.GameManager.FConnect.SedMessage(0x3E, 3, Game.Connect.CBaseConnect.WordToChar(FurIdx) + Game.Connect.CBaseConnect.IntToChar(Fur.X) + Game.Connect.CBaseConnect.IntToChar(Fur.Y) + Game.Connect.CBaseConnect.IntToChar(z) + Game.Connect.CBaseConnect.ByteToChar(Fur.Direction));
	}
}
