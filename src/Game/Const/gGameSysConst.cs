/*
 * Lists the eleven E_FWSType fight-server kinds that count as PK. The field is readonly only as a
 * reference, so the list's contents can still change at runtime.
 */
using System.Collections.Generic;
using Game.Type;

namespace Game.Const {
public static class gGameSysConst
{
    //PK 類的戰鬥伺服器
    public static readonly List<E_FWSType> C_FWS_PKs = new List<E_FWSType> {
        E_FWSType.FWS_BEQ, E_FWSType.FWS_ArenaPK, E_FWSType.FWS_5to5, E_FWSType.FWS_CityPK,
        E_FWSType.FWS_CityArenaPK, E_FWSType.FWS_GMBeQ, E_FWSType.FWS_Chaos5to5, E_FWSType.FWS_Mix5to5,
        E_FWSType.FWS_Br, E_FWSType.FWS_SerWorldPK, E_FWSType.FWS_SerPKFakePlayer,
    };
}
}
