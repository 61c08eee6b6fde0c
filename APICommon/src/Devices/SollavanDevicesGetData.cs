/*
 * Serializable request pairing an application instance ID with a profile ID.
 */
using System;
namespace APICommon.Devices
{
    [Serializable]
    public class SollavanDevicesGetData
    {
        public string ApplicationInstanceID { get; set; }
        public long ProfileID { get; set; }
    }
}
