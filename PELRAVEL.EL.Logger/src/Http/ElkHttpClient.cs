using Microsoft.Extensions.Configuration;
using PELRAVEL.EL.Logger.Http.Idm;
using Serilog;
using Serilog.Debugging;
using Serilog.Sinks.Http;
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace PELRAVEL.EL.Logger.Http
{
    /// <summary>
    /// The sink's HTTP client adds an Idm bearer token to each batch post.
    /// </summary>
    internal class ElkHttpClient : IHttpClient
    {
        private readonly IIdmService _idmService;
        private readonly HttpClient _httpClient;


        public ElkHttpClient(IIdmService idmService)
        {
            _idmService = idmService;
            _httpClient = new HttpClient();
        }

        public void Configure(IConfiguration configuration)
        {
        }

        public async Task<HttpResponseMessage> PostAsync(string requestUri, Stream contentStream, CancellationToken cancellationToken)
        {
            string authToken;

            try
            {
                // A token error that carries a status code becomes a plain response with that
                // code, so the sink treats it as a failed post. Errors without a status code are
                // rethrown.
                authToken = await _idmService.GetToken().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                SelfLog.WriteLine(ex.Message);

                if (ex.StatusCode != null)
                {
                    return new HttpResponseMessage(ex.StatusCode.Value);
                }

                throw;
            }

            using var content = new StreamContent(contentStream);

            content.Headers.Add("Content-Type", "application/json");
            // The header is set on the shared client for each post, so every call uses the token
            // just fetched.
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", authToken);
            var response = await _httpClient.PostAsync(requestUri, content, cancellationToken).ConfigureAwait(false);

            // A rejected token is dropped from the cache and the 401 is returned, so the sink resends
            // the batch, which then gets a new token.
            if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                _idmService.ClearTokenCache();
            }
            // Any other 4xx response is rewritten to 204, so the sink treats the batch as delivered
            // and does not resend it. The response body is logged through the global logger instead.
            else if (response.StatusCode is >= System.Net.HttpStatusCode.BadRequest and < System.Net.HttpStatusCode.InternalServerError)
            {
                var retryableLogger = Log.ForContext("SelfLog", true);
                var textContent = await response.Content.ReadAsStringAsync(cancellationToken);

                retryableLogger.Warning("[Logger] " + textContent);
                response.StatusCode = System.Net.HttpStatusCode.NoContent;
            }

            return response;
        }


        public void Dispose()
        {
            _httpClient?.Dispose();
        }
    }
}
