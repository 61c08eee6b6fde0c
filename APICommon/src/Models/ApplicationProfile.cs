using System;
using System.Collections.Generic;
using Action = APICommon.ActionTracking.Action;

namespace SollavanAPI
{
    /// <summary>
    /// What the client tells the server about itself on each profile update, with the actions to
    /// pass on; NoOfTimesUsed is counted by the server.
    /// </summary>
    [Serializable]
    public class ApplicationProfile
    {
        public string ApplicationInstanceId { get; set; }
        public string Platform { get; set; }
        public string Version { get; set; }
        public string GeoLocationCode { get; set; }
        public List<Action> Actions { get; set; }
        public int Context { get; set; }
        public int NoOfTimesUsed { get; set; }

        public ApplicationProfile()
        {
            Actions = new List<Action>();
        }

        public ApplicationProfile(string applicationInstanceId, string platform, Version version, string geoLocationCode, List<Action> actions, int context)
        {
            ApplicationInstanceId = applicationInstanceId;
            Platform = platform;
            Version = version.ToString();
            GeoLocationCode = geoLocationCode;
            Actions = actions;
            Context = context;
        }
    }
}
