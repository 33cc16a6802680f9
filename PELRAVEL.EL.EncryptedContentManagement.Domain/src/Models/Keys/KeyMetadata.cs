/*
 * Describes a key: its date, version number, hash and a Force flag.
 */
using System;

namespace PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Keys
{
    public class KeyMetadata
    {
        public DateTime Date { get; set; }
        public long Version { get; set; }
        public string Hash { get; set; }
        public bool Force { get; set; }
    }
}
