using UnityEngine;
using Game.Type;

/// <summary>
/// 物品格子的拖曳 : 記下格子索引、格子資料與所屬視窗
/// </summary>
public class CustomDragDropItem : UIDragDropItem
{
	// 格子索引
	public int iTag = 0;
	// 拖曳中的複本縮放(視窗縮小時)
	public float m_fScale = 1f;

	/// <summary>
	/// 格子的物品資料
	/// </summary>
	public CTCY_EquipImage EquipImage { get; private set; }

	/// <summary>
	/// 格子所屬的視窗
	/// </summary>
	public E_FormType WhichForm { get; private set; }

	public void SetItemInfo(int iIdx, CTCY_EquipImage cImg, E_FormType eForm)
	{
		iTag = iIdx;
		EquipImage = cImg;
		WhichForm = eForm;
	}

	/// <summary>
	/// 開始拖曳, 複本依視窗大小縮放
	/// </summary>
	public override void StartDragging()
	{
		base.StartDragging();
		UICamera.MouseOrTouch cTouch = UICamera.currentTouch;
		// Only a separate drag copy is scaled; a cell dragged itself keeps its scale, so its slot
		// in the window is not resized.
		if (cTouch != null && cTouch.dragged != null && cTouch.dragged != gameObject)
			cTouch.dragged.transform.localScale = Vector3.one * m_fScale;
	}

	/// <summary>
	/// 原格子保持可點 (拖曳的是複本)
	/// </summary>
	public void EnableUIColl()
	{
		// A cell without a BoxCollider is skipped without error.
		BoxCollider cColl = GetComponent<BoxCollider>();
		if (cColl != null)
			cColl.enabled = true;
	}
}
