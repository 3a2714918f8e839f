// Stands in for NGUI's UICamera: hovered/selected objects, and the way a host delivers click, hover, drag and typing to an object's components.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>一個按著的觸點</summary>
	public class MouseOrTouch
	{
		public Vector2 pos;
		public GameObject pressed;
		/// <summary>收到拖曳事件的物件（拖曳複本時換成複本）</summary>
		public GameObject dragged;
	}

	/// <summary>正在處理的觸點</summary>
	public static MouseOrTouch currentTouch;

	/// <summary>目前按著的觸點</summary>
	public static List<MouseOrTouch> activeTouches = new List<MouseOrTouch>();

	/// <summary>游標所在的物件（拖曳時為放下處的物件）</summary>
	public static GameObject hoveredObject;

	static GameObject s_Selected;

	/// <summary>選取中的物件；改變時送 OnSelect(false) / OnSelect(true)</summary>
	public static GameObject selectedObject
	{
		get { return s_Selected; }
		set
		{
			if (s_Selected == value)
				return;
			GameObject old = s_Selected;
			s_Selected = value;
			Notify(old, "OnSelect", false);
			Notify(value, "OnSelect", true);
		}
	}

	/// <summary>對物件上每個元件呼叫同名方法（無參數或一個參數），物件未啟用時不送</summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		// NGUI also forwards each notification to genericEventHandler and limits nesting; this
		// stub only sends the message.
		if (go != null && go.activeInHierarchy)
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>游標移到物件上：舊的收到 OnHover(false)，新的收到 OnHover(true)</summary>
	public static void Hover(GameObject go)
	{
		if (hoveredObject == go)
			return;
		GameObject old = hoveredObject;
		hoveredObject = go;
		Notify(old, "OnHover", false);
		Notify(go, "OnHover", true);
	}

	static MouseOrTouch Press(GameObject go)
	{
		MouseOrTouch touch = new MouseOrTouch();
		touch.pressed = go;
		touch.dragged = go;
		// In this stub pos holds the object's world x and y, where NGUI keeps a screen position.
		touch.pos = new Vector2(go.transform.position.x, go.transform.position.y);
		activeTouches.Add(touch);
		currentTouch = touch;
		selectedObject = go;
		Notify(go, "OnPress", true);
		return touch;
	}

	static void Release(MouseOrTouch touch)
	{
		Notify(touch.pressed, "OnPress", false);
		activeTouches.Remove(touch);
		currentTouch = null;
	}

	/// <summary>點擊物件：滑過、按下、放開，再送 OnClick</summary>
	public static void Click(GameObject go)
	{
		if (go == null || !go.activeInHierarchy)
			return;
		Hover(go);
		MouseOrTouch touch = Press(go);
		Release(touch);
		Notify(go, "OnClick", null);
	}

	/// <summary>把物件拖到目標上放開：OnDragStart、OnDrag、OnDragEnd，目標收到 OnDragOver 與 OnDrop</summary>
	public static void Drag(GameObject go, GameObject target)
	{
		if (go == null || !go.activeInHierarchy)
			return;
		Hover(go);
		MouseOrTouch touch = Press(go);
		Notify(go, "OnDragStart", null);
		Vector2 delta = Vector2.zero;
		if (target != null)
			delta = new Vector2(target.transform.position.x - go.transform.position.x, target.transform.position.y - go.transform.position.y);
		touch.pos += delta;
		Notify(touch.dragged, "OnDrag", delta);
		hoveredObject = target;
		Notify(target, "OnDragOver", touch.dragged);
		GameObject dragged = touch.dragged;
		Notify(dragged, "OnDragEnd", null);
		Release(touch);
		Notify(target, "OnDrop", dragged);
	}

	/// <summary>在輸入框中打字：選取後把內容設為 text，submit 時再送出</summary>
	public static void Type(GameObject go, string text, bool submit)
	{
		UIInput input = (go != null) ? go.GetComponent<UIInput>() : null;
		if (input == null || !go.activeInHierarchy)
			return;
		Click(go);
		input.value = text;
		if (submit)
			input.Submit();
	}
}
