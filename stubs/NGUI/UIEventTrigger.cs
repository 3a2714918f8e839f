// Stands in for NGUI's UIEventTrigger: hover, press, click and drag events run their delegate lists.
using System.Collections.Generic;
using UnityEngine;

public class UIEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onHoverOver = new List<EventDelegate>();
	public List<EventDelegate> onHoverOut = new List<EventDelegate>();
	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public List<EventDelegate> onDragStart = new List<EventDelegate>();
	public List<EventDelegate> onDragEnd = new List<EventDelegate>();
	public List<EventDelegate> onDrag = new List<EventDelegate>();

	void OnHover(bool isOver)
	{
		// NGUI sets UIEventTrigger.current while a list runs; this stub has no current.
		EventDelegate.Execute(isOver ? onHoverOver : onHoverOut);
	}

	void OnPress(bool pressed)
	{
		EventDelegate.Execute(pressed ? onPress : onRelease);
	}

	void OnClick()
	{
		EventDelegate.Execute(onClick);
	}

	void OnDragStart()
	{
		EventDelegate.Execute(onDragStart);
	}

	void OnDragEnd()
	{
		EventDelegate.Execute(onDragEnd);
	}

	void OnDrag(Vector2 delta)
	{
		EventDelegate.Execute(onDrag);
	}
}
