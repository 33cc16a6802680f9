/*
 * Holds key metadata: date as text, numeric version, hash as shorts, and a force flag.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos
{
    public class ElPublicKeyMetadataDto
    {
        public string Date { get; set; }
        public long Version { get; set; }
        public short[] Hash { get; set; }
        public bool Force { get; set; }
    }
}
