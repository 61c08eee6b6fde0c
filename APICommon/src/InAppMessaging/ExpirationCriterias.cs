/*
 * Defines two expiration conditions for an in-app message, with Read at zero.
 */
namespace APICommon.InAppMessaging
{
    public enum ExpirationCriterias
    {
        Read = 0,
        ActionTaken = 1
    }
}
