/*
 * Reads the correlation id and the download file name from a response's headers.
 */
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;

namespace PELRAVEL.EL.FirmwareService.Client.V2.Extensions;

internal static class HttpResponseMessageExtensions
{
    internal static string GetCorrelationId(this HttpResponseMessage responseMessage)
    {
        // When the header is absent, TryGetValues leaves headerValue null, so the method returns
        // null.
        responseMessage.Headers.TryGetValues("x-pelravel-correlation-id", out var headerValue);

        return headerValue?.FirstOrDefault();
    }

    internal static string GetFileName(this HttpResponseMessage responseMessage)
    {
        // GetValues throws if the content has no Content-Disposition header, and only its first
        // value is parsed.
        var disposition = ContentDispositionHeaderValue.Parse(responseMessage.Content.Headers.GetValues("Content-Disposition").First());
        return disposition.FileName;
    }

}
