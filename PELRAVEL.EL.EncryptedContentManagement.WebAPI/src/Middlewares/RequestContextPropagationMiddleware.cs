/*
 * Copies selected request headers into the request context under fixed property names, and
 * initializes the context before the rest of the pipeline runs. The context is reset afterwards,
 * even when downstream code throws. A deprecated serial number header is also copied onto the
 * current header name for code that reads headers directly.
 */
using Microsoft.AspNetCore.Http;
using PELRAVEL.DM.EncryptedContentManagement.Context.Interfaces;

namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.Middlewares
{
    public class RequestContextPropagationMiddleware : IMiddleware
    {
        /// <summary>
        /// The older serial number header is still accepted and maps to the same property as
        /// X-WG-Device-SN.
        /// </summary>
        private const string DeprecatedDeviceSerialNumberKey = "X-WG-Device-Serial-Number";
        /// <summary>
        /// Two header names map to SerialNumber, so the grouping below has to collapse them into
        /// one entry.
        /// </summary>
        private static readonly Dictionary<string, string> _headerKeysToRequestContextPropertyMappings;

        private readonly IRequestContextInitializer _requestContextInitializer;

        public RequestContextPropagationMiddleware(IRequestContextInitializer requestContextInitializer)
        {
            _requestContextInitializer = requestContextInitializer ?? throw new ArgumentNullException(nameof(requestContextInitializer));
        }

        static RequestContextPropagationMiddleware()
        {
            _headerKeysToRequestContextPropertyMappings = new Dictionary<string, string>
            {
                { "X-WG-Tenant-Id", "AgencyId" },
                { "x-pelravel-correlation-id", "corID" },
                { "X-WG-Device-SN", "SerialNumber" },
                { DeprecatedDeviceSerialNumberKey, "SerialNumber" },
                { "X-WG-Reid", "Reid" },
                { "X-WG-State-Capture-Id", "StateCaptureId" },
                { "X-WG-State-Capture-File-Name", "StateCaptureFileName" }
            };
        }

        public async Task InvokeAsync(HttpContext context, RequestDelegate next)
        {
            // Header lookups ignore case in ASP.NET Core. Grouping by property name keeps the
            // SerialNumber key unique; without it, ToDictionary would throw when both serial
            // headers are sent. The value comes from the group's first mapping and is the header's
            // ToString, which joins multiple values with commas.
            var itemsToPropagate = _headerKeysToRequestContextPropertyMappings
                .Where(m => context.Request.Headers.ContainsKey(m.Key))
                .GroupBy(m => m.Value)
                .ToDictionary(m => m.First().Value, m => (object)context.Request.Headers[m.First().Key].ToString());

            // Runs after the dictionary is built, so the appended header never adds a second
            // SerialNumber source.
            CopySerialNumber(context);

            try
            {
                _requestContextInitializer.Initialize(itemsToPropagate);

                await next(context);
            }
            finally
            {
                // The reset sits in finally, so the context is cleared even when the downstream
                // pipeline throws.
                _requestContextInitializer.Reset();
            }
        }

        /// <summary>
        /// Copies the deprecated serial number header to the current name, so later code reading
        /// only X-WG-Device-SN still finds it. An existing current header is never overwritten.
        /// </summary>
        private static void CopySerialNumber(HttpContext context)
        {
            if (context.Request.Headers.TryGetValue(DeprecatedDeviceSerialNumberKey, out var serialNumber) &&
                !context.Request.Headers.ContainsKey("X-WG-Device-SN"))
            {
                context.Request.Headers.Append("X-WG-Device-SN", serialNumber);
            }
        }
    }
}
