/*
 * Loads the scene table through the shared bytes-data base and answers lookups by scene ID. Awake
 * publishes the component as the static Instance. OnDestroy clears Instance only while it still
 * points at this copy, so destroying a second copy leaves the first one reachable.
 */
using Game.Type;

namespace Game.Data
{
	//---------------------------------------------
	// 場景資料 (SceneData.txt)
	//---------------------------------------------
	public class CSceneDataManager : CDataBehaviour_Bytes
	{
		public static CSceneDataManager Instance { get; private set; }

		public override string DataFileName { get { return "SceneData.txt"; } }

		//--------------------------------------------------
		void Awake()
		{
			Instance = this;
		}

		void OnDestroy()
		{
			if (Instance == this)	Instance = null;
		}

		//---------------------------------------------
		public override bool LoadDataFromBytes()
		{
			return LoadTextTable(delegate(RTDATA tRow) { return new COneSceneData(tRow); });
		}

		//---------------------------------------------
		public COneSceneData FindOne(int iSceneID)		{ return FindData<COneSceneData>(iSceneID); }

		public bool FindOne(int iSceneID, out COneSceneData cScene)
		{
			cScene = FindOne(iSceneID);
			// A returned record whose ID is 0 counts as not found, and cScene is still assigned in
			// that case.
			return cScene.ID != 0;
		}

		public string GetName(int iSceneID)				{ return FindOne(iSceneID).Name; }
		public ushort FindLimitType(int iSceneID)		{ return FindOne(iSceneID).LimitType; }
		public E_LandType GetLandType(int iSceneID)		{ return (E_LandType)FindOne(iSceneID).LandType; }
		public bool IsNoCamp(int iSceneID)				{ return FindOne(iSceneID).NoCamp; }
	}
}
