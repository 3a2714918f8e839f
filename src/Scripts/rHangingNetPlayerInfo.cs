//使用掛網的玩家
public struct rHangingNetPlayerInfo
{
	public int iPID;
	/// <summary>
	/// Being ushort, Atk and MAtk hold only 0 to 65535.
	/// </summary>
	public ushort Atk;
	public ushort MAtk;
}
