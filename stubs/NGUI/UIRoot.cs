// Stands in for NGUI's UIRoot: the root of a UI tree, holding the UI's height.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	/// <summary>介面座標下畫面的高度</summary>
	public int activeHeight = 720;
}
