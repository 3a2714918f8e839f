// Stands in for NGUI's UIScrollView: scrolls content inside the panel's clip region (moves itself, shifts the clip offset back).
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	[SerializeField] Vector3 mStartPos;
	[SerializeField] bool mStartSet;

	UIPanel Panel
	{
		get { return GetComponent<UIPanel>(); }
	}

	void Start()
	{
		KeepStart();
	}

	void KeepStart()
	{
		if (mStartSet)
			return;
		mStartSet = true;
		// 裁切位移為 0 時的位置
		Vector2 clip = (Panel != null) ? Panel.clipOffset : Vector2.zero;
		mStartPos = transform.localPosition + new Vector3(clip.x, clip.y, 0f);
	}

	/// <summary>移動內容，裁切範圍反向位移，使看得到的區域跟著內容走</summary>
	public void MoveRelative(Vector3 relative)
	{
		KeepStart();
		transform.localPosition += relative;
		UIPanel panel = Panel;
		if (panel != null)
			panel.clipOffset = panel.clipOffset - new Vector2(relative.x, relative.y);
	}

	/// <summary>回到最初的捲動位置</summary>
	public void ResetPosition()
	{
		KeepStart();
		MoveRelative(mStartPos - transform.localPosition);
	}

	/// <summary>把捲動量限制在內容範圍內；有移動就傳回 true</summary>
	public bool RestrictWithinBounds(bool instant)
	{
		KeepStart();
		Vector2 size = ContentSize();
		Vector4 clip = (Panel != null) ? Panel.baseClipRegion : Vector4.zero;
		float fViewW = (clip.z > 0f) ? clip.z : size.x;
		float fViewH = (clip.w > 0f) ? clip.w : size.y;
		// 往上捲為正，往左捲為負
		Vector3 offset = transform.localPosition - mStartPos;
		float fMaxY = Mathf.Max(0f, size.y - fViewH);
		float fMaxX = Mathf.Max(0f, size.x - fViewW);
		Vector3 want = new Vector3(Mathf.Clamp(offset.x, -fMaxX, 0f), Mathf.Clamp(offset.y, 0f, fMaxY), offset.z);
		if (want == offset)
			return false;
		// The move is always immediate, whatever instant says; NGUI springs the panel back over
		// several frames when instant is false.
		MoveRelative(want - offset);
		return true;
	}

	/// <summary>子元件在本物件座標下所佔範圍的寬高</summary>
	Vector2 ContentSize()
	{
		bool bAny = false;
		float fMinX = 0f, fMinY = 0f, fMaxX = 0f, fMaxY = 0f;
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
		{
			Vector3 pos = Vector3.zero;
			for (Transform t = w.transform; t != null && t != transform; t = t.parent)
				pos += t.localPosition;
			Vector2 po = w.pivotOffset;
			float x0 = pos.x - po.x * w.width;
			float y0 = pos.y - po.y * w.height;
			fMinX = bAny ? Mathf.Min(fMinX, x0) : x0;
			fMinY = bAny ? Mathf.Min(fMinY, y0) : y0;
			fMaxX = bAny ? Mathf.Max(fMaxX, x0 + w.width) : x0 + w.width;
			fMaxY = bAny ? Mathf.Max(fMaxY, y0 + w.height) : y0 + w.height;
			bAny = true;
		}
		return new Vector2(fMaxX - fMinX, fMaxY - fMinY);
	}
}
