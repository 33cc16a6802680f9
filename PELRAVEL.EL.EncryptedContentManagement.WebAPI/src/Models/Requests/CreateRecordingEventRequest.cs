/*
 * Form-bound request carrying a metadata zip file, plus a transfer hash and a key hash string.
 */
using Microsoft.AspNetCore.Http;

namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.Models.Requests;

public class CreateRecordingEventRequest
{
    public IFormFile MetadataZip { get; set; }

    public string TransferHash { get; set; }
    public string KeyHash { get; set; }
}
