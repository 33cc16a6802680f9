/*
 * Calls the firmware service's internal endpoints for firmware selection, published firmware
 * lookup, file download and audit logging. Each method builds its own HttpRequestMessage and sets
 * X-WG-Tenant-Id from the agency id; the file download sets no tenant header. The correlation and
 * user id headers are added only when given, and the request is handed to the inherited
 * ExecuteAsync or DownloadFileAsync. Those throw FirmwareServiceResponseException for a status
 * other than 200 or 204; otherwise the response's correlation id comes back in a Response wrapper.
 * Every method disposes its request in a finally block, whether the call succeeds or fails.
 */
using PELRAVEL.EL.FirmwareService.Client.V2.Extensions;
using PELRAVEL.EL.FirmwareService.Client.V2.Interfaces;
using PELRAVEL.EL.FirmwareService.Client.V2.Models.Responses;
using PELRAVEL.EL.FirmwareService.Client.V2.Wrappers;
using PELRAVEL.EL.FirmwareService.Domain.Enums;
using PELRAVEL.EL.FirmwareService.Domain.Requests;
using PELRAVEL.EL.FirmwareService.Domain.Responses.AgencyFirmware;
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace PELRAVEL.EL.FirmwareService.Client.V2;

/// <summary>
/// Internal, so callers reach it through IFirmwareServiceClient, which AddFirmwareServiceClient
/// binds to this class as a typed HttpClient.
/// </summary>
internal class FirmwareServiceClient : HttpClientWrapper, IFirmwareServiceClient
{
    /// <summary>
    /// The HttpClient arrives from the client factory with its base address and timeout already
    /// set, which is why every path below is relative.
    /// </summary>
    public FirmwareServiceClient(HttpClient httpClient) : base(httpClient)
    {
    }

    public async Task<Response<GetSelectedFirmwareResponse>> GetSelectedFirmwareForAgencyAndDeviceType(Guid agencyId, DeviceType deviceType, string userId = null, string correlationId = null, bool allowPaused = false)
    {
        // Booleans interpolate as True or False and the enum as its name, so allowPaused false
        // gives a path ending in selected?allow-paused=False.
        var request = new HttpRequestMessage(HttpMethod.Get, $"internal/firmware/{deviceType}/selected?allow-paused={allowPaused}");
        try
        {
            request.Headers.Add("X-WG-Tenant-Id", $"{agencyId}");

            TryAddRequestCorrelationId(correlationId, request);
            TryAddUserIdHeader(userId, request);

            var (result, responseCorrelationId) = await ExecuteAsync<GetSelectedFirmwareResponse>(request);

            // Data is whatever the JSON body deserialized to. CorrelationId is null when the
            // response lacks the correlation header.
            return new()
            {
                CorrelationId = responseCorrelationId,
                Data = result
            };
        }
        finally
        {
            request?.Dispose();
        }

    }

    public async Task<Response> SelectCustomFirmwareForAgency(Guid agencyId, DeviceType deviceType, Guid firmwareId, bool isForced = false, string userId = null, string correlationId = null, bool isSetByUser = true)
    {
        // The force and set-by-user flags travel in the query string, while the chosen firmware id
        // goes in the JSON body.
        var uri = new Uri($"internal/firmware/{deviceType}/selected?force={isForced}&set-by-user={isSetByUser}", UriKind.Relative);

        var selectFirmwareRequest = new SelectFirmwareRequest
        {
            SelectionMethod = FirmwareSelectionMethod.Custom,
            SelectedId = firmwareId
        };

        // The collection initializer adds the tenant header to the request's existing header
        // collection rather than replacing it.
        var request = new HttpRequestMessage(HttpMethod.Post, uri)
        {
            Headers = { { "X-WG-Tenant-Id", $"{agencyId}" } },
            Content = new StringContent(JsonSerializer.Serialize(selectFirmwareRequest), Encoding.UTF8, "application/json")
        };
        try
        {
            TryAddRequestCorrelationId(correlationId, request);
            TryAddUserIdHeader(userId, request);

            var responseCorrelationId = await ExecuteAsync(request);

            return new()
            {
                CorrelationId = responseCorrelationId,
            };
        }
        finally
        {
            request?.Dispose();
        }
    }

