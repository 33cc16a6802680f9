/*
 * Pushes a set of extra log properties onto Serilog's ambient log context for as long as an
 * instance is alive, so every event written inside that scope carries them. Each one-value helper
 * builds a property set and goes through Set to the private constructor, which wraps the set in an
 * enricher and pushes it at once. Dispose pops the push again, and the middleware hold instances
 * in using declarations around their call to the next pipeline step.
 */
using System;
using Microsoft.AspNetCore.Http;
using PELRAVEL.EL.Logger.Extensions.AdditionalLogProperties;
using PELRAVEL.EL.Logger.Extensions.Enrichers;
using Serilog.Context;

namespace PELRAVEL.EL.Logger
{
    internal class ELLogContext : IDisposable
    {
        /// <summary>
        /// Handle returned by LogContext.Push; disposing it removes this enricher from the context.
        /// </summary>
        private IDisposable _context;

        private ELLogContext(AdditionalLogPropertiesBuilder additionalLogProperties)
        {
            var enricher = new ELLoggerPropertiesEnricher(additionalLogProperties.Build());
            // Serilog's log context follows the current async flow, so awaits inside the scope
            // keep these properties while other requests do not see them.
            _context = LogContext.Push(enricher);
        }

        internal static ELLogContext Set(AdditionalLogPropertiesBuilder additionalLogProperties)
            => new(additionalLogProperties);

        internal static ELLogContext SetAgencyId(string tenantId)
            => Set(new AdditionalLogPropertiesBuilder().WithAgencyId(tenantId));
        internal static ELLogContext SetCorrelationId(string correlationId)
            => Set(new AdditionalLogPropertiesBuilder().WithCorrelationId(correlationId));
        internal static ELLogContext SetDeviceSerialNumber(string deviceSerialNumber)
            => Set(new AdditionalLogPropertiesBuilder().WithDeviceSerialNumber(deviceSerialNumber));
        internal static ELLogContext SetUserAgent(string userAgent)
            => Set(new AdditionalLogPropertiesBuilder().WithUserAgent(userAgent));
        internal static ELLogContext SetUserId(string userId)
            => Set(new AdditionalLogPropertiesBuilder().WithUserId(userId));
        internal static ELLogContext SetDiagnosticCode(string diagnosticCode)
            => Set(new AdditionalLogPropertiesBuilder().WithDiagnosticCode(diagnosticCode));
        internal static ELLogContext SetReq(string req)
            => Set(new AdditionalLogPropertiesBuilder().WithReq(req));
        internal static ELLogContext SetResponseCode(int statusCode)
            => Set(new AdditionalLogPropertiesBuilder().WithResponseCode(statusCode));
        internal static ELLogContext SetJobId(string jobId)
            => Set(new AdditionalLogPropertiesBuilder().WithJobId(jobId));

        public void Dispose()
        {
            // The null check and the reset below make a second Dispose a no-op instead of popping
            // twice.
            _context?.Dispose();
            _context = null;
        }
    }
}
