/*
 * Reports a recording event's Reid and status with a list of asset statuses.
 */
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;

using System.Collections.Generic;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Responses
{
    public class RecordingEventStatusResponse
    {
        /// <summary>
        /// AssetStatuses starts empty rather than null, so callers can add to it or enumerate it
        /// directly.
        /// </summary>
        public RecordingEventStatusResponse()
        {
            AssetStatuses = new List<AssetStatusResponse>();
        }

        public string Reid { get; set; }
        public RecordingEventStatus Status { get; set; }
        public List<AssetStatusResponse> AssetStatuses { get; set; }
    }
}
