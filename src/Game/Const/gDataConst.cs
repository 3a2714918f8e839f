/*
 * A readonly field over a mutable List, so callers can still add or remove scene numbers.
 */
using System.Collections.Generic;

namespace Game.Const {
public static class gDataConst
{
    //春泉之里的場景編號
    public static readonly List<ushort> C_ArySpringIdList = new List<ushort> { 10110, 10111 };
}
}
