/*
 * Serializable request naming the app instance and profile to remove.
 */
using System;
namespace APICommon.Devices
{
    [Serializable]
    public class SollavanDevicesRemoveData
    {
        public string ApplicationInstanceID { get; set; }
        public long ProfileID { get; set; }
    }
}
