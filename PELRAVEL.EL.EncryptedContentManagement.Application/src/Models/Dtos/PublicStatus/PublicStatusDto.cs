/*
 * Exposes a System.Version value as a public status result.
 */
using System;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.PublicStatus
{
    public class PublicStatusDto
    {
        public Version Version { get; set; }
    }
}
