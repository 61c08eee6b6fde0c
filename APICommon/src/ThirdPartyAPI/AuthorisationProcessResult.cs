/*
 * Holds two flags, both false by default: whether authorisation was processed and whether it
 * succeeded.
 */
namespace APICommon.ThirdPartyAPI
{
    public class AuthorisationProcessResult
    {
        public bool Processed;
        public bool Authorised;
    }
}
