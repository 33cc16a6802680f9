/*
 * Validates the public key request: agency id and serial number must be non-empty. The
 * ResourceAvailability rule set additionally requires an active EL key for the agency and a DVR
 * key for the device.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Extensions;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.Keys.Queries.GetElPublicKey;

public class GetElPublicKeyQueryValidator : AbstractValidator<GetElPublicKeyQuery>
{
    private readonly Interfaces.Data.IElKeyRepository _elKeyRepository;
    private readonly Interfaces.Context.IRequestContext _requestContext;

    public GetElPublicKeyQueryValidator(
        Interfaces.Data.IElKeyRepository elKeyRepository, 
        Interfaces.Data.IDvrKeyRepository dvrKeyRepository, 
        Interfaces.Context.IRequestContext requestContext)
    {
        _elKeyRepository = elKeyRepository ?? throw new ArgumentNullException(nameof(elKeyRepository));
        _requestContext = requestContext ?? throw new ArgumentNullException(nameof(requestContext));

        RuleFor(c => c.AgencyId).NotEmpty();
        RuleFor(c => c.DeviceSerialNumber).NotEmpty();

        // These existence checks run only when this rule set is selected. The EL key check uses
        // the request context's agency, while the DVR key check uses the query's serial number.
        RuleSet("ResourceAvailability", () =>
        {
            RuleFor(c => c)
                .MustExistAsync(x =>
                    new ElKeySpecification(Domain.Enums.ElKeyStatus.Active)
                        .WithAgencyId(_requestContext.AgencyId), _elKeyRepository)
                    .OverridePropertyName("ElKey");

            RuleFor(c => c)
                .MustExistAsync(x =>
                        new DvrKeySpecification().WithDeviceSerialNumber(x.DeviceSerialNumber), dvrKeyRepository)
                .OverridePropertyName("DvrKey");
        });
    }
}
