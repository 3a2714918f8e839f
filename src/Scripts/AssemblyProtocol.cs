// 場景傳送 (與傳送小精靈同大類 74)
public static class AssemblyProtocol
{
	public enum CSMessage : byte
	{
		/// <summary>
		/// Both enums have byte as their underlying type, so every value must stay within 0 to 255.
		/// </summary>
		SceneTransit = 74,
	}
	public enum SceneTransitMessageOption : byte
	{
		CS_UseTransit = 5,
	}
}
