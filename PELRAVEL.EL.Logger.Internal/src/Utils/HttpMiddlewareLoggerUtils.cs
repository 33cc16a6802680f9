/*
 * Helpers for HTTP request logging. GetReqPathTemplate maps a concrete request path to the key of
 * the first matching regex in a dictionary such as the one PrepareReqs builds, and falls back to
 * the raw path. GetSerialNumberFromCertificate returns a certificate's simple name, but only when
 * the endpoint matches a configured pattern.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;

namespace PELRAVEL.EL.Logger.Internal.Utils;
internal class HttpMiddlewareLoggerUtils
{
    public static string GetReqPathTemplate(string requestPath, IDictionary<string, Regex> reqTemplates)
    {
        // Dictionary enumeration order decides which template wins when several regexes match the
        // same path.
        foreach (KeyValuePair<string, Regex> req in reqTemplates)
        {
            if (req.Value.IsMatch(requestPath))
            {
                return req.Key;
            }
        }

        return requestPath;
    }

    public static string GetSerialNumberFromCertificate(string endpoint, X509Certificate2 certificate,
        string endpointSerialNumberRegex)
    {
        try
        {
            // The endpoint is lowercased before matching, so the pattern has to target lowercase
            // text; an empty or null pattern turns the lookup off.
            bool isSerialNumberEndpoint = !string.IsNullOrEmpty(endpointSerialNumberRegex)
                && Regex.IsMatch(endpoint.ToLower(), endpointSerialNumberRegex);

            if (isSerialNumberEndpoint)
            {
                // A null certificate yields null rather than an empty string.
                return certificate?.GetNameInfo(X509NameType.SimpleName, false);
            }

            return string.Empty;
        }
#pragma warning disable CA1031 // Do not catch general exception types
        catch (Exception)
        {
            // Any failure, such as a null endpoint or an invalid pattern, gives an empty string.
            return string.Empty;
        }
#pragma warning restore CA1031 // Do not catch general exception types
    }
}
