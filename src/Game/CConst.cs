/*
 * Slot counts for the in-game storages. They are nested under CConst.Const, so callers write
 * CConst.Const.AMT_Storage25InGame.
 */
namespace Game {
public static class CConst
{
    public static class Const
    {
        //遊戲內各倉庫的格數
        public const int AMT_Storage5InGame = 5;
        public const int AMT_Storage10InGame = 10;
        public const int AMT_Storage25InGame = 25;
        public const int AMT_Storage50InGame = 50;
    }
}
}
