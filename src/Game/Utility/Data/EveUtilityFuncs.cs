/*
 * Forwards the furniture-system scene check to gGameRuleFunc.IsFurSysSceneNum unchanged.
 */
namespace Game.Utility.Data
{
	/// <summary>
	/// 場景編號相關判斷
	/// </summary>
	public static class EveUtilityFuncs
	{
		// 是否為家具系統(帳篷/儲物櫃)的場景
		public static bool IsFurSysSceneNum(ushort wSceneNum)
		{
			return gGameRuleFunc.IsFurSysSceneNum(wSceneNum);
		}
	}
}
