/*
 * Holds key metadata with a typed date, a long version, a hash as shorts and a force flag.
 */
using System;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.Keys
{
    public class KeyMetadataDto
    {
        public DateTime Date { get; set; }
        public long Version { get; set; }
        public short[] Hash { get; set; }
        public bool Force { get; set; }
    }
}
