/*
 * Copies a correlation id and a tenant id from the current request's HttpContext.Items onto each
 * background job as it is created, storing them as job parameters under the same names.
 */
using Hangfire.Client;
using Hangfire.Common;
using Hangfire.Server;
using Microsoft.AspNetCore.Http;

namespace PELRAVEL.EL.Hangfire.Extensions.Filters;
internal class UseAgencyIdAndCorIdFromHeaderFilter : IClientFilter
{
    private readonly IHttpContextAccessor _httpContextAccessor;
    internal UseAgencyIdAndCorIdFromHeaderFilter(IHttpContextAccessor httpContextAccessor)
    {
        _httpContextAccessor = httpContextAccessor;
    }
    public void OnCreating(CreatingContext filterContext)
    {
    }
    /// <summary>
    /// Runs after the job exists, since SetJobParameter needs its Id. Outside a request there is no
    /// HttpContext, so nothing is copied.
    /// </summary>
    public void OnCreated(CreatedContext filterContext)
    {
        if (_httpContextAccessor != null && _httpContextAccessor.HttpContext != null)
        {
            // Each key is copied only if present, and its value is stored as its ToString text.
            if (_httpContextAccessor.HttpContext.Items.TryGetValue("x-pelravel-correlation-id", out var correlationIdValue))
            {
                filterContext.Connection.SetJobParameter(filterContext.BackgroundJob.Id, "x-pelravel-correlation-id", correlationIdValue.ToString());
            }

            if (_httpContextAccessor.HttpContext.Items.TryGetValue("X-WG-Tenant-Id", out var tenantIdValue))
            {
                filterContext.Connection.SetJobParameter(filterContext.BackgroundJob.Id, "X-WG-Tenant-Id", tenantIdValue.ToString());
            }
        }
    }
}
