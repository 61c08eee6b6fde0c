/*
 * Serializable record of one app instance a profile uses: platform, version, use count and
 * last-use time.
 */
using System;
namespace APICommon.Devices
{
    [Serializable]
    public class ProfileDevicesDataModel
    {
        public string AppInstanceID { get; set; }
        public string Platform { get; set; }
        public string Version { get; set; }
        public int TimesUsed { get; set; }
        public DateTime LastUsed { get; set; }
    }
}
