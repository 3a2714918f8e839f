// Stands in for NGUI's UIButtonColor: the button state (normal, hover, pressed, disabled) following hover and press.
using UnityEngine;

public abstract class UIButtonColor : MonoBehaviour
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled,
	}

	/// <summary>顯示狀態的物件，空的就是自己</summary>
	public GameObject tweenTarget;

	[SerializeField] State mState = State.Normal;

	public State state
	{
		get { return mState; }
		set
		{
			// NGUI tweens the target's colour for each state; this stub has no colours and only
			// calls OnStateChanged.
			mState = value;
			OnStateChanged();
		}
	}

	/// <summary>可以點按：元件啟用且碰撞體（若有）啟用</summary>
	public bool isEnabled
	{
		get
		{
			if (!enabled)
				return false;
			Collider c = GetComponent<Collider>();
			return c == null || c.enabled;
		}
		set
		{
			if (isEnabled == value)
				return;
			Collider c = GetComponent<Collider>();
			if (c != null)
				c.enabled = value;
			else
				enabled = value;
			state = value ? State.Normal : State.Disabled;
		}
	}

	protected GameObject TargetObject
	{
		get { return (tweenTarget != null) ? tweenTarget : gameObject; }
	}

	/// <summary>狀態改變後更新外觀</summary>
	protected abstract void OnStateChanged();

	protected virtual void OnHover(bool isOver)
	{
		if (isEnabled && mState != State.Pressed)
			state = isOver ? State.Hover : State.Normal;
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (isEnabled)
			state = isPressed ? State.Pressed : (UICamera.hoveredObject == gameObject ? State.Hover : State.Normal);
	}
}
