/*
 * Bundles a state capture upload: capture and device ids, the data stream and the URL to upload
 * to.
 */
using System;
using System.IO;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Requests
{
    public class UploadStateCaptureRequest
    {
        public Guid StateCaptureId { get; set; }
        public Guid DeviceId { get; set; }
        public Stream Data { get; set; }
        public string UploadUrl { get; set; }
    }
}
