/*
 * Holds four application-instance counts: all and active instances, both overall and for the last
 * period. The properties are long, but the second constructor takes int arguments that widen
 * implicitly.
 */
namespace APICommon
{
    public class ApplicationSummaryStats
    {
        public long TotalNoOfAppInstances { get; set; }
        public long TotalNoOfActiveAppInstances { get; set; }
        public long NoOfAppInstancesLastPeriod { get; set; }
        public long NoOfActiveAppInstancesLastPeriod { get; set; }

        public ApplicationSummaryStats()
        {
            TotalNoOfAppInstances            = 0;
            TotalNoOfActiveAppInstances      = 0;
            NoOfAppInstancesLastPeriod       = 0;
            NoOfActiveAppInstancesLastPeriod = 0;
        }

        /// <summary>
        /// Counts beyond int range can't be passed here and must be assigned through the properties
        /// instead.
        /// </summary>
        public ApplicationSummaryStats(int totalNoOfAppInstances, int totalNoOfActiveAppInstances, int noOfAppInstancesLastPeriod, int noOfActiveAppInstancesLastPeriod)
        {
            TotalNoOfAppInstances            = totalNoOfAppInstances;
            TotalNoOfActiveAppInstances      = totalNoOfActiveAppInstances;
            NoOfAppInstancesLastPeriod       = noOfAppInstancesLastPeriod;
            NoOfActiveAppInstancesLastPeriod = noOfActiveAppInstancesLastPeriod;
        }
    }
}
