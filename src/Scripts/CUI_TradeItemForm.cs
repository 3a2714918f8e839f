/*
 * Shows the player's bag in the shared item-grid layout, built once on create with the TradeItem
 * form type and the Body item kind. The grid reads the player's Thing array, or null when there is
 * no player, and redraws when shown.
 */
using UnityEngine;
using Game.Type;
using Game.Type.Thing;
using Game.Show.UI;

/// <summary>
/// 物品交易 : 顯示背包物品格子
/// </summary>
public class CUI_TradeItemForm : CUI_ItemGridForm
{
	public override string MyObjName { get { return "Form_TradeItem"; } }

	protected override CBaseThing[] FRefThingAry
	{
		get { return (WL.InGamePlayer != null) ? WL.InGamePlayer.Thing : null; }
	}

	public override void OnCreateDo()
	{
		LinkBtn("Btn_Close", "Disappear");
		DoCreateGrids(m_oShow, null, E_FormType.TradeItem, E_Itemkind.Body, 0f, 0f, 10, 5, false, true);
	}

	public override void OnShowStateChange()
	{
		if (Visible)
			UpdateItemImage();
	}
}
