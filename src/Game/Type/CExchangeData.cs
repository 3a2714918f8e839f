/// <summary>
/// Holds constant data for point purchases: seven integer codes from 0 to 6, two point-name
/// strings, a private list of ten store product IDs, and three jagged tables of prices, point
/// amounts and bonus amounts. Each table has seven rows, the same range as the codes. Row 0 of each
/// table holds a single zero, and every other row begins with a 0 entry. Within a row, one index
/// lines up a price with its point amount and its bonus. The bonus table is only sized and never
/// filled, so all its entries are 0.
/// </summary>
public static class CExchangeData
{
    /// <summary>
    /// The codes run from 0 to 6 with no gaps, matching the outer index range of the three tables.
    /// </summary>
    public const int None = 0;
    public const int Mycard = 1;
    public const int _9card = 2;
    public const int Alipay = 3;
    /// <summary>
    /// The rows at indexes 3 and 4 hold the same values in all three tables, and so do the rows at
    /// indexes 5 and 6. Row 4 of the price table mixes integer literals in, which convert to the
    /// same floats.
    /// </summary>
    public const int WeiXin = 4;
    public const int Google = 5;
    /// <summary>
    /// Row lengths agree across the price, amount and bonus tables: 13, 5, 11, 11, 10 and 10 for
    /// rows 1 to 6. For example, row 1, index 1 gives price 50 and amount 100, and index 12 gives
    /// price 5000 and amount 13000.
    /// </summary>
    public const int Apple = 6;

    public const string C_sMycardPoint  = "綠鑽";
    public const string C_sAlipayPoint  = "Gem";
    /// <summary>
    /// 儲值點數規格-對應的IOS AppStore 商品編號
    /// </summary>
    private static readonly string[] C_InAppBillingShopName = new string[] 
                                                              { 
	                                                               "android.zenvilin.wlmobile.gold_0000"    // 0元 首購禮包
	                                                              ,"android.zenvilin.wlmobile.gold_0120"    // 120元 
	                                                              ,"android.zenvilin.wlmobile.gold_0250"    // 250元
	                                                              ,"android.zenvilin.wlmobile.gold_0370"    // 370元
	                                                              ,"android.zenvilin.wlmobile.gold_0600"    // 600元
	                                                              ,"android.zenvilin.wlmobile.gold_0820"    // 820元
	                                                              ,"android.zenvilin.wlmobile.gold_1630"    // 1630元 
	                                                              ,"android.zenvilin.wlmobile.gold_2550"    // 2550元 
	                                                              ,"android.zenvilin.wlmobile.gold_4650"    // 4650元
	                                                              ,"android.zenvilin.wlmobile.gold_7250"    // 7250元
                                                              };

    /// <summary>
    /// 儲值點數規格
    /// </summary>
    public static readonly float[][] C_MoneyTabel = new float[][]{ new float[1],
                                                                   new float[]{ 0f,   50f,     150f,     300f,     350f,      400f,      450f,      500f,      1000f,      1150f,        2000f,      3000f,    5000f },
                                                                   new float[]{ 0f,   150f,    400f,    1200f,    3000f },
                                                                   new float[]{ 0f,   40f,     100f,     200f,     400f,      600f,     1000f,     1600f,      2000f,      4000f,       10000f },
                                                                   new float[]{ 0f,   40f,     100f,     200f,     400f,      600f,     1000f,     1600f,      2000f,      4000,        10000 },
                                                                   new float[]{ 0f,   1.99f,   4.99f,    5.99f,    11.99f,    12.99f,    24.99f,    37.99f,     64.99f,     99.99f    }, 
                                                                   new float[]{ 0f,   1.99f,   4.99f,    5.99f,    11.99f,    12.99f,    24.99f,    37.99f,     64.99f,     99.99f    } };
    /// <summary>
    /// 購買點數對應鑽石數量
    /// </summary>
    public static readonly uint[][] C_GoldTabel = new uint[][] { new uint[1],
                                                                 new uint[]{ 0,    100,    310,    640,    760,    880,   1000,   1120,   2280,   2650,   4800,    7500,   13000 },
                                                                 new uint[]{ 0,    180,    510,   1600,   4200 },
                                                                 new uint[]{ 0,    400,   1050,   2200,   4600,   7200,  12500,  20800,  27000,  56000,  150000 },
                                                                 new uint[]{ 0,    400,   1050,   2200,   4600,   7200,  12500,  20800,  27000,  56000,  150000 },
                                                                 new uint[]{ 0,    120,    250,    370,    600,    820,   1630,   2550,   4650,   7250 },
                                                                 new uint[]{ 0,    120,    250,    370,    600,    820,   1630,   2550,   4650,   7250 } };
    /// <summary>
    /// 購買點數對應差額金額
    /// </summary>
    public static readonly uint[][] C_BonusTabel = new uint[][]{ new uint[1],
                                                                 new uint[ 13 ],
                                                                 new uint[ 5 ],
                                                                 new uint[ 11 ],
                                                                 new uint[ 11 ],
                                                                 new uint[ 10 ],
                                                                 new uint[ 10 ] };

    /// <summary>
    /// Has ten entries, the same length as rows 5 and 6 of the tables.
    /// </summary>
    public static string[] InAppBillingShopName
    {
        get
        {
            // Returns the private array itself, not a copy. Readonly fixes only the field, so a
            // caller that writes an element changes it for every later reader. The same holds for
            // the three public tables.
            return C_InAppBillingShopName;
        }
    }
}
