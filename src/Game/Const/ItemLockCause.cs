/*
 * Item-slot lock cause; only None (0) is defined, matching E_Thing_message.None.
 */
namespace Game.Const {
//物品格上鎖原因 (CThingManage.IsClientLockCheck)
public enum ItemLockCause : byte
{
    None = 0,
}
}
