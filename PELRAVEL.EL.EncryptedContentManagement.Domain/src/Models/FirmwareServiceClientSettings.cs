/*
 * Client settings: a base URL and a timeout defaulting to 30.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Domain.Models;

public class FirmwareServiceClientSettings
{
    public string BaseUrl { get; set; }
    public int TimeOut { get; set; } = 30;
}
