/*
 * Labels each request with its method and a path resolved by HttpMiddlewareLoggerUtils against the
 * route regex map from PrepareReqs, stores the label in HttpContext.Items["req"] and pushes it as
 * a log property. For method "GET" and a helper result of "/users/{id}", the label is "GET
 * /users/{id}".
 */
using Microsoft.AspNetCore.Http;
using PELRAVEL.EL.Logger.Internal.Utils;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace PELRAVEL.EL.Logger.Middleware
{
    internal class HttpContextMiddleware
    {
        private readonly RequestDelegate _next;
        private readonly IDictionary<string, Regex> _reqTemplates;

        public HttpContextMiddleware(RequestDelegate next, IDictionary<string, Regex> reqTemplates)
        {
            _next = next;
            // Middleware is constructed when the pipeline is built, so a null map fails at startup
            // rather than per request.
            _reqTemplates = reqTemplates ?? throw new ArgumentNullException(nameof(reqTemplates));
        }

        public async Task Invoke(HttpContext context)
        {
            // Both the incoming path and the result are lowercased, but the method is not.
            var path = GetReqPathTemplate(context.Request).ToLower();
            var req = $"{context.Request.Method} {path}";
            context.Items["req"] = req;

            using var elLogContext = ELLogContext.SetReq(req);
            await _next(context);
        }

        private string GetReqPathTemplate(HttpRequest request)
        {
            return HttpMiddlewareLoggerUtils.GetReqPathTemplate(request.Path.ToString().ToLower(), _reqTemplates);
        }
    }
}
