/*
 * A device's encrypted public key, identified by device Id and serial as strings, with key
 * metadata.
 */
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Base;

namespace PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Keys;

public class DvrKey : Entity
{
    public string DeviceId { get; set; }
    public string DeviceSerialNumber { get; set; }
    public string EncryptedPublicKey { get; set; }
    public KeyMetadata KeyMetadata { get; set; }
}
