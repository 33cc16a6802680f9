/*
 * Returns an asset id with a recording event status, not an asset status.
 */
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;

using System;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Responses
{
    public class UploadAssetResponse
    {
        public Guid AssetId { get; set; }
        public RecordingEventStatus Status { get; set; }
    }
}
