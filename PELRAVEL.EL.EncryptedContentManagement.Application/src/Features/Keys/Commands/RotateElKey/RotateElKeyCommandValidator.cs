/*
 * Validates a rotation request only through the ResourceAvailability rule set, which checks that
 * an active EL key exists for the agency in the request context.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Extensions;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.Keys.Commands.RotateElKey;

public class RotateElKeyCommandValidator : AbstractValidator<RotateElKeyCommand>
{
    private readonly Interfaces.Data.IElKeyRepository _elKeyRepository;
    private readonly Interfaces.Context.IRequestContext _requestContext;

    public RotateElKeyCommandValidator(
        Interfaces.Data.IElKeyRepository elKeyRepository, 
        Interfaces.Context.IRequestContext requestContext)
    {
        _elKeyRepository = elKeyRepository ?? throw new ArgumentNullException(nameof(elKeyRepository));
        _requestContext = requestContext ?? throw new ArgumentNullException(nameof(requestContext));

        // Rules inside a named rule set run only when validation is invoked with that set, so
        // default validation skips this check.
        RuleSet("ResourceAvailability", () =>
        {
            // The rule applies to the whole command because the lookup uses only the request
            // context; failures are reported under the name ElKey.
            RuleFor(c => c)
                .MustExistAsync(x =>
                    new ElKeySpecification(Domain.Enums.ElKeyStatus.Active)
                        .WithAgencyId(_requestContext.AgencyId), _elKeyRepository)
                .OverridePropertyName("ElKey");
        });
    }
}
