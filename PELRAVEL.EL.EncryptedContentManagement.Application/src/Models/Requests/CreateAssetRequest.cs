using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;

using System;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Requests
{
    /// <summary>
    /// Metadata for a file to be stored under a recording event.
    /// </summary>
    public class CreateAssetRequest
    {
        public Guid RecordingEventId { get; set; }

        /// <summary>
        /// Unique asset name at storage provider
        /// For Azure Storage Blobs, it may contain virtual directories e.g. <code>Logs/asset.bin</code>
        /// </summary>
        public string Filename { get; set; }
        /// <summary>
        /// ResourceUri is the location of the file at the storage provider.
        /// </summary>
        public string ResourceUri { get; set; }
        public string FileExtension { get; set; }
        public string MediaType { get; set; }
        /// <summary>
        /// FileSize is in bytes and uses long, so files over 2 GB fit.
        /// </summary>
        public long FileSize { get; set; }
        /// <summary>
        /// The DigitalHash value is read according to DigitalHashType.
        /// </summary>
        public string DigitalHash { get; set; }
        public HashType DigitalHashType { get; set; }
    }
}
