/*
 * Holds a URL split into protocol, host, port, endpoint path and a dictionary of query parameters.
 * It is built either from parts or by parsing a full URL with System.Uri. UpdateParameter changes
 * the dictionary, and GetUrl rebuilds the URL from the current parts, escaping each value.
 * GetQueryString and GetRawUrl return text captured at construction and do not follow later
 * parameter changes. The port is written into any output only when it differs from the default for
 * http or https.
 */
using System;
using System.Collections.Generic;

namespace APICommon.Common
{
    public class URLStructure
    {
        readonly string        _rawUrl = "";
        readonly string _rawQueryString = "";
        readonly string       _protocol = "";
        readonly string           _host = "";
        readonly string       _endpoint = "";
        int                        _port;
        readonly Dictionary<string, string> _parameters = new Dictionary<string, string>();

        public string Protocol { get { return _protocol; } }
        public string Host     { get { return _host; } }
        public string Endpoint { get { return _endpoint; } }

        public Dictionary<string,string> Parameters { get {return _parameters; } }

        private void SetDefaultPort(string protocol)
        {
            if(protocol.ToLower().Equals("https://")) _port = 443;
            if(protocol.ToLower().Equals("http://"))  _port = 80;
        }

        public URLStructure(string protocol,string host,string endpoint,Dictionary<string,string> parameters)
        {
            _protocol   = protocol;
            _host       = host;
            SetDefaultPort(_protocol);
            _endpoint   = endpoint;
            // The caller's dictionary is stored by reference, so UpdateParameter also changes the
            // caller's dictionary.
            _parameters = parameters;
            // Built from the unescaped values, unlike GetUrl; for example, {q: "a b"} gives "q=a
            // b" here but "q=a%20b" from GetUrl.
            _rawQueryString = BuildQueryStringFromParameters(parameters);
        }

        public URLStructure(string protocol,string host,int port,string endpoint,Dictionary<string,string> parameters)
        {
            _protocol   = protocol;
            _host       = host;
            _port       = port;
            _endpoint   = endpoint;
            _parameters = parameters;
            _rawQueryString = BuildQueryStringFromParameters(parameters);
        }

        /// <summary>
        /// Joins the pairs with '&amp;' in the dictionary's enumeration order; for example, {a: 1,
        /// b: 2} gives "a=1&amp;b=2". An empty dictionary gives "".
        /// </summary>
        private static string BuildQueryStringFromParameters(Dictionary<string,string> parameters)
        {
            string queryString = "";

            foreach(KeyValuePair<string,string> kv in parameters)
            {
                if(queryString.Length > 0) queryString += "&";
                queryString += kv.Key + "=" +kv.Value;
            }

            return queryString;
        }

        private static Dictionary<string,string> ExtractParametersFromQueryString(string qString)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();

            // An empty query splits into one empty piece, which has no '=' and is dropped, so the
            // result is an empty dictionary.
            string[] pairs = qString.Split('&');
            if(pairs.Length > 0)
            {
                foreach(string pair in pairs)
                {
                    // Only the first '=' separates key from value, so "k=a=b" keeps the value
                    // "a=b". Pieces with no '=' are dropped.
                    string[] kv = pair.Split(new[] { '=' }, 2);
                    // The first occurrence of a key wins; for example, "a=1&a=2" yields a → 1.
                    if(kv.Length >= 2 && !parameters.ContainsKey(kv[0]))
                    {
                        parameters.Add(URLDecode(kv[0]),URLDecode(kv[1]));
                    }
                }
            }

            return parameters;
        }

        /// <summary>
        /// The query string is expected without its leading '?'. It is stored as given, undecoded,
        /// whereas the url constructor stores the query decoded.
        /// </summary>
        public URLStructure(string protocol,string host,string endpoint,string queryString)
        {
            _protocol   = protocol;
            _host       = host;
            SetDefaultPort(protocol);
            _endpoint   = endpoint;
            _parameters = ExtractParametersFromQueryString(queryString);
            this._rawQueryString = queryString;
        }

        public URLStructure(string url)
        {
            _rawUrl = url;
            // System.Uri throws UriFormatException for a relative or malformed URL, so this
            // constructor needs an absolute one.
            var uri = new Uri(url);

            _protocol = uri.Scheme + "://";
            _host     = uri.Host;
            _endpoint = uri.AbsolutePath;
            _port     = uri.Port;

            // The query is split on '&' and '=' before each key and value is decoded, so an
            // encoded "%26" or "%3D" stays inside its value. The stored raw query is decoded whole.
            _rawQueryString = URLDecode(uri.Query.Replace("?", ""));
            _parameters = ExtractParametersFromQueryString(uri.Query.Replace("?", ""));
        }

        /// <summary>
        /// Returns 1 when the key is absent. When the key is present but not an integer, TryParse
        /// sets the page to 0; for example, page=abc gives 0 and page=3 gives 3.
        /// </summary>
        public int GetCurrentPaginationPage(string paginationParameterKey)
        {
            int currentPage = 1;

            if(_parameters.ContainsKey(paginationParameterKey))
                Int32.TryParse(_parameters[paginationParameterKey],out currentPage);

            return currentPage;
        }

        /// <summary>
        /// Adds the key or overwrites its value. The change shows in GetUrl but not in
        /// GetQueryString.
        /// </summary>
        public void UpdateParameter(string key,string value)
        {
            if(_parameters.ContainsKey(key))
                _parameters[key] = value;
            else
                _parameters.Add(key, value);
        }

        public string GetUrl()
        {
            var url = GetBaseUrl();
            string qString = "";

            foreach(KeyValuePair<string,string> kv in _parameters)
            {
                if(qString.Length > 0) qString += "&";
                qString += kv.Key + "=" + URLEncode(kv.Value);
            }

            if(qString.Length > 0) url += "?" + qString;

            return url;
        }

        public string GetRawUrl()
        {
            return _rawUrl;
        }


        public string GetBaseUrl()
        {
            return GetDomainUrl() + _endpoint;
        }

        /// <summary>
        /// Ignores the endpoint and returns the site root with a trailing slash.
        /// </summary>
        public string GetDocrootUrl()
        {
            return GetDomainUrl() + "/";
        }

        public string GetDomainUrl()
        {
            var portDescriptor = "";
            if( (_protocol.ToLower().Equals("http://")  && _port != 80) ||
                (_protocol.ToLower().Equals("https://") && _port != 443))
            {
                portDescriptor = ":" + _port;
            }

            return _protocol + _host + portDescriptor;
        }

        public string GetQueryString()
        {
            return _rawQueryString;
        }

        /// <summary>
        /// A null value passes through as null; in GetUrl this turns a null value into "k=".
        /// </summary>
        static private string URLEncode(string str)
        {
            return str != null ? Uri.EscapeDataString(str) : null;
        }

        static private string URLDecode(string str)
        {
            return str != null ? Uri.UnescapeDataString(str) : null;
        }
    }
}
