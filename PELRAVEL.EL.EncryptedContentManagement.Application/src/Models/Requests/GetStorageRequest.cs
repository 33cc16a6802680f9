/*
 * Describes a storage request by required size in bytes, a tier and a location type, all set by
 * the constructor; the tier is a byte, so it ranges 0 to 255.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Requests
{
    public class GetStorageRequest
    {
        public GetStorageRequest(ulong requiredSizeInBytes, byte tier, string storageLocationType)
        {
            RequiredSizeInBytes = requiredSizeInBytes;
            Tier = tier;
            StorageLocationType = storageLocationType;
        }

        public ulong RequiredSizeInBytes { get; set; }
        public byte Tier { get; set; }
        public string StorageLocationType { get; set; }
    }
}
