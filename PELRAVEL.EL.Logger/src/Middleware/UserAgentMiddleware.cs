/*
 * Copies the X-WG-User-Agent header into HttpContext.Items and pushes it as a log property around
 * the rest of the pipeline, only when the header is present.
 */
using Microsoft.AspNetCore.Http;
using System.Threading.Tasks;

namespace PELRAVEL.EL.Logger.Middleware
{
    public class UserAgentMiddleware
    {
        private readonly RequestDelegate _next;

        public UserAgentMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        public async Task Invoke(HttpContext context)
        {
            // Only presence is checked, so an empty value is still pushed; Items keeps the
            // StringValues, while the log property gets a comma-joined string.
            if (context.Request.Headers.TryGetValue("X-WG-User-Agent", out var userAgent))
            {
                context.Items["X-WG-User-Agent"] = userAgent;
                using var elLogContext = ELLogContext.SetUserAgent(userAgent);
                await _next(context);
            }
            else
            {
                await _next(context);
            }
        }
    }
}
