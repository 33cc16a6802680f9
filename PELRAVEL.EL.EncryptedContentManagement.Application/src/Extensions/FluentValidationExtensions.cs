/*
 * Adds FluentValidation rules that check, asynchronously against a repository, whether an entity
 * matching a property value exists. Each rule builds a Specification from the value at validation
 * time and passes it to the repository's AnyAsync.
 */
using FluentValidation;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Base;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Extensions;

public static class FluentValidationExtensions
{
    /// <summary>
    /// Passes when AnyAsync finds a match; otherwise it fails with error code "NotFound" and a
    /// message naming the property.
    /// </summary>
    public static IRuleBuilderOptions<T, TProperty> MustExistAsync<T, TProperty, TEntity>(this IRuleBuilder<T, TProperty> ruleBuilder,
        Func<TProperty, Specification<TEntity>> specFactory, IRepository<TEntity> repository)
        where TEntity : Entity
    {
        return ruleBuilder
            .MustAsync((prop, cc) =>
            {
                var query = specFactory(prop);
                return repository.AnyAsync(query);
            })
            .WithMessage(@"'{PropertyName}' not found.")
            .WithErrorCode("NotFound");
    }

    /// <summary>
    /// The inverse rule: any match makes it fail with "AlreadyExists", which suits uniqueness
    /// checks.
    /// </summary>
    public static IRuleBuilderOptions<T, TProperty> MustNotExistAsync<T, TProperty, TEntity>(this IRuleBuilder<T, TProperty> ruleBuilder,
        Func<TProperty, Specification<TEntity>> specFactory, IRepository<TEntity> repository)
        where TEntity : Entity
    {
        return ruleBuilder
            .MustAsync(async (prop, cc) =>
            {
                var query = specFactory(prop);
                var found = await repository.AnyAsync(query);
                return !found;
            })
            .WithMessage(@"'{PropertyName}' already exists.")
            .WithErrorCode("AlreadyExists");
    }
}
