/*
 * Authentication failure callbacks for bearer-token and client-certificate schemes. Each passes
 * the failure to SetSecurityException and completes synchronously. The certificate callback adds
 * the certificate subject and expiry date when a certificate was presented, or a note that none
 * was found.
 */
using Microsoft.AspNetCore.Authentication.Certificate;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using PELRAVEL.EL.Logger.Http.Extensions;
using System;
using System.Threading.Tasks;

namespace PELRAVEL.EL.ServiceCore.Events;

internal static class AuthenticationFailedEvents
{
    public static Task AuthenticationTokenFailedEvent(AuthenticationFailedContext context)
    {
        context.HttpContext.SetSecurityException(context.Exception);
        return Task.CompletedTask;
    }

    public static Task AuthenticationCertificateFailedEvent(CertificateAuthenticationFailedContext context)
    {
        string message;
        var clientCertificate = context.HttpContext.Connection.ClientCertificate;
        if (clientCertificate != null)
        {
            // The subject and expiration date are added to the scheme's message to identify which
            // certificate failed.
            message = $"{context.Exception.Message} Subject was {clientCertificate.Subject}, expiration date: {clientCertificate.GetExpirationDateString()}";
        }
        else
        {
            message = $"{context.Exception.Message} No client certificate has been found.";
        }
        context.HttpContext.SetSecurityException(new Exception(message));
        return Task.CompletedTask;
    }
}
