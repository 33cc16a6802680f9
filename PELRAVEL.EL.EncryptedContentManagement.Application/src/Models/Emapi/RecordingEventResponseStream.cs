/*
 * Describes a stored stream of a recording event by id and number, with its size as a required
 * long, start and stop ticks, and left and right audio names.
 */
using System;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Emapi
{
    public class RecordingEventResponseStream
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public Guid RecordingEventId { get; set; }
        public int StreamNumber { get; set; }
        public long SizeInBytes { get; set; }
        public long StartTick { get; set; }
        public long StopTick { get; set; }
        public string AudioLeftName { get; set; }
        public string AudioRightName { get; set; }
    }
}
