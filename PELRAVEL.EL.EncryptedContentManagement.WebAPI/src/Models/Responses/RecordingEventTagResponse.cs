/*
 * Single recording event tag as a field and value string pair.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.Models.Responses
{
    public class RecordingEventTagResponse
    {
        public string Field { get; set; }

        public string Value { get; set; }
    }
}
