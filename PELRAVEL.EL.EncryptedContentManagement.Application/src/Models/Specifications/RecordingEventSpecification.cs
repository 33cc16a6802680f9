/*
 * Gives RecordingEvent queries a named specification type with no criteria of its own.
 */
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications
{
    public class RecordingEventSpecification : Specification<RecordingEvent>
    {
    }
}
