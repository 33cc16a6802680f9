/*
 * Returns an asset's ids, file details, the provider's digital hash with its hash type, and a SAS
 * token; hash fields carry a Provider prefix, unlike the DigitalHash fields of the create request.
 */
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;

using System;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Responses
{
    public class CreateAssetResponse
    {
        public Guid RecordingEventId { get; set; }
        public Guid AssetId { get; set; }
        public string Filename { get; set; }
        public string FileExtension { get; set; }
        public string MediaType { get; set; }
        public long FileSize { get; set; }
        public string ProviderDigitalHash { get; set; }
        public HashType ProviderDigitalHashType { get; set; }
        public string SasToken { get; set; }
    }
}
