/*
 * Validates a create-recording-event request: Reid, MetadataZip and Deviceid must be present, and
 * TransferHash must equal the MD5 hash of MetadataZip. A separate named rule set uses the key
 * repository to check for an active ElKey for the requesting agency.
 */
using System;
using FluentValidation;
using PELRAVEL.EL.EncryptedContentManagement.Application.Extensions;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Cryptography;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Context;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.RecordingEvents.Commands.CreateRecordingEvent
{
    public class CreateRecordingEventCommandValidator : AbstractValidator<CreateRecordingEventCommand>
    {
        private readonly IHasher _hasher;
        private readonly IElKeyRepository _elKeyRepository;
        private readonly IRequestContext _requestContext;

        public CreateRecordingEventCommandValidator(IHasher hasher, IElKeyRepository elKeyRepository, IRequestContext requestContext)
        {
            _hasher = hasher ?? throw new ArgumentNullException(nameof(hasher));
            _elKeyRepository = elKeyRepository ?? throw new ArgumentNullException(nameof(elKeyRepository));
            _requestContext = requestContext ?? throw new ArgumentNullException(nameof(requestContext));

            RuleFor(c => c.Reid).NotEmpty();

            RuleFor(x => x.MetadataZip)
                .NotEmpty();

            RuleFor(x => x.Deviceid)
                .NotEmpty();

            // The hash comparison only runs after TransferHash passes NotEmpty, and it ignores
            // case, so "AB12" and "ab12" match. Its error is attached to the whole request with
            // code InvalidData.
            RuleFor(x => x.TransferHash)
                .NotEmpty()
                .DependentRules(() =>
                {
                    RuleFor(x => x)
                        .Must(x => x.TransferHash.Equals(_hasher.GetMD5Hash(x.MetadataZip), StringComparison.OrdinalIgnoreCase))
                        .WithMessage("Transfer hash mismatch.")
                        .WithErrorCode("InvalidData");
                });

            // Rules in this named set run only when a caller asks for the ResourceAvailability
            // set. The check passes MustExistAsync an active-status ElKey specification filtered
            // by the request's agency, and any failure is reported under the name ElKey.
            RuleSet("ResourceAvailability", () =>
            {
                RuleFor(c => c)
                    .MustExistAsync(x => new ElKeySpecification(ElKeyStatus.Active).WithAgencyId(_requestContext.AgencyId), _elKeyRepository)
                    .OverridePropertyName("ElKey");
            });
        }
    }
}
