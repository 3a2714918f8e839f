// Stands in for NGUI's UIRect: the base of widgets and panels (alpha, owning UIRoot).
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }

	/// <summary>往上找到的 UIRoot</summary>
	public UIRoot root
	{
		get
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				UIRoot r = t.GetComponent<UIRoot>();
				if (r != null)
					return r;
			}
			return null;
		}
	}
}
