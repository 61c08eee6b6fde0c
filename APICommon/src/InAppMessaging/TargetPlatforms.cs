/*
 * Lists the platforms an in-app message can target, with All at zero.
 */
namespace APICommon.InAppMessaging
{
    public enum TargetPlatforms
    {
        All = 0,
        Desktop = 1,
        WindowsDesktop = 2,
        MacDesktop = 3,
        AppStoreMacDesktop = 4,
        iOS = 5,
        InternalAdmin = 6
    }
}
