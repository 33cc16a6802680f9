using PELRAVEL.EL.FirmwareService.Domain.Enums;
using PELRAVEL.EL.FirmwareService.Domain.Responses.AgencyFirmware;
using PELRAVEL.EL.FirmwareService.Domain.Requests;
using System;
using System.IO;
using System.Threading.Tasks;

namespace PELRAVEL.EL.FirmwareService.Client.V2.Interfaces
{
    /// <summary>
    /// Everything here is scoped to an agency, and only the download takes no agency id.
    /// </summary>
    public interface IFirmwareServiceClient
    {
        /// <summary>
        /// This call will only return data if any firmware is assigned for the pased device on an agency level
        /// if no firmware is explicitly assigned, an error is returned
        /// </summary>
        /// <param name="agencyId">The target agency id</param>
        /// <param name="userId">The target user id. Necessary for both version control and token impersonation</param>
        /// <param name="correlationId">Optional parameter to add for audit purposes</param>
        Task<Models.Responses.Response<GetSelectedFirmwareResponse>> GetSelectedFirmwareForAgencyAndDeviceType(Guid agencyId, DeviceType deviceType, string userId = null, string correlationId = null, bool allowPaused = false);

        /// <summary>
        /// This call will only return data if any firmware is assigned for the specified agency id
        /// if no firmware is explicitly assigned, an error is returned
        /// </summary>
        /// <param name="firmwareId">The target firmware id</param>
        /// <param name="agencyId">The target agency id</param>
        /// <param name="requestDownloadUrl">
        /// If set to true, the response will include a signed Url that can be used to download the firmware files directly
        /// </param>
        /// <param name="userId">The target user id. Necessary for both version control and token impersonation</param>
        /// <param name="correlationId">Optional parameter to add for audit purposes</param>
        Task<Models.Responses.Response<GetFirmwareWithUrlsResponse>> GetFirmwareById(Guid firmwareId, Guid agencyId, bool requestDownloadUrl, string userId = null, string correlationId = null);

        /// <summary>
        /// This call will make a second call to the Firmware API to stream the specified Firmware FileType
        /// </summary>
        /// <param name="firmwareId">The target Firmware file to download</param>
        /// <param name="fileType">The target File (Main or SIU) to download</param>
        /// <param name="correlationId">Optional parameter to add for audit purposes</param>
        Task<(string fileName, Stream stream, string correlationId)> DownloadFile(Guid firmwareId, FileType fileType, string userId = null, string correlationId = null);

        /// <param name="agencyId">The target agency id</param>
        /// <param name="correlationId">Optional parameter to add for audit purposes</param>
        Task<Models.Responses.Response> SelectCustomFirmwareForAgency(Guid agencyId, DeviceType deviceType, Guid firmwareId, bool isForced = false, string userId = null, string correlationId = null, bool isSetByUser = true);

        /// <summary>
        /// Assigns the managed firmware for the device type without a firmware id, which the
        /// service chooses.
        /// </summary>
        Task<Models.Responses.Response> SelectSyriRioManagementFirmwareForAgency(Guid agencyId, DeviceType deviceType, string userId = null, string correlationId = null);

        /// <summary>
        /// The audit entry is recorded under the given agency, with userId and correlationId
        /// optional just as in the other calls.
        /// </summary>
        Task<Models.Responses.Response> PostAuditLog(Guid agencyId, AuditRequest auditRequest, string userId = null, string correlationId = null);
    }
}
