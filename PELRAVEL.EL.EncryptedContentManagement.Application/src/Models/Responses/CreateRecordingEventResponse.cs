/*
 * Returns a recording event's id, Reid and status together with its streams, each carrying stored
 * ids, sizes, ticks and audio names.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Emapi;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;

using System;
using System.Collections.Generic;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Responses
{
    public class CreateRecordingEventResponse
    {
        public Guid RecordingEventId { get; set; }
        public string Reid { get; set; }
        public List<RecordingEventResponseStream> Streams { get; set; }
        public RecordingEventStatus Status { get; set; }
    }
}
