using System;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Requests
{
    /// <summary>
    /// Request to create a state capture record for a device's file.
    /// </summary>
    public class CreateStateCaptureRequest
    {
        public Guid DeviceId { get; set; }

        /// <summary>
        /// Unique asset name at storage provider
        /// For Azure Storage Blobs, it may contain virtual directories e.g. <code>Logs/asset.bin</code>
        /// </summary>
        public string FileName { get; set; }
    }
}
