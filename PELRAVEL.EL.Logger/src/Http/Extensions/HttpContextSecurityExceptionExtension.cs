/*
 * Carries an exception through one request by storing it in HttpContext.Items under a private key,
 * so later steps of that request can read it.
 */
namespace PELRAVEL.EL.Logger.Http.Extensions;

using Microsoft.AspNetCore.Http;
using System;

public static class HttpContextSecurityExceptionExtension
{
    private const string UnauthorizationSecurityExceptionKey = "_securityException";

    public static Exception? GetSecurityException(this HttpContext context)
    {
        // Null when nothing was set or when the stored value is not an Exception.
        return context.Items.TryGetValue(UnauthorizationSecurityExceptionKey, out var exception) ?
            (exception as Exception) : null;
    }

    public static void SetSecurityException(this HttpContext context, Exception exception)
    {
        context.Items[UnauthorizationSecurityExceptionKey] = exception;
    }
}
