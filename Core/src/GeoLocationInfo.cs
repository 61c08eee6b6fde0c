/*
 * Holds a lookup status code and message with IP and country fields.
 */
namespace Core
{
    public class GeoLocationInfo
    {
        public string StatusCode;
        public string StatusMessage;

        public string IpAddress;
        public string CountryCode;
        public string CountryName;
    }
}
