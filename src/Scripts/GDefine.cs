/// <summary>
/// 內購商品定義
/// </summary>
public static class GDefine
{
    //Google Play 商品編號
    public static readonly string[] ProductID = {
        "wl_gold_0050",
        "wl_gold_0150",
        "wl_gold_0300",
        "wl_gold_0500",
        "wl_gold_1000",
        "wl_gold_3000",
    };
}