    /// <summary>
    /// Posts to the same selection endpoint as the custom selection but with no query string and no
    /// SelectedId, so only the selection method is sent.
    /// </summary>
    public async Task<Response> SelectSyriRioManagementFirmwareForAgency(Guid agencyId, DeviceType deviceType, string userId = null, string correlationId = null)
    {
        var uri = new Uri($"internal/firmware/{deviceType}/selected", UriKind.Relative);

        var selectFirmwareRequest = new SelectFirmwareRequest
        {
            SelectionMethod = FirmwareSelectionMethod.SyriRioVideo
        };

        var request = new HttpRequestMessage(HttpMethod.Post, uri)
        {
            Headers = { { "X-WG-Tenant-Id", $"{agencyId}" } },
            Content = new StringContent(JsonSerializer.Serialize(selectFirmwareRequest), Encoding.UTF8, "application/json")
        };
        try
        {
            TryAddRequestCorrelationId(correlationId, request);
            TryAddUserIdHeader(userId, request);

            var responseCorrelationId = await ExecuteAsync(request);

            return new()
            {
                CorrelationId = responseCorrelationId,
            };
        }
        finally
        {
            request?.Dispose();
        }
    }

    public async Task<Response<GetFirmwareWithUrlsResponse>> GetFirmwareById(Guid firmwareId, Guid agencyId, bool requestDownloadUrl, string userId = null, string correlationId = null)
    {
        // requestDownloadUrl becomes the downloadUrl query flag, written as True or False.
        var request = new HttpRequestMessage(HttpMethod.Get, $"internal/firmware/published/{firmwareId}?downloadUrl={requestDownloadUrl}");
        try
        {
            request.Headers.Add("X-WG-Tenant-Id", $"{agencyId}");

            TryAddRequestCorrelationId(correlationId, request);
            TryAddUserIdHeader(userId, request);

            var (result, responseCorrelationId) = await ExecuteAsync<GetFirmwareWithUrlsResponse>(request);

            return new()
            {
                CorrelationId = responseCorrelationId,
                Data = result
            };
        }
        finally
        {
            request?.Dispose();
        }
    }

    /// <summary>
    /// Returns a tuple rather than a Response and sends no tenant header, only the optional
    /// correlation and user id headers.
    /// </summary>
    public async Task<(string fileName, Stream stream, string correlationId)> DownloadFile(Guid firmwareId, FileType fileType, string userId = null, string correlationId = null)
    {
        var request = new HttpRequestMessage(HttpMethod.Get, $"internal/firmware/{firmwareId}/file/{fileType}");
        try
        {
            TryAddRequestCorrelationId(correlationId, request);
            TryAddUserIdHeader(userId, request);

            // The stream is the live response body. Disposing the request in the finally block
            // does not close it, so the caller must dispose the stream.
            var (file, responseCorrelationId) = await DownloadFileAsync(request);

            return (file.FileName, file.Stream, responseCorrelationId);
        }
        finally
        {
            request?.Dispose();
        }
    }

    public async Task<Response> PostAuditLog(Guid agencyId, AuditRequest auditRequest, string userId = null, string correlationId = null)
    {
        var uri = new Uri("internal/audit", UriKind.Relative);

        var json = JsonSerializer.Serialize(auditRequest);
        var request = new HttpRequestMessage(HttpMethod.Post, uri)
        {
            Headers = { { "X-WG-Tenant-Id", $"{agencyId}" } },
            Content = new StringContent(json, Encoding.UTF8, "application/json")
        };
        try
        {
            TryAddRequestCorrelationId(correlationId, request);
            TryAddUserIdHeader(userId, request);

            var responseCorrelationId = await ExecuteAsync(request);

            return new()
            {
                CorrelationId = responseCorrelationId,
            };
        }
        finally
        {
            request?.Dispose();
        }
    }

    /// <summary>
    /// Both header helpers skip null and empty values, so a caller passing an empty correlation or
    /// user id sends no header at all.
    /// </summary>
    private static void TryAddRequestCorrelationId(string correlationId, HttpRequestMessage request)
    {
        if (!string.IsNullOrEmpty(correlationId))
        {
            request.Headers.Add("x-pelravel-correlation-id", correlationId);
        }
    }

    private static void TryAddUserIdHeader(string userId, HttpRequestMessage request)
    {
        if (!string.IsNullOrEmpty(userId))
        {
            request.Headers.Add("X-WG-User-Id", userId);
        }
    }
}
