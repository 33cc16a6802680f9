/*
 * Wraps a recording event's status details under a single Event property.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.RecordingEvents
{
    public class CompleteRecordingEventDto
    {
        public RecordingEventStatusDto Event { get; set; }
    }
}
