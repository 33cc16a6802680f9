/*
 * Pairs a filename with a status held as an untyped object.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.Assets
{
    public class AssetStatusDto
    {
        public string Filename { get; set; }
        public object Status { get; set; }
    }
}
