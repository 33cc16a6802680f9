/*
 * Request naming a device by its Guid and the file name for a state capture.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.Models.Requests
{
    public class CreateStateCaptureRequest
    {
        public Guid DeviceId { get; set; }
        public string FileName { get; set; }
    }
}
