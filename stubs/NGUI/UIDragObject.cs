// Stands in for NGUI's UIDragObject: dragging moves the target, scaled per axis by dragMovement.
using UnityEngine;

public class UIDragObject : MonoBehaviour
{
	public enum DragEffect
	{
		None,
		Momentum,
		MomentumAndSpring,
	}

	/// <summary>被拖動的物件，空的就是自己</summary>
	public Transform target;
	/// <summary>各軸移動的比例</summary>
	public Vector3 dragMovement = Vector3.one;
	/// <summary>放開後的慣性效果（無畫面時只記錄設定）</summary>
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;

	void OnDrag(Vector2 delta)
	{
		if (!enabled)
			return;
		Transform t = (target != null) ? target : transform;
		t.localPosition += new Vector3(delta.x * dragMovement.x, delta.y * dragMovement.y, 0f);
	}
}
