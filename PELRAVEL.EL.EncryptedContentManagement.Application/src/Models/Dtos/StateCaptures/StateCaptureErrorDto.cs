/*
 * Describes a state capture error by message text and type label.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.StateCaptures
{
    public class StateCaptureErrorDto
    {
        public string Message { get; set; }
        public string Type { get; set; }
    }
}
