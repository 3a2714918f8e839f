// Stands in for NGUI's UIDragDropItem: the object (or its clone when cloneOnDrag) follows the drag; release goes to OnDragDropRelease.
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
	/// <summary>拖曳時另建複本來拖，原物件留在原處</summary>
	public bool cloneOnDrag = false;

	[SerializeField] bool mDragging;
	[SerializeField] bool mIsClone;

	/// <summary>開始拖曳：cloneOnDrag 時建立複本（名稱加 (Clone)），之後的拖曳事件送給複本</summary>
	public virtual void StartDragging()
	{
		UICamera.MouseOrTouch touch = UICamera.currentTouch;
		if (!enabled || mDragging || (touch != null && touch.dragged != gameObject))
			return;
		if (!cloneOnDrag)
		{
			mDragging = true;
			return;
		}
		GameObject clone = Object.Instantiate(gameObject, transform.parent) as GameObject;
		UIDragDropItem item = clone.GetComponent<UIDragDropItem>();
		item.mDragging = true;
		item.mIsClone = true;
		if (touch != null)
			touch.dragged = clone;
	}

	void OnDragStart()
	{
		StartDragging();
	}

	void OnDrag(Vector2 delta)
	{
		if (mDragging)
			transform.localPosition += new Vector3(delta.x, delta.y, 0f);
	}

	void OnDragEnd()
	{
		if (!mDragging)
			return;
		mDragging = false;
		OnDragDropRelease(UICamera.hoveredObject);
	}

	/// <summary>放開在 surface 上；複本放開後刪除</summary>
	protected virtual void OnDragDropRelease(GameObject surface)
	{
		// Unlike NGUI, a non-clone item is never re-parented to a drop container here.
		if (mIsClone)
			Object.Destroy(gameObject);
	}
}
