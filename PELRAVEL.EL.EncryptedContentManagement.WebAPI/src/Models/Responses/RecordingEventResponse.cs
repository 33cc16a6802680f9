/*
 * Full view of a recording event: identifiers for the agency, device, substation and officer;
 * total size and file count; stop and start times with a time zone; status; and nested lists of
 * files, tags, streams and group event strings. Both Files and each stream's Files hold
 * AssetResponse items.
 */
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;

namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.Models.Responses
{
    public class RecordingEventResponse
    {
        public Guid Id { get; set; }
        public Guid AgencyId { get; set; }

        public string Reid { get; set; }

        public ulong TotalEventSizeInBytes { get; set; }

        public int TotalFiles { get; set; }

        public long PreEvent { get; set; }
        public long PostEvent { get; set; }

        public Guid DeviceId { get; set; }
        public Guid SubstationId { get; set; }
        public Guid OfficerId { get; set; }

        public DateTime StopDateTime { get; set; }
        /// <summary>
        /// StartDateTime is nullable while StopDateTime is not, so a response can carry a stop time
        /// without a start time.
        /// </summary>
        public DateTime? StartDateTime { get; set; }

        public string TimeZone { get; set; }

        public List<AssetResponse> Files { get; set; }
        public List<RecordingEventTagResponse> Tags { get; set; }
        public List<RecordingEventStreamResponse> Streams { get; set; }
        public List<string> GroupEvents { get; set; }

        public RecordingEventStatus Status { get; set; }
    }
}
