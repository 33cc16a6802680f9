/*
 * Models one file of a recording event: name, type, size, hash, transfer flag, and an optional
 * link to one stream of that event. Status and error change together: SetError sets Failed and
 * stores the error, while SetStatus sets any status and clears it.
 */
using System;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Base;

namespace PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Assets
{
    public class Asset : Entity
    {
        /// <summary>
        /// A new asset starts as Incomplete, though the nullable status can still be set to null
        /// directly.
        /// </summary>
        public Asset() => AssetStatusType = Enums.AssetStatusType.Incomplete;
        public Guid? ExternalReferenceId { get; set; }
        public RecordingEvent RecordingEvent { get; set; }
        public RecordingEventStream Stream { get; set; }
        public AssetError Error { get; set; }
        public string Filename { get; set; }
        public string FileExtension { get; set; }
        public string MediaType { get; set; }
        public long FileSize { get; set; }
        public string DigitalHash { get; set; }
        public HashType DigitalHashType { get; set; }
        public AssetStatusType? AssetStatusType { get; set; }
        public bool InCurrentTransfer { get; set; }
        /// <summary>
        /// A stream link is what marks the asset as part of a stream.
        /// </summary>
        public bool IsStreamAsset()
        {
            return Stream != null;
        }
        public void SetError(string type, string message)
        {
            AssetStatusType = Enums.AssetStatusType.Failed;
            Error = new AssetError
            {
                Type = type,
                Message = message
            };
        }
        public void SetStatus(AssetStatusType status)
        {
            AssetStatusType = status;
            Error = null;
        }
    }
    public class AssetError
    {
        public string Type { get; set; }
        public string Message { get; set; }
    }
}
