/*
 * Reads the tenant header and, when it is non-empty, stores it in HttpContext.Items and pushes it
 * as the agency id log property for the rest of the pipeline.
 */
using Microsoft.AspNetCore.Http;
using System.Threading.Tasks;

namespace PELRAVEL.EL.Logger.Middleware
{
    internal class AgencyIdMiddleware
    {
        private readonly RequestDelegate _next;

        public AgencyIdMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        public async Task Invoke(HttpContext context)
        {
            var agencyId = GetAgencyId(context);

            if (!string.IsNullOrEmpty(agencyId))
            {
                context.Items["X-WG-Tenant-Id"] = agencyId;
                // The using declaration keeps the property until _next has completed.
                using var elLogContext = ELLogContext.SetAgencyId(agencyId);
                await _next(context);
            }
            else
            {
                await _next(context);
            }
        }

        internal static string GetAgencyId(HttpContext context)
        {
            // A missing header leaves default StringValues, whose ToString is empty, so the
            // request takes the else branch; several values are joined with commas.
            context.Request.Headers.TryGetValue("X-WG-Tenant-Id", out var agencyId);

            return agencyId.ToString();
        }
    }
}
