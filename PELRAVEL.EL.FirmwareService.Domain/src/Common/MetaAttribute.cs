/*
 * Carries optional metadata, holding only a nullable AzureBlob reference.
 */
namespace PELRAVEL.EL.FirmwareService.Domain.Common
{
    public class MetaAttribute
    {
        public AzureBlob? AzureBlob { get; set; }
    }
}
