/*
 * Asset id and status returned by the upload endpoint; the setters are private, so outside code
 * cannot assign them.
 */
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;

namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.Models.Responses;

public class AssetResponse
{
    public Guid Id { get; private set; }
    public AssetStatusType AssetStatusType { get; private set; }
}
