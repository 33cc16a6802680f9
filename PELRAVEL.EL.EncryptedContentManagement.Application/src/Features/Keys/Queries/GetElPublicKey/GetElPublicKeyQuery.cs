/*
 * Request from a device for the agency EL public key, identified by agency id and device serial
 * number, both set only by the constructor.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.Keys.Queries.GetElPublicKey;

public class GetElPublicKeyQuery : ICommand<Stream>
{
    public GetElPublicKeyQuery(string agencyId, string deviceSerialNumber)
    {
        AgencyId = agencyId;
        DeviceSerialNumber = deviceSerialNumber;
    }

    public string AgencyId { get; private set; }
    public string DeviceSerialNumber { get; private set; }
}
