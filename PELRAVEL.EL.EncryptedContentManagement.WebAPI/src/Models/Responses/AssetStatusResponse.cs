/*
 * Asset id and status with private setters, plus an ErrorMessage that, unlike them, can be set
 * publicly.
 */
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;

namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.Models.Responses
{
    public class AssetStatusResponse
    {
        public Guid Id { get; private set; }
        public AssetStatusType AssetStatusType { get; private set; }
        public string ErrorMessage { get; set; }
    }
}
