/*
 * Lets the player choose which follower, or the player themself, does the making. Each button is
 * registered with a number (1 to 4 for follower slots, 0 for self). That number is later parsed
 * back from the clicked object's name, stored as the maker, and making continues through
 * CUtensilManage.
 */
using UnityEngine;
using Game.Utility;

/// <summary>
/// 選擇由哪個隨從來製作 (Btn_Npc1~4, Btn_Self 自己做)
/// </summary>
public class CNpcMakeForm : MonoBehaviour
{
	private const int C_NpcNum = 4;

	public static CNpcMakeForm Instance = null;

	void Start()
	{
		// Instance is set in Start, and the form hides itself at the end of Start.
		Instance = this;
		for (int i = 1; i <= C_NpcNum; i++)
			g_Func.CreateBtnClick(gameObject, "Btn_Npc" + i, i.ToString(), this, "OnSelectNpc", true);
		g_Func.CreateBtnClick(gameObject, "Btn_Self", "0", this, "OnSelectNpc", true);
		g_Func.UIBtnAddClickMethod(gameObject, "Btn_Close", this, "Disappear", true);
		g_Func.SetGOActive(gameObject, false);
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	/// <summary>
	/// 顯示可製作的隨從
	/// </summary>
	public void Appear()
	{
		Cplayer cPlayer = WL.InGamePlayer;
		g_Func.SetGOActive(gameObject, true);
		// Stops early if the follower array has fewer than 5 slots, so missing slots keep their
		// buttons' current state.
		for (int i = 1; i <= C_NpcNum && cPlayer != null && i < cPlayer.Npc.Length; i++)
		{
			UIButton cBtn = g_Func.GetComponent<UIButton>(g_Func.FindObjChild(gameObject, i.ToString()));
			if (cBtn == null)
				continue;
			// A slot counts as filled only if it has a follower with a non-zero ID. Buttons for
			// empty slots are hidden.
			bool bHave = cPlayer.Npc[i] != null && cPlayer.Npc[i].ID != 0;
			g_Func.SetGOActive(cBtn, bHave);
			if (bHave)
				g_Func.SetLabelShow(cBtn.GetComponentInChildren<UILabel>(), cPlayer.Npc[i].Name);
		}
	}

	public void Disappear()
	{
		g_Func.SetGOActive(gameObject, false);
	}

	/// <summary>
	/// 選好製作者後繼續製作
	/// </summary>
	private void OnSelectNpc(GameObject goBtn)
	{
		int iIdx;
		Cplayer cPlayer = WL.InGamePlayer;
		// A name that is not a number, or is past the follower array, is ignored and the form
		// stays open.
		if (goBtn == null || cPlayer == null || !int.TryParse(goBtn.name, out iIdx) || iIdx >= cPlayer.Npc.Length)
			return;
		cPlayer.MarkHuman = iIdx;
		// 0 means the player. A chosen follower slot that has become empty also falls back to the
		// player's own ID.
		cPlayer.MarkHumanID = (iIdx > 0 && cPlayer.Npc[iIdx] != null) ? cPlayer.Npc[iIdx].ID : cPlayer.ID;
		Disappear();
		if (CUtensilManage.Instance != null)
			CUtensilManage.Instance.DoContinueMaking(true);
	}
}
