/*
 * Shows a vehicle design drawing: the product's name, its material list and its vehicle picture.
 * mViewItemID is set before the form is shown. OnShowStateChange maps it to a compound ID, lists
 * the compound's materials, and starts an atlas download for the sprite. AfterRoleAtlasDownloadDo
 * handles the finished download. Closing resets mViewItemID to 0, so later shows skip the refresh
 * until it is set again.
 */
using System.Text;
using UnityEngine;
using Game.Type;
using Game.Data;
using Game.Utility;

/// <summary>
/// 交通工具設計圖 : 成品的圖與需要的材料
/// </summary>
public class CUI_TrafficDesignDrawingForm : CBaseForm
{
	// 檢視的設計圖物品
	public ushort mViewItemID = 0;

	private UISprite m_SprTraffic;
	private UILabel m_LabName, m_LabStuff;

	public override string MyObjName { get { return "Form_TrafficDesignDrawing"; } }

	public override void OnCreateDo()
	{
		m_SprTraffic = FindShowComp<UISprite>("Spr_Traffic");
		m_LabName = FindShowComp<UILabel>("Label_Name");
		m_LabStuff = FindShowComp<UILabel>("Label_Stuff");
		LinkBtn("Btn_Close", "DoDisappear");
	}

	public override void OnShowStateChange()
	{
		if (!Visible || mViewItemID == 0)
			return;
		ushort wProduct = DataMgrs.Compound2Data.DesingID_To_CompoundID(mViewItemID);
		COneCompoundItemRdData cCompound = DataMgrs.Compound2Data.FindOne(wProduct);
		g_Func.SetLabelShow(m_LabName, DataMgrs.ItemData.GetName(wProduct));

		StringBuilder sbStuff = new StringBuilder();
		// Materials are read from index 1 up to StuffNum, bounded by the array length, as one
		// "name xcount" line each. A missing compound gives an empty list.
		for (int i = 1; cCompound != null && i <= cCompound.StuffNum && i < cCompound.StuffAry.Length; i++)
		{
			if (sbStuff.Length > 0)
				sbStuff.Append('\n');
			sbStuff.Append(DataMgrs.ItemData.GetName(cCompound.StuffAry[i].StuffId) + " x" + cCompound.StuffAry[i].Num);
		}
		g_Func.SetLabelShow(m_LabStuff, sbStuff.ToString());

		// 成品交通工具的圖, 下載完成後回到 AfterRoleAtlasDownloadDo
		ushort wTrafficID = DataMgrs.ItemData.TrafficExchangeItemToTrafficId(wProduct);
		// Falls back to the product ID when no vehicle ID maps to it.
		if (m_SprTraffic != null)
			CBaseRoleAction.DoAtlasDownload(m_SprTraffic, (wTrafficID != 0) ? wTrafficID : wProduct, string.Empty, E_PrefabUseType.TrafficDesignDraw, false);
	}

	public bool GetVisible()
	{
		return Visible;
	}

	public void DoDisappear()
	{
		mViewItemID = 0;
		Disappear();
	}

	/// <summary>
	/// 交通工具的圖集下載完成
	/// </summary>
	public void AfterRoleAtlasDownloadDo(UISprite cSprite)
	{
		if (cSprite == null || cSprite != m_SprTraffic)
			return;
		// Shows the first sprite of the downloaded atlas, or keeps the old name if the atlas is
		// missing or empty, then resizes the sprite to its native pixel size.
		cSprite.spriteName = cSprite.atlas != null && cSprite.atlas.spriteList.Count > 0 ? cSprite.atlas.spriteList[0].name : cSprite.spriteName;
		cSprite.MakePixelPerfect();
	}
}
