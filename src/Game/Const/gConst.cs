/*
 * Patrol path offsets. Index 0 is the start itself, and indices 1..8 go around it on a square ring
 * 120 units out, from (120,0) to (120,-120).
 */
using UnityEngine;

namespace Game.Const {
public static class gConst
{
    //自動巡邏的路線 (相對起點的地圖座標, 索引從 1 開始)
    public static readonly Vector3[] BeePath = {
        Vector3.zero,
        new Vector3(120, 0, 0),
        new Vector3(120, 120, 0),
        new Vector3(0, 120, 0),
        new Vector3(-120, 120, 0),
        new Vector3(-120, 0, 0),
        new Vector3(-120, -120, 0),
        new Vector3(0, -120, 0),
        new Vector3(120, -120, 0),
    };
}
}
