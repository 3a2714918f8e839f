/*
 * Two fixed vehicle offsets: ground and sea vehicles at zero, flying ones 40 up on Y.
 */
using UnityEngine;

namespace Game.Const {
public static class gTrafficConst
{
    public static readonly Vector3 C_OrgPos = Vector3.zero;             //陸/海交通工具的位置
    public static readonly Vector3 C_HeightPos = new Vector3(0, 40, 0); //飛行交通工具的高度
}
}
