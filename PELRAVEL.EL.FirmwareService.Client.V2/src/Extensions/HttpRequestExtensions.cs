/*
 * Copies the optional agency id from request options onto a request as the X-WG-Tenant-Id header.
 * Null headers or a missing id leave the request unchanged.
 */
using PELRAVEL.EL.FirmwareService.Client.V2.Models.RequestOptions;
using System.Net.Http;

namespace PELRAVEL.EL.FirmwareService.Client.V2.Extensions;

internal static class HttpRequestExtensions
{
    internal static HttpRequestMessage ConfigureHeaders(this HttpRequestMessage request, Headers headers)
    {
        if (headers == null)
        {
            return request;
        }

        if (headers.AgencyId.HasValue)
        {
            // Removing first keeps a single tenant value if the header was already present.
            request.Headers.Remove("X-WG-Tenant-Id");
            request.Headers.Add("X-WG-Tenant-Id", $"{headers.AgencyId}");
        }

        return request;
    }
}
