/*
 * Builds ElKey queries that always filter by status, can narrow by agency and key hash, and can
 * sort newest first by metadata date.
 */
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Keys;

using System;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications
{
    public class ElKeySpecification : Specification<ElKey>
    {
        /// <summary>
        /// Omitting status passes default, the enum's zero value, so a status filter is still
        /// added.
        /// </summary>
        public ElKeySpecification(ElKeyStatus status = default)
        {
            WithCriteria(a => a.Status == status);
        }

        public ElKeySpecification WithAgencyId(Guid id)
        {
            // The cast succeeds because WithCriteria returns this instance, which is an
            // ElKeySpecification, letting these methods chain without losing the subtype.
            return (ElKeySpecification)WithCriteria(e => e.AgencyId == id);
        }

        public ElKeySpecification WithKeyHash(string keyHash)
        {
            return (ElKeySpecification)WithCriteria(e => e.KeyMetadata.Hash == keyHash);
        }

        public ElKeySpecification WithOrderByDateDesc()
        {
            return (ElKeySpecification)WithOrderBy(e => e.KeyMetadata.Date, OrderByType.Desc);
        }
    }
}
