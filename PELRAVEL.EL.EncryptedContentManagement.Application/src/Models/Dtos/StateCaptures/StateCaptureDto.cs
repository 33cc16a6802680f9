/*
 * Describes a state capture by id, file name and device, with its status and an error object left
 * null when unset.
 */
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;

using System;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.StateCaptures
{
    public class StateCaptureDto
    {
        public Guid Id { get; set; }
        public string FileName { get; set; }
        public Guid DeviceId { get; set; }
        public StateCaptureStatus Status { get; set; }
        public StateCaptureErrorDto Error { get; set; }
    }
}
