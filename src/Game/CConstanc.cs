/*
 * Holds the upper bound for bank deposit slots as a compile-time constant.
 */
namespace Game {
public static class CConstanc
{
    public const int CS_MaxBankDepositNum = 50;    //銀行存放格數 1~50
}
}
