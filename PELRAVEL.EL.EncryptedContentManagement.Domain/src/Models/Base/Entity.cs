/*
 * Base entities with a typed Id; the non-generic form uses Guid.
 */
using System;

namespace PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Base;

public class Entity<TId>
{
    public TId Id { get; set; }
}

public class Entity : Entity<Guid>
{
}
