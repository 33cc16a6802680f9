/*
 * Carries a recording event with its agency, device, officer and substation ids, sizes, timing,
 * tags, streams and asset files.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.Assets;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;

using System;
using System.Collections.Generic;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.RecordingEvents
{
    public class RecordingEventDto
    {
        public Guid Id { get; set; }
        public Guid AgencyId { get; set; }
        public string Reid { get; set; }
        public long TotalEventSizeInBytes { get; set; }
        public int TotalFiles { get; set; }
        public long PreEvent { get; set; }
        public long PostEvent { get; set; }
        public Guid DeviceId { get; set; }
        public Guid SubstationId { get; set; }
        public Guid OfficerId { get; set; }
        public DateTime StopDateTime { get; set; }
        /// <summary>
        /// A start time may be absent, while StopDateTime always holds a value and defaults to
        /// DateTime.MinValue when unset.
        /// </summary>
        public DateTime? StartDateTime { get; set; }
        public string TimeZone { get; set; }
        public List<RecordingEventTagDto> Tags { get; set; }
        public List<RecordingEventStreamDto> Streams { get; set; }
        /// <summary>
        /// Virtual, so a subclass can override it; each entry carries only an asset id and status.
        /// </summary>
        public virtual List<AssetDto> Files { get; set; }
        public List<string> GroupEvents { get; set; }
        public int? LegacyOfficerId { get; set; }
        public RecordingEventStatus Status { get; set; }
    }
}
