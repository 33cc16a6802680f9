/*
 * Registers the request logging middleware in a fixed order and builds the route lookup
 * HttpContextMiddleware uses. Each middleware wraps the next one, so properties pushed by earlier
 * ones are in the log context of every later one, and UnauthorizedAccessMiddleware, registered
 * last, checks the status code after the rest of the pipeline returns. AddUserMiddleware is kept
 * separate so the caller decides where it sits.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using PELRAVEL.EL.Logger.Internal.Utils;
using PELRAVEL.EL.Logger.Middleware;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace PELRAVEL.EL.Logger
{
    public static class LoggerInitializationExtension
    {
        public static IApplicationBuilder InitializeHttpLogger(this IApplicationBuilder builder,
            IActionDescriptorCollectionProvider actionCollectionProvider, string endpointSerialNumberRegex = "")
        {
            // Registered first so that every later event in the request, including the security
            // log, carries the correlation id.
            builder.UseMiddleware<CorrelationIdMiddleware>();
            // The regex string, empty by default, is handed to the middleware for the certificate
            // fallback.
            builder.UseMiddleware<DeviceSerialNumberMiddleware>(endpointSerialNumberRegex);
            builder.UseMiddleware<UserAgentMiddleware>();
            builder.UseMiddleware<AgencyIdMiddleware>();
            builder.UseMiddleware<HttpContextMiddleware>(PrepareReqs(actionCollectionProvider));
            builder.UseMiddleware<UnauthorizedAccessMiddleware>();
            return builder;
        }

        public static IApplicationBuilder AddUserMiddleware(this IApplicationBuilder builder)
        {
            builder.UseMiddleware<UserIdMiddleware>();
            return builder;
        }

        /// <summary>
        /// Only attribute-routed actions contribute; templates are lowercased and deduplicated so
        /// they line up with the lowercased request paths HttpContextMiddleware matches against
        /// them.
        /// </summary>
        private static IDictionary<string, Regex> PrepareReqs(IActionDescriptorCollectionProvider actionCollectionProvider)
        {
            var templates = from d in actionCollectionProvider.ActionDescriptors.Items
                            where d.AttributeRouteInfo != null
                            select d.AttributeRouteInfo.Template?.ToLower();

            var routes = templates.Distinct();
            return InitializeHttpLoggerUtils.PrepareReqs(routes);
        }
    }
}
