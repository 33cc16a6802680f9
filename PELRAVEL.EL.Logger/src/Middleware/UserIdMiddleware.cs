/*
 * Reads the user id from the context and, when it is non-empty, stores it in HttpContext.Items and
 * pushes it as a log property around the rest of the pipeline. It is added through
 * AddUserMiddleware rather than InitializeHttpLogger, so the caller chooses where it runs.
 */
using Microsoft.AspNetCore.Http;
using PELRAVEL.EL.Logger.Http.Extensions;
using System.Threading.Tasks;

namespace PELRAVEL.EL.Logger.Middleware
{
    internal class UserIdMiddleware
    {
        private readonly RequestDelegate _next;

        public UserIdMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        public async Task Invoke(HttpContext context)
        {
            var userId = context.GetUserId();

            if (!string.IsNullOrEmpty(userId))
            {
                context.Items["X-WG-User-Id"] = userId;
                using var elLogContext = ELLogContext.SetUserId(userId);
                await _next(context);
            }
            else
            {
                await _next(context);
            }
        }
    }
}
