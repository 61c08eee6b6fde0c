/*
 * Describes one fetch request with a URL, an HTTP method name and a raw body, all held as strings.
 */
using System;
using Newtonsoft.Json;

namespace APICommon.TrackDatasourceConfig
{
    [Serializable()]
    public class TrackFetchRequest
    {

        public string URL { get; set; }
        public string Method { get; set; }
        public string RawBody { get; set; }
    }
}
