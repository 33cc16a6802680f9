/*
 * Opens a logging scope for the rest of the request, holding only whitelisted request context
 * items so downstream log entries carry Reid and the state capture values. The items are read once
 * on entry, so values added to the context later are not in the scope.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Context;

namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.Middlewares
{
    public class LogContextEnrichmentMiddleware : IMiddleware
    {
        /// <summary>
        /// Keys are matched by exact, case-sensitive string equality.
        /// </summary>
        private static readonly List<string> _loggableRequestContextProperties;

        private readonly IRequestContext _requestContext;
        private readonly ILogger<LogContextEnrichmentMiddleware> _logger;

        public LogContextEnrichmentMiddleware(IRequestContext requestContext, ILogger<LogContextEnrichmentMiddleware> logger)
        {
            _requestContext = requestContext ?? throw new ArgumentNullException(nameof(requestContext));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        static LogContextEnrichmentMiddleware()
        {
            _loggableRequestContextProperties = new List<string>
            {
                "Reid",
                "StateCaptureId",
                "StateCaptureFileName"
            };
        }

        public async Task InvokeAsync(HttpContext context, RequestDelegate next)
        {
            var itemsToLog = _requestContext.Items
                .Where(x => _loggableRequestContextProperties.Contains(x.Key))
                .ToDictionary(x => x.Key, x => x.Value);

            using IDisposable scope = _logger.BeginScope(itemsToLog);

            // The scope stays open until the downstream pipeline completes, then the using
            // disposes it.
            await next(context);
        }
    }
}
