/*
 * Contract for getting encrypted firmware by agency and firmware id, either as metadata with an
 * optional download URL or as the encrypted file itself.
 */
using System;
using System.Threading.Tasks;
using PELRAVEL.EL.FirmwareService.Domain.Responses.EncryptedFirmware;

namespace PELRAVEL.EL.FirmwareService.Client.V2.Interfaces
{
    public interface IEncryptedFirmwareServiceHttpClient
    {
        Task<GetEncryptedFirmwareWithUrlsResponse> GetEncryptedData(Guid agencyId, Guid firmwareId, bool downloadUrl = false);
        Task<Models.Responses.File> DownloadEncryptedFile(Guid agencyId, Guid firmwareId);
    }
}
