/*
 * An agency's key pair, both halves stored encrypted, with metadata, a status and an optional
 * revocation date; Status defaults to Active, the enum's zero value.
 */
using System;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Base;

namespace PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Keys;

public class ElKey : Entity
{
    public Guid AgencyId { get; set; }
    public string EncryptedPublicKey { get; set; }
    public string EncryptedPrivateKey { get; set; }
    public KeyMetadata KeyMetadata { get; set; }
    public ElKeyStatus Status { get; set; }
    public DateTime? RevocationDate { get; set; }
}
