using PELRAVEL.EL.FirmwareService.Client.V2.Converters;
using PELRAVEL.EL.FirmwareService.Client.V2.Exceptions;
using PELRAVEL.EL.FirmwareService.Client.V2.Extensions;
using PELRAVEL.EL.FirmwareService.Client.V2.Helpers;
using PELRAVEL.EL.FirmwareService.Client.V2.Models.RequestOptions;
using PELRAVEL.EL.FirmwareService.Client.V2.Models.Responses;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using File = PELRAVEL.EL.FirmwareService.Client.V2.Models.Responses.File;

namespace PELRAVEL.EL.FirmwareService.Client.V2.Wrappers;


/// <summary>
/// Base class shared by both clients. It sends requests and turns any status other than 200 or 204
/// into a FirmwareServiceResponseException.
/// </summary>
public class HttpClientWrapper
{
    /// <summary>
    /// These are valid responses expected from the Firmware Service API and dependencies when using this client
    /// </summary>
    /// <remarks>
    /// These are the success codes, any errors are expected to be thrown as exceptions
    /// </remarks>
    private static readonly HttpStatusCode[] ValidStatusCodes = [HttpStatusCode.OK, HttpStatusCode.NoContent];
    private readonly HttpClient _httpClient;
    /// <summary>
    /// Reading is case-insensitive and enums are accepted as strings or integers, because the
    /// second JsonStringEnumConverter argument allows integer values.
    /// </summary>
    private readonly JsonSerializerOptions _jsonSerializerOptions = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        PropertyNameCaseInsensitive = true,
        Converters =
        {
            new JsonStringEnumConverter(JsonNamingPolicy.CamelCase, true),
            new DateOnlyConverter(),
            new FirmwareVersionConverter()
        }
    };

    protected HttpClientWrapper(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    protected static HttpRequestMessage CreateRequestWithQuery(string resource, Dictionary<string, string> queryStringDict, RequestOptions requestOptions = null, HttpMethod method = null)
    {
        var requestUri = QueryHelper.AddQueryString(resource, queryStringDict);

        return CreateRequest(requestUri, requestOptions, method);
    }

    protected static HttpRequestMessage CreateRequest(string requestUri, RequestOptions requestOptions = null, HttpMethod method = null)
    {
        // Requests default to GET when no method is given.
        method ??= HttpMethod.Get;

        var request = new HttpRequestMessage(method, requestUri)
                        .ConfigureHeaders(requestOptions?.Headers);

        return request;
    }

    /// <summary>
    /// For REST API calls that return a response body with the expected object as JSON
    /// </summary>
    protected async Task<(T, string)> ExecuteAsync<T>(HttpRequestMessage request) where T : new()
    {
        // ResponseHeadersRead returns as soon as the headers arrive, and the using block disposes
        // the response after the body has been read.
        using var response = await _httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);

        await ValidateResponse(request, response);

        // The null-forgiving operator only silences the compiler. A "null" body still gives a
        // default T.
        return (await response.Content.ReadFromJsonAsync<T>(_jsonSerializerOptions)!, response.GetCorrelationId());
    }

    /// <summary>
    /// For REST API calls that don't return a response body
    /// </summary>
    protected async Task<string> ExecuteAsync(HttpRequestMessage request)
    {
        using var response = await _httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);

        await ValidateResponse(request, response);

        return response.GetCorrelationId();
    }

    /// <summary>
    /// For REST API calls that return a file stream
    /// </summary>
    protected async Task<(File, string)> DownloadFileAsync(HttpRequestMessage request)
    {
        // The response is not disposed here, because disposing it would close the stream handed to
        // the caller.
        var response = await _httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
        await ValidateResponse(request, response);

        var file = new File
        {
            FileName = response.GetFileName(),
            Stream = await response.Content.ReadAsStreamAsync()
        };

        return (file, response.GetCorrelationId());
    }

    private static async Task ValidateResponse(HttpRequestMessage request, HttpResponseMessage responseMessage)
    {
        // Any other success code, such as 201, is also treated as a failure.
        if (!ValidStatusCodes.Contains(responseMessage.StatusCode))
        {
            var errorMessage = $"Api call failed on: {request.RequestUri}";

            // An error body that is not a JSON object, such as plain text, HTML or an array, is
            // left out of the exception rather than hiding it.
            var content = await responseMessage.Content.ReadAsStringAsync();

            var correlationId = responseMessage.GetCorrelationId();
            JsonObject nodeFromContent = null;
            try
            {
                nodeFromContent = !string.IsNullOrEmpty(content) ? JsonNode.Parse(content) as JsonObject : null;
            }
            catch (JsonException)
            {
            }

            // The response is not needed any more; a download leaves it open otherwise.
            responseMessage.Dispose();

            throw new FirmwareServiceResponseException(responseMessage.StatusCode, errorMessage, correlationId, nodeFromContent);
        }
    }
}
