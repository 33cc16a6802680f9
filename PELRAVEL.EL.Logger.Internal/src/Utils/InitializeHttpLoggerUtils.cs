/*
 * Compiles route templates into anchored regexes keyed by the template text, for use with
 * GetReqPathTemplate.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace PELRAVEL.EL.Logger.Internal.Utils;
internal class InitializeHttpLoggerUtils
{
    public static IDictionary<string, Regex> PrepareReqs(IEnumerable<string> endpointTemplates)
    {
        // Duplicate templates make ToDictionary throw an ArgumentException.
        return endpointTemplates.ToDictionary(
            template => template,
            GetTemplateRegex);
    }

    private static Regex GetTemplateRegex(string template)
    {
        // Each {name} placeholder becomes [^/]+ and a leading slash is added, so users/{id} gives
        // ^/users/[^/]+$, which matches /users/42 but not /users/42/x.
        return new Regex("^/" + Regex.Replace(template, "{[^}]+}", "[^/]+") + "$");
    }
}
