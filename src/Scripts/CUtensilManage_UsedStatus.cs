public partial class CUtensilManage
{
	//家具使用狀態 (同 TGdUtensil.UseStatus)
	public static class E_UsedStatus
	{
		/// <summary>
		/// Zero is a byte's default, so a status never set reads as unused.
		/// </summary>
		public const byte kNone = 0;	//未使用
	}
}
