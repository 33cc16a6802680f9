/*
 * Reads the correlation identifier stored in HttpContext.Items for the request; a null context or
 * an absent key returns null.
 */
namespace PELRAVEL.EL.Logger.Http.Extensions;

using Microsoft.AspNetCore.Http;

public static class HttpContextCorrelationIdExtension
{
    public static string? GetCorrelationId(this HttpContext? context)
    {
        object? correlationId = null;
        context?.Items.TryGetValue("x-pelravel-correlation-id", out correlationId);
        return correlationId?.ToString();
    }
}
