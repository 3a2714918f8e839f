/*
 * Bottom command bar shown during fights. It reports its panel depth so other forms can be layered
 * against it, and it copies its own visible state onto one child object.
 */
using UnityEngine;

/// <summary>
/// 戰鬥時的下方指令列, 快捷列在戰鬥中疊在它之上
/// </summary>
public class CUI_FightBottom : CBaseForm
{
	// 尚未取得視窗物件時的深度
	private const int C_DefaultDepth = 20000;

	public override string MyObjName { get { return "Form_FightBottom"; } }

	/// <summary>
	/// 指令列的深度
	/// </summary>
	public int Depth
	{
		get
		{
			UIPanel cPanel = (m_oShow != null) ? m_oShow.GetComponent<UIPanel>() : null;
			// Falls back to 20000 while the show object or its UIPanel is not available yet, so
			// callers always get a number.
			return (cPanel != null) ? cPanel.depth : C_DefaultDepth;
		}
	}

	public override void OnCreateDo()
	{
		mbShowOnTopOnTouch = false;
	}

	public override void OnShowStateChange()
	{
		// Keeps the child named Go_SetActive active only while the form itself is visible.
		Game.Utility.g_Func.SetGOActive(FindShowObj("Go_SetActive"), Visible);
	}

	/// <summary>
	/// 觀戰時不顯示指令列
	/// </summary>
	public void SetShow(bool bShow)
	{
		if (bShow)
			Appear();
		else
			Disappear();
	}
}
