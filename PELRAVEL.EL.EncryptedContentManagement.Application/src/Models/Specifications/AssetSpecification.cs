/*
 * Builds an asset query matching a single id; New creates a fresh specification on each call, so
 * criteria never carry over between queries.
 */
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Assets;

using System;
using System.Linq.Expressions;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications
{
    public class AssetSpecification : Specification<Asset>
    {
        public static Specification<Asset> New(Guid id)
        {
            var query = new AssetSpecification();

            query.WithCriteria(e => e.Id == id);

            return query;
        }
    }
}
