/*
 * Carries an HTTP status code together with a string field named asString.
 */
using System.Net;
using Newtonsoft.Json;

namespace APICommon
{
    public class RestResponse
    {
        public HttpStatusCode statusCode;
        public string         asString;
    }
}
