// 系統介面的封包大類/小類
public enum ENetCommandTypeA : byte
{
	/// <summary>
	/// The byte base type limits these values to 0 through 255.
	/// </summary>
	SystemFunctionText = 33,
}
public enum ENetCommandTypeB : byte
{
	ReturnBornPoint = 3,
}
