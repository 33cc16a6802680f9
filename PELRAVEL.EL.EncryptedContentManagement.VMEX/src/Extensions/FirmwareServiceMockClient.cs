/*
 * Stands in for the encrypted firmware service client in this deployment, so no firmware service
 * is ever contacted. Both methods throw a FirmwareServiceResponseException with NotFound, a fixed
 * message and a newly generated Guid string, which callers see as firmware not being found.
 */
using System.Net;
using PELRAVEL.EL.FirmwareService.Client.V2.Exceptions;
using PELRAVEL.EL.FirmwareService.Client.V2.Interfaces;
using PELRAVEL.EL.FirmwareService.Domain.Responses.EncryptedFirmware;
using File = PELRAVEL.EL.FirmwareService.Client.V2.Models.Responses.File;

namespace PELRAVEL.EL.EncryptedContentManagement.VMEX.Extensions;

public class FirmwareServiceMockClient : IEncryptedFirmwareServiceHttpClient
{
    public Task<GetEncryptedFirmwareWithUrlsResponse> GetEncryptedData(Guid agencyId, Guid firmwareId, bool downloadUrl = false)
    {
        // The exception is thrown synchronously from the call itself, so no Task is ever returned
        // to await.
        throw new FirmwareServiceResponseException(HttpStatusCode.NotFound, "Firmware feature is not supported by VMEX ECM", Guid.NewGuid().ToString(), null, null);
    }

    public Task<File> DownloadEncryptedFile(Guid agencyId, Guid firmwareId)
    {
        throw new FirmwareServiceResponseException(HttpStatusCode.NotFound, "Firmware feature is not supported by VMEX ECM", Guid.NewGuid().ToString(), null, null);
    }
}
