/*
 * Defines when an in-app message may be displayed, with values numbered from zero.
 */
namespace APICommon.InAppMessaging
{
    public enum DisplayCriterias
    {
        Immediate = 0,
        Scheduled = 1,
        After15Times = 2
    }
}
