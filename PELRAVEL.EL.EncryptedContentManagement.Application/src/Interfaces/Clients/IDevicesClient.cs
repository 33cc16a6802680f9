/*
 * Client for device registration and firmware lookup; both calls take the agency id as a separate
 * argument beside the request model.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Requests;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Responses;
using System;
using System.Threading.Tasks;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Clients
{
    public interface IDevicesClient
    {
        Task<RegisterDeviceResponse> RegisterAsync(RegisterDeviceRequest request, Guid agencyId);

        /// <summary>
        /// Lacks the Async suffix that RegisterAsync has, but still returns a Task.
        /// </summary>
        Task<GetDeviceFirmwareResponse> GetDeviceFirmware(GetDeviceFirmwareRequest request, Guid agencyId);
    }
}
