/*
 * Holds the protocol, host, endpoint and parameter map of one REST request. It renders them either
 * as a plain URL or as a signed URL through a SignedRequestHelper built from the access keys and
 * host.
 */
using System.Collections.Generic;
using System.Web;

namespace Core
{
	internal class RestRequestBuilder
	{
		private readonly string _protocol;
		private readonly string _host;
		private readonly string _endpoint;
		private readonly Dictionary<string, string> _parameters;
		private readonly SignedRequestHelper _signHelper;
		
		
		public RestRequestBuilder(string protocol, string host, string endpoint, Dictionary<string, string> parameters, string awsAccessKeyId, string awsSecretKey) 
		{
		    _protocol = protocol;
			_host = host;
			_endpoint = endpoint;
		    _parameters = parameters;
		    _signHelper = new SignedRequestHelper(awsAccessKeyId, awsSecretKey, _host);
		}

		public string GetQueryString()
		{
			// Pairs are joined with & in dictionary order, and HttpUtility.UrlEncode encodes each
			// key and value, so {q: "a b"} gives "q=a+b". An empty map gives "", and GetURL then
			// ends in a bare "?".
			var builder = "";
			foreach (var pair in _parameters)
			{
				if (builder.Length > 0) builder += "&";

				builder += (HttpUtility.UrlEncode(pair.Key) + "=" + HttpUtility.UrlEncode(pair.Value));
			}

			return builder;
		}

		public string GetURLBase()
		{
			return _protocol + _host + _endpoint;
		}

		public string GetURL()
		{
			return GetURLBase() + "?" + GetQueryString();
		}

		public string GetSignedURL()
		{
			return _signHelper.Sign(_parameters);
		}
	}
}
