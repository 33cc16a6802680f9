/*
 * Builds memory-cache keys for the dashboard filters.
 */
using System.Runtime.CompilerServices;

namespace PELRAVEL.EL.Hangfire.Extensions.Filters.Dashboard.Utils;

internal static class CacheHelper
{
    /// <summary>
    /// CallerFilePath fills callerName with the calling source path. Keeping only its file name
    /// gives each filter its own keys, e.g. HF:TotpAuthorizationFilter:&lt;ip&gt;:&lt;userId&gt;.
    /// </summary>
    public static string GetCacheKey(string ipAddress, string? userId = null, [CallerFilePath] string callerName = "unknown")
    {
        callerName = System.IO.Path.GetFileNameWithoutExtension(callerName);
        var keyBase = $"HF:{callerName}";
        
        if (userId == null)
            return $"{keyBase}:{ipAddress}";

        return $"{keyBase}:{ipAddress}:{userId}";
    }
}
