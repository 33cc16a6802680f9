/*
 * Describes an asset error as a type label and message text.
 */
using System;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.Assets
{
    public class AssetErrorDto
    {
        public string Type { get; set; }
        public string Message { get; set; }
    }
}
