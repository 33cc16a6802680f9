/*
 * State capture id paired with its StateCaptureStatus enum value.
 */
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;

namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.Models.Responses
{
    public class StateCaptureResponse
    {
        public Guid Id { get; set; }
        public StateCaptureStatus Status { get; set; }
    }
}
