/*
 * Pairs a state capture filename with a status held as an untyped object.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.StateCaptures
{
    public class StateCaptureStatusDto
    {
        public string Filename { get; set; }
        public object Status { get; set; }
    }
}
