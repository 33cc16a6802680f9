/*
 * Holds the API settings bound from configuration: the base URL and the api-version values
 * appended to request query strings.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.EMAPIClient.Models;

public interface IEmapiClientSettings
{
    public string ApiBaseUrl { get; set; }
    public string ApiVersion { get; set; }
    public string ConcurrentUploadApiVersion { get; set; }
}

/// <summary>
/// Registered as a singleton behind IEmapiClientSettings, so every client sees the same instance.
/// </summary>
public class EmapiClientSettings : IEmapiClientSettings
{
    public string ApiBaseUrl { get; set; }
    public string ApiVersion { get; set; }
    public string ConcurrentUploadApiVersion { get; set; }
}
