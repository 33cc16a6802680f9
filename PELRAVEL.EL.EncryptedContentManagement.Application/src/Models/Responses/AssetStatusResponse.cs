/*
 * Reports one file's asset status; AssetId is nullable, so a file can be reported without an asset
 * id, with an optional error message.
 */
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;

using System;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Responses
{
    public class AssetStatusResponse
    {
        public Guid? AssetId { get; set; }
        public string FileName { get; set; }
        public AssetStatusType Status { get; set; }
        public string ErrorMessage { get; set; }
    }
}
