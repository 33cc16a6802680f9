/*
 * Reports a recording event's Reid and status with asset statuses for its files; unlike
 * RecordingEventStatusResponse, Files starts null.
 */
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;

using System.Collections.Generic;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Responses
{
    public class CompleteRecordingEventResponse
    {
        public string Reid { get; set; }
        public RecordingEventStatus Status { get; set; }
        public List<AssetStatusResponse> Files { get; set; }
    }
}
