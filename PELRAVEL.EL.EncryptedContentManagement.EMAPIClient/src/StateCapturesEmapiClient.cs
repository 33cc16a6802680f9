/*
 * Creates state captures and uploads their data through the API, or directly to a given upload
 * URL. CreateAsync posts the request as JSON with the tenant header and returns the created
 * capture together with a SAS token taken from the response metadata. UploadAsync then chooses
 * between a multipart post to the API and a raw PUT to the URL carried in the request. Each call
 * reads the whole response body first and throws with that body as the message when the status is
 * not a success. The HttpClient is the typed client built in registration, so certificate, base
 * address and retries apply to every call.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Clients;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Context;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Requests;
using PELRAVEL.EL.EncryptedContentManagement.EMAPIClient.Exceptions;
using PELRAVEL.EL.EncryptedContentManagement.EMAPIClient.Extensions;
using PELRAVEL.EL.EncryptedContentManagement.EMAPIClient.Models;
using Newtonsoft.Json;

namespace PELRAVEL.EL.EncryptedContentManagement.EMAPIClient;

public class StateCapturesEmapiClient(
    HttpClient httpClient,
    IEmapiClientSettings settings,
    IRequestContext requestContext,
    ILogger<StateCapturesEmapiClient> logger)
    : IStateCapturesClient
{
    private readonly HttpClient _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
    private readonly IEmapiClientSettings _settings = settings;
    private readonly IRequestContext _requestContext = requestContext ?? throw new ArgumentNullException(nameof(requestContext));
    private readonly ILogger<StateCapturesEmapiClient> _logger = logger ?? throw new ArgumentNullException(nameof(logger));

    public async Task<StateCaptureResponse> CreateAsync(CreateStateCaptureRequest request)
    {
        _logger.LogInformation("Sending create state capture request.");

        // The path is relative, so it resolves against the HttpClient BaseAddress, and the
        // api-version comes from settings.
        var url = $"api/devices/{request.DeviceId}/stateCaptures?api-version={_settings.ApiVersion}";
        using var httpRequest = new HttpRequestMessage(HttpMethod.Post, url);

        httpRequest.AddJsonBody(request);
        // The tenant header carries the agency id from the current request context.
        httpRequest.Headers.Add("X-WG-Tenant-Id", _requestContext.AgencyId.ToString());

        using var response = await _httpClient.SendAsync(httpRequest);
        var content = await response.Content.ReadAsStringAsync();

        if (!response.IsSuccessStatusCode)
        {
            throw new StateCapturesEmapiClientException(content, "Create state capture failure.", response.StatusCode);
        }

        var deserialized = JsonConvert.DeserializeObject<EmapiResponse<StateCaptureResponse>>(content);
        // The SAS token arrives in Meta rather than in Data, so it is copied onto Data, and it
        // stays null if Meta or AzureBlob is missing.
        deserialized.Data.SasToken = deserialized.Meta?.AzureBlob?.SasToken;

        _logger.LogInformation("Create state capture request has succeeded.");

        return deserialized.Data;
    }

    public async Task<StateCaptureResponse> UploadAsync(UploadStateCaptureRequest request)
    {
        // A null or empty UploadUrl sends the data through the API; any other value is treated as
        // an absolute URL for a direct PUT.
        return string.IsNullOrEmpty(request.UploadUrl)
            ? await EmapiUploadAsync(request)
            : await BlobUploadAsync(request);
    }

    private async Task<StateCaptureResponse> EmapiUploadAsync(UploadStateCaptureRequest request)
    {
        _logger.LogInformation("Sending upload state capture request to EMAPI.");

        var url = $"api/devices/{request.DeviceId}/stateCaptures/{request.StateCaptureId}?api-version={_settings.ApiVersion}";

        using var httpRequest = new HttpRequestMessage(HttpMethod.Post, url);
        httpRequest.Headers.Add("X-WG-Tenant-Id", _requestContext.AgencyId.ToString());

        // The stream is sent as a single multipart part with both name and file name set to
        // "Data".
        using var requestContent = new MultipartFormDataContent { { new StreamContent(request.Data), "Data", "Data" } };
        httpRequest.Content = requestContent;

        using var response = await _httpClient.SendAsync(httpRequest);
        var content = await response.Content.ReadAsStringAsync();

        if (!response.IsSuccessStatusCode)
        {
            // This path throws the base EmapiClientException, so a catch for only
            // StateCapturesEmapiClientException will not see these failures.
            throw new EmapiClientException(content, "Error during uploading asset!", response.StatusCode);
        }

        var deserializedResponse = JsonConvert.DeserializeObject<EmapiResponse<StateCaptureResponse>>(content);

        _logger.LogInformation("Upload state capture request to EMAPI has succeeded.");

        return deserializedResponse.Data;
    }

    private async Task<StateCaptureResponse> BlobUploadAsync(UploadStateCaptureRequest request)
    {
        _logger.LogInformation("Sending upload state capture request to blob storage.");


        // An absolute Uri overrides the client BaseAddress, and no tenant header is added on this
        // path.
        using var httpRequest = new HttpRequestMessage(HttpMethod.Put, new Uri(request.UploadUrl));
        // Azure Blob Storage requires x-ms-blob-type on a Put Blob request, and BlockBlob stores
        // the body as one block blob.
        httpRequest.Headers.Add("x-ms-blob-type", "BlockBlob");

        using var requestContent = new StreamContent(request.Data);
        httpRequest.Content = requestContent;

        using var response = await _httpClient.SendAsync(httpRequest);
        var content = await response.Content.ReadAsStringAsync();

        if (!response.IsSuccessStatusCode)
        {
            throw new StateCapturesEmapiClientException(content, "Upload state capture failure.", response.StatusCode);
        }

        // No body is parsed on success, so the response carries only the Id copied from the
        // request.
        var stateCaptureResponse = new StateCaptureResponse { Id = request.StateCaptureId };

        _logger.LogInformation("Upload state capture request to blob storage has succeeded.");

        return stateCaptureResponse;
    }
}
