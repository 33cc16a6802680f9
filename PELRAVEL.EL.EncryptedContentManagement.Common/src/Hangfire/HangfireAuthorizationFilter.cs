/*
 * Lets the Hangfire dashboard open only for authenticated requests; a null user or identity is
 * refused.
 */
using Hangfire.Dashboard;

namespace PELRAVEL.EL.EncryptedContentManagement.Common.Hangfire
{
    public class HangfireAuthorizationFilter : IDashboardAuthorizationFilter
    {
        public bool Authorize(DashboardContext context)
        {
            var httpContext = context.GetHttpContext();

            return httpContext.User?.Identity?.IsAuthenticated == true;
        }
    }
}
