/*
 * Form binding for the encrypted asset upload: the file in Data, plus transfer and key hash
 * strings that are passed unchanged into the command.
 */
using Microsoft.AspNetCore.Http;

namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.Models.Requests;

public class UploadEncryptedAssetRequest
{
    public IFormFile Data { get; set; }

    public string TransferHash { get; set; }
    public string KeyHash { get; set; }
}
