/*
 * Floor cell bounds for six house sizes. The first table puts the last cell (44,50) in
 * width/height. The second puts inclusive counts there: for the first entry 44-25+1 = 20 and
 * 50-31+1 = 20.
 */
using UnityEngine;

namespace Game.Const {
public static class gFurConst
{
    //各房屋大小的可用地板格 x,y:起始格(牆) width,height:最後一格
    public static readonly Rect[] SizeKindToValidRect = {
        new Rect(25, 31, 44, 50),
        new Rect(21, 27, 44, 50),
        new Rect(17, 23, 44, 50),
        new Rect(13, 19, 44, 50),
        new Rect(9, 15, 44, 50),
        new Rect(5, 11, 44, 50),
    };

    //同上, 以一般矩形表示 (檢查家具是否在範圍內)
    public static readonly Rect[] SizeKindToValidRect2 = {
        new Rect(25, 31, 20, 20),
        new Rect(21, 27, 24, 24),
        new Rect(17, 23, 28, 28),
        new Rect(13, 19, 32, 32),
        new Rect(9, 15, 36, 36),
        new Rect(5, 11, 40, 40),
    };
}
}
