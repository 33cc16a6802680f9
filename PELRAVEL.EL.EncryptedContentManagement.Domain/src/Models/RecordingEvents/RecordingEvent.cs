/*
 * Models a recording event with its files, tags and streams. The event owns lists of assets, tags
 * and streams; each stream holds its own asset list, and each tag and stream points back to the
 * event, so the graph can be walked both ways. Counts and sizes such as TotalFiles and
 * TotalEventSizeInBytes are stored values, not computed from the lists.
 */
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;
using System;
using System.Collections.Generic;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Assets;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Base;

namespace PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents
{
    public class RecordingEvent : Entity
    {
        /// <summary>
        /// The three lists start empty so callers can add without null checks; GroupEvents and a
        /// stream's Files are not initialized and start null.
        /// </summary>
        public RecordingEvent()
        {
            Streams = new List<RecordingEventStream>();
            Tags = new List<RecordingEventTag>();
            Files = new List<Asset>();
        }
        public Guid? ExternalReferenceId { get; set; }
        public Guid AgencyId { get; set; }
        public string Reid { get; set; }
        public long TotalEventSizeInBytes { get; set; }
        public int TotalFiles { get; set; }
        public long PreEvent { get; set; }
        public long PostEvent { get; set; }
        public Guid DeviceId { get; set; }
        public string DeviceSerialNumber { get; set; }
        public Guid SubstationId { get; set; }
        public Guid? OfficerId { get; set; }

        public DateTime StopDateTime { get; set; }
        /// <summary>
        /// Start time is optional while stop time is required.
        /// </summary>
        public DateTime? StartDateTime { get; set; }
        public string TimeZone { get; set; }

        public List<Asset> Files { get; set; }
        public List<RecordingEventTag> Tags { get; set; }
        public List<RecordingEventStream> Streams { get; set; }
        public List<string> GroupEvents { get; set; }
        public int? LegacyOfficerId { get; set; }
        public RecordingEventStatus Status { get; set; }
        public DateTime? CompletionTime { get; set; }
        public string ResourcePath { get; set; }
    }
    public class RecordingEventStream : Entity
    {
        public List<Asset> Files { get; set; }
        public RecordingEvent RecordingEvent { get; set; }
        public string Name { get; set; }
        public int StreamNumber { get; set; }
        public ulong? SizeInBytes { get; set; }
    }

    public class RecordingEventTag : Entity
    {
        public RecordingEvent RecordingEvent { get; set; }
        public string Field { get; set; }
        public string Value { get; set; }
    }
}
