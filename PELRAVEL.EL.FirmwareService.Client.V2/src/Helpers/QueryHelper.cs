/*
 * Appends key=value pairs joined by & to a resource path after a ?. For example, downloadUrl=False
 * turns resource into resource?downloadUrl=False.
 */
using System.Collections.Generic;
using System.Linq;

namespace PELRAVEL.EL.FirmwareService.Client.V2.Helpers;

public static class QueryHelper
{
    public static string AddQueryString(string resource, Dictionary<string, string> queryStringDict)
    {
        // A null or empty dictionary returns the path unchanged, with no ? added.
        if (queryStringDict == null || queryStringDict.Count == 0)
        {
            return resource;
        }

        var result = string.Join("&", queryStringDict.Select(kvp => $"{kvp.Key}={kvp.Value}"));

        return $"{resource}?{result}";
    }
}
