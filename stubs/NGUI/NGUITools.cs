// Stands in for NGUI's NGUITools: add child objects, widget colliders, destroy children, root and hierarchy path.
using UnityEngine;

public static class NGUITools
{
	/// <summary>在 parent 下建立空的子物件（同圖層，位置歸零）</summary>
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		Attach(parent, go);
		return go;
	}

	/// <summary>複製 prefab (先不掛父物件, 作用中的複本立即 Awake) 再放到 parent 下（同圖層，位置歸零）</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		Attach(parent, go);
		return go;
	}

	/// <summary>在 parent 下建立掛有 T 的子物件</summary>
	public static T AddChild<T>(GameObject parent) where T : Component
	{
		GameObject go = AddChild(parent);
		go.name = typeof(T).Name;
		return go.AddComponent<T>();
	}

	static void Attach(GameObject parent, GameObject go)
	{
		if (go == null || parent == null)
			return;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	/// <summary>加上（或調整）與元件大小相同的 BoxCollider</summary>
	public static BoxCollider AddWidgetCollider(GameObject go)
	{
		if (go == null)
			return null;
		BoxCollider box = go.GetComponent<BoxCollider>();
		if (box == null)
			box = go.AddComponent<BoxCollider>();
		// NGUI also makes the box a trigger and sizes it from the bounds of the widgets under go;
		// this stub reads only go's own UIWidget and otherwise leaves the box as it is.
		UIWidget w = go.GetComponent<UIWidget>();
		if (w != null)
		{
			Vector2 po = w.pivotOffset;
			box.center = new Vector3((0.5f - po.x) * w.width, (0.5f - po.y) * w.height, 0f);
			box.size = new Vector3(w.width, w.height, 0f);
		}
		return box;
	}

	/// <summary>刪除所有子物件（立即脫離父物件）</summary>
	public static void DestroyChildren(Transform t)
	{
		if (t == null)
			return;
		while (t.childCount > 0)
		{
			GameObject child = t.GetChild(0).gameObject;
			child.transform.parent = null;
			Object.Destroy(child);
		}
	}

	/// <summary>最上層的物件</summary>
	public static GameObject GetRoot(GameObject go)
	{
		if (go == null)
			return null;
		Transform t = go.transform;
		while (t.parent != null)
			t = t.parent;
		return t.gameObject;
	}

	/// <summary>由根到物件的路徑，以 \ 分隔</summary>
	public static string GetHierarchy(GameObject obj)
	{
		if (obj == null)
			return "";
		string path = obj.name;
		for (Transform t = obj.transform.parent; t != null; t = t.parent)
			path = t.name + "\\" + path;
		return path;
	}
}
