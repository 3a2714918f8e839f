/*
 * Shows the player's gold in an NPC store form, refreshing the label only while the form is
 * visible and a player exists; the close button calls Disappear.
 */
using UnityEngine;
using Game.Utility;

namespace GameClient.Function.NpcStore
{
	/// <summary>
	/// 向 NPC 購買的商店 : 顯示身上金錢
	/// </summary>
	public class CNpcStoreForm : CBaseForm
	{
		private UILabel m_LabGold;

		public override string MyObjName { get { return "Form_NpcStore"; } }

		public override void OnCreateDo()
		{
			m_LabGold = FindShowComp<UILabel>("Label_Gold");
			LinkBtn("Btn_Close", "Disappear");
		}

		/// <summary>
		/// 金錢改變時更新
		/// </summary>
		public override void OnShowStateChange()
		{
			if (Visible && WL.InGamePlayer != null)
				g_Func.SetLabelShow(m_LabGold, WL.InGamePlayer.Gold.ToString());
		}
	}
}
