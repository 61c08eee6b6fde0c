namespace APICommon
{
    /// <summary>
    /// The parts an application instance id was made from: platform, version, random text and
    /// creation time in epoch seconds.
    /// </summary>
    public class ApplicationInstanceEntity
    {
        public string ApplicationInstanceId { get; private set; }
        public string Platform { get; private set; }
        public string Version { get; private set; }
        public string RandomString { get; private set; }
        public int Epoch { get; private set; }

        public ApplicationInstanceEntity(string applicationInstanceId, string platform, string version, string randomString, int epoch)
        {
            ApplicationInstanceId = applicationInstanceId;
            Platform = platform;
            Version = version;
            RandomString = randomString;
            Epoch = epoch;
        }
    }
}
