/*
 * Form-bound request carrying a key data file and its key hash string.
 */
using Microsoft.AspNetCore.Http;

namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.Models.Requests;

public class CreateDvrKeyRequest
{
    public IFormFile Data { get; set; }
    public string KeyHash { get; set; }
}
