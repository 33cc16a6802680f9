/*
 * Form-bound state capture upload: the data file with its transfer and key hash strings.
 */
using Microsoft.AspNetCore.Http;

namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.Models.Requests;

public class UploadStateCaptureRequest
{
    public IFormFile Data { get; set; }
    public string TransferHash { get; set; }
    public string KeyHash { get; set; }
}
