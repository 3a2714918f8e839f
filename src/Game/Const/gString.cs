namespace Game.Const {
//不雅用語表
public static class gString
{
    //名稱不可使用 (完全相符)
    public static readonly string[] Str_50052 = { "GM", "系統", "管理員", "客服" };
    //名稱不可包含
    public static readonly string[] Str_50062 = { "GM", "系統公告", "管理員", "客服" };
    //不雅字 (包含即禁用)
    public static readonly string[] Str_50063 = { "幹你", "操你", "王八蛋", "混蛋" };
    //說話過濾 (替換成 *)
    public static readonly string[] Str_70006 = { "幹", "操", "靠北", "白痴" };
}
}
