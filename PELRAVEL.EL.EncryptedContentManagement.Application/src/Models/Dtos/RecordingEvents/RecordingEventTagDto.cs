/*
 * Holds one tag of a recording event as a field name and value pair.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.RecordingEvents
{
    /// <summary>
    /// Value Object
    /// </summary>
    public class RecordingEventTagDto
    {
        public string Field { get; set; }

        public string Value { get; set; }
    }
}
