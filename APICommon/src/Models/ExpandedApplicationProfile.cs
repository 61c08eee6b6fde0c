/*
 * Serializable application profile extended with a numeric profile ID and profile name.
 */
using SollavanAPI;
using System;
namespace APICommon.Models
{
    [Serializable]
    public class ExpandedApplicationProfile : ApplicationProfile
    {
        public int ProfileID { get; set; }
        public string ProfileName { get; set; }
        public ExpandedApplicationProfile()
        {
        }
    }
}
