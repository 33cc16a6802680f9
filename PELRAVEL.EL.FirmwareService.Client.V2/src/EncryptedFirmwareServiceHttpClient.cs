using Microsoft.Extensions.Logging;
using PELRAVEL.EL.FirmwareService.Client.V2.Interfaces;
using PELRAVEL.EL.FirmwareService.Client.V2.Models.RequestOptions;
using PELRAVEL.EL.FirmwareService.Client.V2.Wrappers;
using PELRAVEL.EL.FirmwareService.Domain.Responses.EncryptedFirmware;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;


using File = PELRAVEL.EL.FirmwareService.Client.V2.Models.Responses.File;

namespace PELRAVEL.EL.FirmwareService.Client.V2
{
    /// <summary>
    /// Client for retrieving encrypted firmware content, including file streaming and encrypted metadata.
    /// </summary>
    /// <remarks>
    /// Exposes encrypted firmware-specific endpoints via an API internal to the firmware service
    /// </remarks>
    public class EncryptedFirmwareServiceHttpClient : HttpClientWrapper, IEncryptedFirmwareServiceHttpClient
    {
        private readonly ILogger<EncryptedFirmwareServiceHttpClient> _logger;

        public EncryptedFirmwareServiceHttpClient(HttpClient httpClient, ILogger<EncryptedFirmwareServiceHttpClient> logger) : base(httpClient)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// Retrieves encrypted firmware payload metadata for installable custom content.
        /// </summary>
        /// <param name="agencyId">The agency ID for tenant context</param>
        /// <param name="firmwareId">The firmware ID</param>
        /// <param name="downloadUrl">Include a temporary download url in the response</param>
        /// <returns>An encrypted firmware payload with wrapped key material.</returns>
        public async Task<GetEncryptedFirmwareWithUrlsResponse> GetEncryptedData(Guid agencyId, Guid firmwareId, bool downloadUrl = false)
        {
            // Failures are logged with the firmware ID and rethrown unchanged, so callers still
            // see the FirmwareServiceResponseException with its status code.
            try
            {
                var requestUri = $"internal/firmware/published/encrypted/{firmwareId}";

                // bool.ToString yields "True" or "False" with a capital letter, and that text goes
                // into the query string as is.
                var queryParams = new Dictionary<string, string>
                {
                    { "downloadUrl", downloadUrl.ToString() }
                };

                // Tenant context goes through RequestOptions, and ConfigureHeaders turns it into
                // the X-WG-Tenant-Id header.
                var requestOptions = new RequestOptions
                {
                    Headers = new Headers
                    {
                        AgencyId = agencyId
                    }
                };

                var request = CreateRequestWithQuery(requestUri, queryParams, requestOptions);

                var (response, _) = await ExecuteAsync<GetEncryptedFirmwareWithUrlsResponse>(request);

                return response;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Failed to get encrypted data for firmwareId: {firmwareId}");
                throw;
            }
        }

        /// <summary>
        /// Downloads the encrypted firmware binary/file.
        /// </summary>
        /// <param name="agencyId">The agency ID for tenant context.</param>
        /// <param name="firmwareId">The encrypted firmware ID.</param>
        /// <returns>The file stream containing encrypted firmware content.</returns>
        public async Task<File> DownloadEncryptedFile(Guid agencyId, Guid firmwareId)
        {
            // Failures are logged and rethrown, the same as in GetEncryptedData.
            try
            {
                var requestUri = $"internal/firmware/published/encrypted/{firmwareId}/file";

                var requestOptions = new RequestOptions
                {
                    Headers = new Headers
                    {
                        AgencyId = agencyId
                    }
                };

                var request = CreateRequest(requestUri, requestOptions);

                // The File returned holds an open response stream, so the caller must dispose it.
                var (response, _) = await DownloadFileAsync(request);

                return response;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Failed to download encrypted file for firmwareId: {firmwareId}");
                throw;
            }
        }
    }
}
