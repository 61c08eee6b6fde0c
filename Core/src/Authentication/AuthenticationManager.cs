using APICommon.Common;
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Core.Authentication
{
    /// <summary>
    /// Static, unsynchronised dictionaries hold the auth state for the whole process, so concurrent
    /// calls share and can race on them.
    /// </summary>
    internal static class AuthenticationManager
    {
        #region Fields
        private static readonly log4net.ILog LogWriter = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private static int AuthenticationTimeoutMinutes = 5;

        // Store last authenticated times by domain, so if we have previously authenticated and we hit the site again we can avoid ANOTHER login.

        /// <summary>
        /// Last successfully authenticated times in DateTime by domain url. Used to avoid reauthenticating every request (if the auth cookies are
        /// still valid).
        /// </summary>
        private static Dictionary<string, DateTime> _lastAuthenticatedRequestTime = new Dictionary<string, DateTime>();

        /// <summary>
        /// Keyed by the full url, not the domain, so a failure on one login url does not block a
        /// different url on the same domain.
        /// </summary>
        private static Dictionary<string, bool> _authenticationFailedThisSession = new Dictionary<string, bool>(); 
        #endregion

        #region Methods
        /// <summary>
        /// True while the last recorded success for the url's domain is within
        /// AuthenticationTimeoutMinutes, e.g. recorded at 10:00 counts until 10:05 inclusive.
        /// </summary>
        private static bool StillAuthenticated(string url)
        {
            string domainUrl = new URLStructure(url).GetDomainUrl();

            if (_lastAuthenticatedRequestTime.ContainsKey(domainUrl))
            {
                if (_lastAuthenticatedRequestTime[domainUrl].AddMinutes(AuthenticationTimeoutMinutes) >= DateTime.Now)
                {
                    // Still approximately authenticated
                    return true;
                }
            }

            return false;
        }

        private static bool AuthenticationAlreadyFailedThisSession(string url)
        {
            return _authenticationFailedThisSession.ContainsKey(url) && _authenticationFailedThisSession[url] == true;
        }

        private static void FailAuthenticationForSession(string url)
        {
            if (!_authenticationFailedThisSession.ContainsKey(url))
            {
                _authenticationFailedThisSession.Add(url, true);
            }
            else
            {
                _authenticationFailedThisSession[url] = true;
            }
        }

        /// <summary>
        /// Resets both caches, so the next Authenticate call for any url posts the login again.
        /// </summary>
        public static void ClearAuthenticationSessions()
        {
            _authenticationFailedThisSession.Clear();
            _lastAuthenticatedRequestTime.Clear();
        }
                        
        /// <summary>
        /// Keyed by domain so any url on the same site shares one timestamp.
        /// </summary>
        private static void UpdateLastAuthenticatedRequestTime(string url)
        {
            string domainUrl = new URLStructure(url).GetDomainUrl();

            if (_lastAuthenticatedRequestTime.ContainsKey(domainUrl))
            {
                _lastAuthenticatedRequestTime[domainUrl] = DateTime.Now;
            }
            else
            {
                _lastAuthenticatedRequestTime.Add(domainUrl, DateTime.Now);
            }
        }
                
        /// <summary>
        /// Postback our login credentials if required to do so and we haven't already authenticated USING THIS HTTP OBJECT this session.
        /// </summary>
        /// <returns></returns>
        internal static bool Authenticate(ContentFetcher contentFetcher, string url, List<SerializableKeyValuePair<String, String>> headers, List<SerializableKeyValuePair<String, String>> parameters, CredentialsModel credentials, string successCriteria)
        {
            // A url that already failed returns true, not false, so callers carry on
            // unauthenticated instead of retrying until ClearAuthenticationSessions runs.
            if (AuthenticationAlreadyFailedThisSession(url))
            {
                LogWriter.Debug("URL[" + url + "] Skipping Authentication, already failed this session");
                return true;
            }
            
            // If we recently made an authenticated request to the same domain, we can assume that our existing auth is still valid. Don't authenticate.
            if (StillAuthenticated(url))
            {
                LogWriter.Debug("URL[" + url + "] Still Authenticated");

                return true;
            }

            // Add headers (including session ones like cookies).
            if (headers != null && headers.Count > 0)
            {
                contentFetcher.AddHeaders(headers);
            }

            // Parameters don't require nameValue pairs, but the http library does.. nice.
            NameValueCollection parametersNameValue = new NameValueCollection();
            // Parameters must not be null; each value has its credential tokens substituted before
            // posting.
            foreach (SerializableKeyValuePair<String, String> parameter in parameters)
            {
                string parameterValue = ReplaceCredentialsTokensInParameterValue(parameter.Value, credentials);

                parametersNameValue.Add(parameter.Key, parameterValue);
            }

            URLStructure urlStructure = new URLStructure(url);

            // Existing cookies for the domain are dropped first so the login response sets a fresh
            // session.
            contentFetcher.ClearCookies(urlStructure.GetDomainUrl());
            
            string response = contentFetcher.Authenticate(url, parametersNameValue);
            // With no successCriteria any response counts as a success and nothing is recorded as
            // failed.
            if (!string.IsNullOrEmpty(successCriteria))
            {
                // A response lacking the criteria text marks the url failed, which blocks further
                // attempts this session.
                if (!response.Contains(successCriteria))
                {
                    LogWriter.Warn("URL[" + url + "] Response " + StringHelper.LargeStringDebugSnippet("", response));

                    FailAuthenticationForSession(url);

                    return false;
                }
            }

            UpdateLastAuthenticatedRequestTime(url);
            
            return true;
        }

        /// <summary>
        /// Credentials must be non-null when a value holds a token; values without tokens pass
        /// through unchanged.
        /// </summary>
        private static string ReplaceCredentialsTokensInParameterValue(string rawParameterValue, CredentialsModel authenticationData)
        {
            string parameterValue = rawParameterValue;
                                            
            if (parameterValue.Contains("__USERNAME__"))
            {
                parameterValue = parameterValue.Replace("__USERNAME__", authenticationData.Username);
            }
            if (parameterValue.Contains("__PASSWORD__"))
            {
                parameterValue = parameterValue.Replace("__PASSWORD__", authenticationData.Password);
            }

            return parameterValue;
        }
        #endregion
    }
}
