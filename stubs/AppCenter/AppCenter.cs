// Stand-in for Microsoft.AppCenter (+ .Analytics, .Crashes): Start and TrackError are recorded in memory, nothing is sent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        private static readonly List<Type> StartedServices = new List<Type>();

        public static string AppSecret { get; private set; }

        public static void Start(string appSecret, params Type[] services)
        {
            lock (StartedServices)
            {
                AppSecret = appSecret;
                StartedServices.AddRange(services.Except(StartedServices));
            }
        }

        internal static bool IsStarted(Type service)
        {
            lock (StartedServices)
            {
                return StartedServices.Contains(service);
            }
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    /// <summary>The analytics service, named to AppCenter.Start.</summary>
    public class Analytics
    {
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        private static readonly List<KeyValuePair<DateTime, Exception>> Errors = new List<KeyValuePair<DateTime, Exception>>();

        /// <summary>The errors tracked since the service started, with their UTC times.</summary>
        public static IList<KeyValuePair<DateTime, Exception>> TrackedErrors
        {
            get
            {
                lock (Errors)
                {
                    return Errors.ToList().AsReadOnly();
                }
            }
        }

        /// <summary>Ignored until AppCenter.Start has started this service.</summary>
        public static void TrackError(Exception exception)
        {
            if (!AppCenter.IsStarted(typeof(Crashes)))
            {
                return;
            }

            lock (Errors)
            {
                Errors.Add(new KeyValuePair<DateTime, Exception>(DateTime.UtcNow, exception));
            }
        }
    }
}
