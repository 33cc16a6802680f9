/*
 * Client-certificate validation callback. It logs a warning when the certificate is within 180
 * days of expiry and then marks authentication as successful. The callback itself does not reject
 * any certificate. The logger is obtained from the request's service provider because the class is
 * static and has no injected dependencies.
 */
using Microsoft.AspNetCore.Authentication.Certificate;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace PELRAVEL.EL.ServiceCore.Events;

internal static class AuthenticationSucceededEvents
{
    private static readonly int CertificateExpirationWarningPeriodInDays = 180;

    public static Task AuthenticationCertificateValidatedEvent(CertificateValidatedContext context)
    {
        var logger = context.HttpContext.RequestServices.GetRequiredService<ILoggerFactory>()
            .CreateLogger(nameof(AuthenticationSucceededEvents));
        var clientCertificate = context.ClientCertificate;
        CheckCertificateExpirationPeriod(clientCertificate, logger);

        // Success is reached for every certificate that gets this far, whether or not it triggered
        // a warning.
        context.Success();
        return Task.CompletedTask;
    }

    private static void CheckCertificateExpirationPeriod(X509Certificate2 clientCertificate, ILogger logger)
    {
        // TimeSpan.Days truncates, so 100 days and 5 hours left gives 100.
        var remainingDays = (clientCertificate.NotAfter - DateTime.UtcNow).Days;

        // An expired certificate gives zero or a negative count, so it also logs.
        if (remainingDays <= CertificateExpirationWarningPeriodInDays)
        {
            logger.LogWarning("{ChainErrors} in {RemainingDays} days. Subject: {Subject}, expiration: {NotAfter}",
                "Client certificate will expire",
                remainingDays,
                clientCertificate.Subject,
                clientCertificate.NotAfter);
        }
    }
}
