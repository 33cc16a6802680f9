/*
 * Firmware file description with file name, size as an unsigned 64-bit byte count, a nested
 * checksum, and separate Uris for the encrypted package and its key.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.Models.Responses
{
    public class FirmwareDataResponse
    {
        public string FileName { get; set; }

        public ulong FileSize { get; set; }

        public CheckSumResponse CheckSum { get; set; }

        public Uri GetEncryptedFirmwarePackageUrl { get; set; }

        public Uri GetEncryptedFirmwareKeyUrl { get; set; }
    }
}
