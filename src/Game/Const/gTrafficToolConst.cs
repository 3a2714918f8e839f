/*
 * Builds rider offset tables for each vehicle when the class is first used, front and back, each a
 * [5,9] array indexed by gender and direction+1. XTable shapes X by direction and is the same for
 * every gender. YTable fixes Y for all directions and varies only by gender. Both pass through
 * SexTable, which copies one value set to genders 0, 1 and 3 and the other to 2 and 4.
 * TrafficAdjust and TrafficShadow are per-kind flag arrays with 19 entries each.
 */
namespace Game.Const {
//乘坐交通工具時人物的偏移 [性別 0~4, 方向+1 1~8]
public static class gTrafficToolConst
{
    //正面
    public static readonly int[,] MotorcycleX = XTable(6, 4);
    /// <summary>
    /// Example: YTable(10, 12) gives 10 for genders 0, 1 and 3 and 12 for genders 2 and 4, in every
    /// direction.
    /// </summary>
    public static readonly int[,] MotorcycleY = YTable(10, 12);
    public static readonly int[,] BlanketX = XTable(0, 0);
    public static readonly int[,] BlanketY = YTable(14, 16);
    public static readonly int[,] CarX = XTable(8, 6);
    public static readonly int[,] CarY = YTable(6, 8);
    public static readonly int[,] RaftX = XTable(0, 0);
    public static readonly int[,] RaftY = YTable(4, 6);
    public static readonly int[,] CanoeX = XTable(4, 2);
    public static readonly int[,] CanoeY = YTable(4, 6);
    public static readonly int[,] BalloonX = XTable(0, 0);
    public static readonly int[,] BalloonY = YTable(30, 32);
    public static readonly int[,] SailBoatX = XTable(10, 6);
    public static readonly int[,] SailBoatY = YTable(8, 10);
    public static readonly int[,] AircraftX = XTable(6, 4);
    public static readonly int[,] AircraftY = YTable(16, 18);
    public static readonly int[,] AirplaneX = XTable(12, 8);
    public static readonly int[,] AirplaneY = YTable(18, 20);
    public static readonly int[,] SteamBoatX = XTable(10, 8);
    public static readonly int[,] SteamBoatY = YTable(10, 12);
    public static readonly int[,] Convertiblex = XTable(8, 6);
    public static readonly int[,] ConvertibleY = YTable(6, 8);
    public static readonly int[,] YachtX = XTable(12, 8);
    public static readonly int[,] YachtY = YTable(10, 12);
    public static readonly int[,] UFOX = XTable(0, 0);
    public static readonly int[,] UFOY = YTable(20, 22);
    public static readonly int[,] RobotX = XTable(4, 2);
    public static readonly int[,] RobotY = YTable(24, 26);
    public static readonly int[,] LifeBoatX = XTable(6, 4);
    public static readonly int[,] LifeBoatY = YTable(6, 8);
    public static readonly int[,] SubmarineX = XTable(4, 2);
    public static readonly int[,] SubmarineY = YTable(2, 4);
    public static readonly int[,] LandingCraftX = XTable(6, 4);
    public static readonly int[,] LandingCraftY = YTable(12, 14);

    //背面
    public static readonly int[,] MotorcycleXB = XTable(4, 2);
    public static readonly int[,] MotorcycleYB = YTable(8, 10);
    public static readonly int[,] BlanketXB = XTable(0, 0);
    public static readonly int[,] BlanketYB = YTable(12, 14);
    public static readonly int[,] CarXB = XTable(8, 6);
    public static readonly int[,] CarYB = YTable(4, 6);
    public static readonly int[,] RaftXB = XTable(0, 0);
    public static readonly int[,] RaftYB = YTable(2, 4);
    public static readonly int[,] CanoeXB = XTable(4, 2);
    public static readonly int[,] CanoeYB = YTable(2, 4);
    public static readonly int[,] BalloonXB = XTable(0, 0);
    public static readonly int[,] BalloonYB = YTable(28, 30);
    public static readonly int[,] SailBoatXB = XTable(10, 6);
    public static readonly int[,] SailBoatYB = YTable(6, 8);
    public static readonly int[,] AircraftXB = XTable(6, 4);
    public static readonly int[,] AircraftYB = YTable(14, 16);
    public static readonly int[,] AirplaneXB = XTable(12, 8);
    public static readonly int[,] AirplaneYB = YTable(16, 18);
    public static readonly int[,] ConvertibleXB = XTable(8, 6);
    public static readonly int[,] ConvertibleYB = YTable(4, 6);
    /// <summary>
    /// The Convertible and Yacht back views each have two extra table pairs, with suffixes 2 and 3,
    /// beside the plain back pair.
    /// </summary>
    public static readonly int[,] ConvertibleXB2 = XTable(6, 4);
    public static readonly int[,] ConvertibleYB2 = YTable(5, 7);
    public static readonly int[,] ConvertibleXB3 = XTable(4, 2);
    public static readonly int[,] ConvertibleYB3 = YTable(3, 5);
    public static readonly int[,] YachtXB = XTable(12, 8);
    public static readonly int[,] YachtYB = YTable(8, 10);
    public static readonly int[,] YachtXB2 = XTable(10, 6);
    public static readonly int[,] YachtYB2 = YTable(9, 11);
    public static readonly int[,] YachtXB3 = XTable(8, 4);
    public static readonly int[,] YachtYB3 = YTable(7, 9);

    //[E_TrafficKind] >0:放在原位, 0:放在飛行高度
    public static readonly byte[] TrafficAdjust = { 0, 0, 0, 1, 0, 1, 1, 1, 1, 1, 1, 1, 1, 0, 1, 1, 0, 1, 0 };
    //[E_TrafficKind] 1:大影子
    public static readonly byte[] TrafficShadow = { 0, 0, 1, 0, 1, 0, 0, 0, 0, 1, 0, 1, 0, 1, 1, 0, 0, 0, 1 };

    //X 偏移: 朝左為負, 朝右為正
    private static int[,] XTable(int iSide, int iSlant)
    {
        // Index 0 is unused (0). Directions 1 and 5 are 0, 3 and 7 take the full side offset, and
        // 2, 4, 6, 8 take the slant offset. Example: XTable(6, 4) gives -4, -6, -4 for directions
        // 2..4 and 4, 6, 4 for 6..8.
        int[] aDir = { 0, 0, -iSlant, -iSide, -iSlant, 0, iSlant, iSide, iSlant };
        // The same array goes in for both genders, so X never depends on gender.
        return SexTable(aDir, aDir);
    }

    //Y 偏移: 各方向相同
    private static int[,] YTable(int iMale, int iFemale)
    {
        // All 9 slots are filled, index 0 included, so Y is the same for every direction.
        int[] aMale = new int[9];
        int[] aFemale = new int[9];
        for (int i = 0; i < 9; i++)
        {
            aMale[i] = iMale;
            aFemale[i] = iFemale;
        }
        return SexTable(aMale, aFemale);
    }

    //性別 0,1,3 用男生值, 2,4 用女生值
    private static int[,] SexTable(int[] aMale, int[] aFemale)
    {
        // Rows are genders 0..4, columns 0..8. Column 0 holds whatever the input arrays put at
        // index 0.
        int[,] aResult = new int[5, 9];
        for (int i = 0; i < 9; i++)
        {
            // Genders 0, 1 and 3 share the first array, while 2 and 4 share the second.
            aResult[0, i] = aResult[1, i] = aResult[3, i] = aMale[i];
            aResult[2, i] = aResult[4, i] = aFemale[i];
        }
        return aResult;
    }
}
}
