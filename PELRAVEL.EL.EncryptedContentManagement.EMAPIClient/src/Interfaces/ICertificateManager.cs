using System.Security.Cryptography.X509Certificates;

namespace PELRAVEL.EL.EncryptedContentManagement.EMAPIClient.Interfaces
{
    /// <summary>
    /// Interface for managing client certificates for HTTPS requests
    /// Supplies the client certificate attached to every service and blob request.
    /// </summary>
    public interface ICertificateManager
    {
        /// <summary>
        /// Gets client certificate for HTTPS requests
        /// </summary>
        /// <returns>Client certificate</returns>
        X509Certificate2 GetClientCertificate();
    }
}
