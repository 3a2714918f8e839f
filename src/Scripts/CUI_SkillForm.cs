/*
 * Shows the skill list of the player, or of a pet slot chosen with NextHum, and asks the hot-key
 * form to draw the hot-key icons for the same index. OnCreateDo fills HotSprits slots 1 to 6 from
 * HotKey1 to HotKey6. NowHumIdx 0 means the player. For a pet, only the name is shown and the
 * skill list is cleared.
 */
using System.Text;
using Game.Data;
using Game.Logic;
using Game.Utility;

/// <summary>
/// 技能視窗 : 玩家或出戰寵物的技能, 下方同步顯示快捷列
/// </summary>
public class CUI_SkillForm : CBaseForm
{
	// 快捷列圖示 (1~6)
	public UISprite[] HotSprits = new UISprite[9];

	// 目前顯示的人物 (0 玩家, 1~3 寵物)
	public int NowHumIdx = 0;

	private UILabel m_LabHumName, m_LabSkillList;

	public override string MyObjName { get { return "Form_Skill"; } }

	public override void OnCreateDo()
	{
		m_LabHumName = FindShowComp<UILabel>("Label_HumName");
		m_LabSkillList = FindShowComp<UILabel>("Label_SkillList");
		for (int i = 1; i <= 6; i++)
			HotSprits[i] = g_Func.GetChildComponent<UISprite>(FindShowObj("HotKey" + i), "Pic");
		LinkBtn("Btn_Close", "Disappear");
		LinkBtn("Btn_NextHum", "NextHum");
	}

	public override void OnShowStateChange()
	{
		if (!Visible)
			return;
		ShowSkills();
		UIHandle.UI_HotKeyForm.ShowHotImg(NowHumIdx);
	}

	private void NextHum()
	{
		Cplayer cPlayer = WL.InGamePlayer;
		if (cPlayer == null)
			return;
		do
		{
			// Steps through indexes 1 to 3 and wraps to 0, skipping pet slots that are empty or
			// have ID 0. The loop always ends because reaching index 0 stops it.
			NowHumIdx = (NowHumIdx + 1) % 4;
		}
		while (NowHumIdx != 0 && (cPlayer.Npc[NowHumIdx] == null || cPlayer.Npc[NowHumIdx].ID == 0));
		OnShowStateChange();
	}

	/// <summary>
	/// 列出目前人物的技能與等級
	/// </summary>
	private void ShowSkills()
	{
		Cplayer cPlayer = WL.InGamePlayer;
		if (cPlayer == null)
			return;
		if (NowHumIdx > 0)
		{
			g_Func.SetLabelShow(m_LabHumName, cPlayer.Npc[NowHumIdx].Name);
			g_Func.SetLabelShow(m_LabSkillList, string.Empty);
			return;
		}
		g_Func.SetLabelShow(m_LabHumName, cPlayer.Name);
		StringBuilder sbList = new StringBuilder();
		// Skill ID 0 entries are skipped, and each listed skill takes one line with its name and
		// level.
		foreach (ushort wSkillID in cPlayer.SkillIDList)
		{
			if (wSkillID == 0)
				continue;
			if (sbList.Length > 0)
				sbList.Append('\n');
			sbList.Append(DataMgrs.SkillData.FindOne(wSkillID).Name + " Lv" + cPlayer.GetSkillLv(wSkillID));
		}
		g_Func.SetLabelShow(m_LabSkillList, sbList.ToString());
	}
}
