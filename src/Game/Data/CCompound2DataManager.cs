/*
 * Holds the furniture crafting table loaded from Compound2Data.txt and looks rows up by product
 * id, blueprint or machine. Each row gets a 1-based Idx from the map's size at the moment it is
 * built, since the indexer assignment evaluates the new row before inserting it. Lookups that find
 * nothing return an empty row or 0.
 */
using System.Collections.Generic;

namespace Game.Data
{
	//---------------------------------------------
	// 家具合成(製作)資料 (Compound2Data.txt)
	//---------------------------------------------
	public class CCompound2DataManager : CDataBehaviour_Bytes
	{
		public override string DataFileName { get { return "Compound2Data.txt"; } }

		//---------------------------------------------
		public override bool LoadDataFromBytes()
		{
			return LoadTextTable(delegate(RTDATA tRow) { return new COneCompoundItemRdData(tRow, (ushort)(DataMap.Count + 1)); });
		}

		//---------------------------------------------
		// 以成品編號找
		public COneCompoundItemRdData FindOne(int iItemID)	{ return FindData<COneCompoundItemRdData>(iItemID); }

		// 成品在資料表中的順序 (送給伺服器), 沒有時為 0
		public ushort FindOneIdx(int iItemID)				{ return FindOne(iItemID).Idx; }

		// 設計圖可做出的成品, 沒有時為 0
		public ushort DesingID_To_CompoundID(int iBluePrintID)
		{
			if ((DataMap == null) || (iBluePrintID == 0))	return 0;

			// Returns the first match in the map's enumeration order if two rows share a
			// blueprint.
			foreach (IGameDataStruct tOne in DataMap.Values)
			{
				COneCompoundItemRdData cOne = (COneCompoundItemRdData)tOne;
				if (cOne.BluePrint == iBluePrintID)	return cOne.ItemId;
			}
			return 0;
		}

		// 此家具可製作的全部成品
		public void FindUtensil(int iMachineID, ref List<COneCompoundItemRdData> tList)
		{
			if ((DataMap == null) || (tList == null))	return;

			// Appends to the caller's list without clearing it, so repeated calls add duplicates.
			foreach (IGameDataStruct tOne in DataMap.Values)
			{
				COneCompoundItemRdData cOne = (COneCompoundItemRdData)tOne;
				if (cOne.MachineId == iMachineID)	tList.Add(cOne);
			}
		}
	}
}
