/*
 * Builds a signed HTTPS GET URL for a product API request. Sign copies the caller's parameters
 * into an ordinally sorted dictionary and sets the access key id and a UTC timestamp. It joins the
 * parameters into an RFC 3986 encoded query string, signs the method, host, path and query with
 * HMAC-SHA256, and appends the Base64 signature. The HMAC instance is made once in the constructor
 * and reused by every Sign call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace Core
{
    /// <summary>
    /// Signs product API requests with AWS signature version 2 (HMAC-SHA256 over the sorted,
    /// RFC 3986 encoded query string).
    /// </summary>
    internal class SignedRequestHelper
    {
        private const string RequestMethod = "GET";
        private const string RequestUri = "/onca/xml";

        private readonly string _accessKeyId;
        private readonly string _destinationHost;
        private readonly HMAC _signer;

        public SignedRequestHelper(string accessKeyId, string secretKey, string destinationHost)
        {
            _accessKeyId = accessKeyId;
            // The host is lower-cased once, so the string to sign and the returned URL both use
            // the same form.
            _destinationHost = destinationHost.ToLowerInvariant();
            _signer = new HMACSHA256(Encoding.UTF8.GetBytes(secretKey));
        }

        public string Sign(IDictionary<string, string> request)
        {
            // Ordinal order sorts keys by character code, so upper-case keys come before
            // lower-case ones in the signed query.
            var sortedParameters = new SortedDictionary<string, string>(request, StringComparer.Ordinal);
            // A Signature passed in by the caller is dropped, so it is neither signed nor appended
            // twice.
            sortedParameters.Remove("Signature");
            sortedParameters["AWSAccessKeyId"] = _accessKeyId;
            sortedParameters["Timestamp"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);

            var canonicalQueryString = new StringBuilder();
            foreach (var parameter in sortedParameters)
            {
                if (canonicalQueryString.Length > 0)
                {
                    canonicalQueryString.Append("&");
                }
                canonicalQueryString.Append(PercentEncodeRfc3986(parameter.Key)).Append("=").Append(PercentEncodeRfc3986(parameter.Value));
            }

            var stringToSign = RequestMethod + "\n" + _destinationHost + "\n" + RequestUri + "\n" + canonicalQueryString;
            var signature = Convert.ToBase64String(_signer.ComputeHash(Encoding.UTF8.GetBytes(stringToSign)));

            return "https://" + _destinationHost + RequestUri + "?" + canonicalQueryString + "&Signature=" + PercentEncodeRfc3986(signature);
        }

        private static string PercentEncodeRfc3986(string value)
        {
            var encoded = new StringBuilder();
            // Each UTF-8 byte is encoded on its own, so "é" becomes "%C3%A9"; a null value encodes
            // as an empty string.
            foreach (var b in Encoding.UTF8.GetBytes(value ?? ""))
            {
                var c = (char)b;
                if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '~')
                {
                    encoded.Append(c);
                }
                else
                {
                    // X2 gives two upper-case hex digits, so a space becomes "%20" rather than
                    // "+".
                    encoded.Append('%').Append(b.ToString("X2"));
                }
            }
            return encoded.ToString();
        }
    }
}
