/*
 * Builds the client certificate used for HTTPS requests from two configuration values, a
 * Base64-encoded certificate and its password. The values are read again on every call, and a new
 * certificate object is created each time.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Extensions.Configuration;
using PELRAVEL.EL.EncryptedContentManagement.EMAPIClient.Interfaces;

namespace PELRAVEL.EL.EncryptedContentManagement.EMAPIClient
{
    /// <summary>
    /// Class for managing client certificates for https requests
    /// </summary>
    public class CertificateManager : ICertificateManager
    {
        private readonly IConfiguration _configuration;

        public CertificateManager(IConfiguration configuration)
        {
            // A missing configuration fails here at construction rather than on the first
            // certificate request.
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }

        /// <summary>
        /// Gets client certificate for HTTPS requests
        /// </summary>
        /// <returns>Client certificate</returns>
        public X509Certificate2 GetClientCertificate()
        {
            // If this key is absent, encodedCrt is null and Convert.FromBase64String throws
            // ArgumentNullException; text that is not valid Base64 throws FormatException instead.
            var encodedCrt = _configuration.GetValue<string>("EmapiClientSettings:ClientCertificateBase64");
            var password = _configuration.GetValue<string>("EmapiClientSettings:ClientCertificatePassword");

            // The decoded bytes and the password are passed together to X509Certificate2.
            return new X509Certificate2(Convert.FromBase64String(encodedCrt), password);
        }
    }
}
