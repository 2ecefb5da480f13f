/*
 * Builds VIP event names; for example, a FuncType with value 3 gives "Vip_Unlock_3".
 */
namespace Base
{
    public static class VipEvent
    {
        public const string VIP_UPGRADE = "Vip_Upgrade";
        const string VIP_UNLOCK = "Vip_Unlock_{0}";

        public static string GetEventByFuncType(FuncType type)
        {
            return string.Format(VIP_UNLOCK, (int)type);
        }
    }
}
