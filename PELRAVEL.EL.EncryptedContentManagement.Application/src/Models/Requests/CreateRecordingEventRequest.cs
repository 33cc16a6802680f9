/*
 * Gathers everything needed to create a recording event: agency, device and officer identity,
 * sizes and file counts, pre- and post-event lengths, timing, tags, streams, group events and the
 * assets to create with it.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.RecordingEvents;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Emapi;

using System;
using System.Collections.Generic;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Requests
{
    public class CreateRecordingEventRequest
    {
        public Guid AgencyId { get; set; }
        public string Reid { get; set; }
        public long TotalEventSizeInBytes { get; set; }
        public int TotalFiles { get; set; }
        public long PreEvent { get; set; }
        public long PostEvent { get; set; }
        public Guid DeviceId { get; set; }
        /// <summary>
        /// DeviceGuid and SerialNumber sit beside DeviceId as further device identifiers; nothing
        /// here ties them together.
        /// </summary>
        public Guid DeviceGuid { get; set; }
        public string SerialNumber { get; set; }
        public Guid SubstationId { get; set; }
        public Guid OfficerId { get; set; }
        public DateTime StopDateTime { get; set; }
        public DateTime? StartDateTime { get; set; }
        public string TimeZone { get; set; }
        public List<RecordingEventTagDto> Tags { get; set; }
        /// <summary>
        /// Request streams carry a nullable ulong size, unlike the long size on response streams.
        /// </summary>
        public List<RecordingEventRequestStream> Streams { get; set; }
        public List<string> GroupEvents { get; set; }
        public int? LegacyOfficerId { get; set; }
        public List<CreateAssetRequest> Assets { get; set; }

        /// <summary>
        /// Streams, Tags and Assets start as empty lists so a request built without them can still
        /// be enumerated; GroupEvents is not initialised and stays null until set.
        /// </summary>
        public CreateRecordingEventRequest()
        {
            Streams = new List<RecordingEventRequestStream>();
            Tags = new List<RecordingEventTagDto>();
            Assets = new List<CreateAssetRequest>();
        }
    }
}
