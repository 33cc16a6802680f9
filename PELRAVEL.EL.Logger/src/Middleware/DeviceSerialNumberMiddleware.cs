/*
 * Finds a device serial number for the request: first the X-WG-Device-SN header, then a second
 * header name, and only when neither exists, a value derived from the client certificate using the
 * regex given to InitializeHttpLogger. A non-empty result is stored in HttpContext.Items under
 * X-WG-Device-SN and pushed as a log property around the rest of the pipeline.
 */
using Microsoft.AspNetCore.Http;
using PELRAVEL.EL.Logger.Internal.Utils;
using System.Threading.Tasks;

namespace PELRAVEL.EL.Logger.Middleware
{
    internal class DeviceSerialNumberMiddleware
    {
        private readonly RequestDelegate _next;
        /// <summary>
        /// Second header name, checked only when X-WG-Device-SN is absent.
        /// </summary>
        private const string OldSerialNumberHeader = "X-WG-Device-Serial-Number";
        private readonly string _endpointSerialNumberRegex;

        public DeviceSerialNumberMiddleware(RequestDelegate next, string endpointSerialNumberRegex)
        {
            _next = next;
            _endpointSerialNumberRegex = endpointSerialNumberRegex;
        }

        public async Task Invoke(HttpContext context)
        {
            // The || short-circuits, so X-WG-Device-SN wins when both headers are present and the
            // second lookup only runs when the first is missing.
            var serialNumberFoundInHeader = context.Request.Headers.TryGetValue("X-WG-Device-SN", out var serialNumber) ||
                                            context.Request.Headers.TryGetValue(OldSerialNumberHeader, out serialNumber);

            // A header that is present but empty skips the certificate fallback and also fails the
            // check below, so no property is set.
            if (!serialNumberFoundInHeader)
            {
                // serialNumber var here will be updated
                serialNumber = HttpMiddlewareLoggerUtils.GetSerialNumberFromCertificate(
                    context.Request.Path.ToString(),
                    context.Connection.ClientCertificate,
                    _endpointSerialNumberRegex
                );
            }

            if (!string.IsNullOrEmpty(serialNumber))
            {
                context.Items["X-WG-Device-SN"] = serialNumber;
                using var elLogContext = ELLogContext.SetDeviceSerialNumber(serialNumber);
                await _next(context);
            }
            else
            {
                await _next(context);
            }
        }
    }
}
