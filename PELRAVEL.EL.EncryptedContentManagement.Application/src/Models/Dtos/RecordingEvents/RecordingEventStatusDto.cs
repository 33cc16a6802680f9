/*
 * Reports a recording event's status by Reid, with a status entry per file.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.Assets;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;

using System.Collections.Generic;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.RecordingEvents
{
    public class RecordingEventStatusDto
    {
        /// <summary>
        /// Files starts as an empty list so callers can add or enumerate without a null check,
        /// unless a setter later assigns null.
        /// </summary>
        public RecordingEventStatusDto()
        {
            Files = new List<AssetStatusDto>();
        }

        public string Reid { get; set; }
        public RecordingEventStatus Status { get; set; }
        public List<AssetStatusDto> Files { get; set; }
    }
}
