namespace Game.Type {
	//家具內存放的物品
	public struct rSaveInFurItem {
		public ushort Furidx;			//家具索引
		public byte FurItemIdx;			//家具內的格子
		public rThingBuf SaveThingData;
	}

	//家具內存放的寵物
	public struct rSaveInFurFNpcBuf {
		public ushort FurIdx;			//家具索引
		public byte FurFnpcIdx;			//家具內的位置
		public FNpcRdBuf saveFNpcData;
	}
}
