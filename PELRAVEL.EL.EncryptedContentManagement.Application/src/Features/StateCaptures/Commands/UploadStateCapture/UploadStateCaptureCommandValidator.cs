/*
 * Validates an upload of capture data: the id, the transfer hash and the data stream must be
 * present, and two named rule sets add checks that read the repository within the caller's agency.
 * ResourceAvailability requires the capture to exist, and Data requires it to still be Pending.
 */
using FluentValidation;
using PELRAVEL.EL.EncryptedContentManagement.Application.Extensions;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Context;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.StateCaptures.Commands.UploadStateCapture
{
    public class UploadStateCaptureCommandValidator : AbstractValidator<UploadStateCaptureCommand>
    {
        private readonly IStateCaptureRepository _stateCaptureRepository;
        private readonly IRequestContext _requestContext;
        public UploadStateCaptureCommandValidator(
            IStateCaptureRepository stateCaptureRepository,
            IRequestContext requestContext)
        {
            _stateCaptureRepository = stateCaptureRepository ?? throw new ArgumentNullException(nameof(stateCaptureRepository));
            _requestContext = requestContext ?? throw new ArgumentNullException(nameof(requestContext));
       
            RuleFor(c => c.StateCaptureId)
                .NotEmpty();

            RuleFor(c => c.TransferHash)
                .NotEmpty();

            // Data is a Stream, so this rule fails only when it is null, not when the stream has
            // no bytes.
            RuleFor(c => c.Data)
                .NotEmpty();

            RuleSet("ResourceAvailability", () =>
            {
                // The existence check uses a specification built from the request context's agency
                // and the id, so a capture belonging to another agency counts as missing.
                RuleFor(c => c.StateCaptureId)
                    .MustExistAsync(id => StateCaptureSpecification.New(_requestContext.AgencyId, id), _stateCaptureRepository);
            });

            // Runs only when the "Data" rule set is requested. It rejects captures in any status
            // but Pending, so a Staged capture is not uploaded twice.
            RuleSet("Data", () =>
            {
                   RuleFor(c => c.StateCaptureId)
                    .MustAsync(BePendingStateCaptureAsync)
                    .WithMessage("'{PropertyName}' must be with Pending status.");
            });
        }

        /// <summary>
        /// Builds the same agency and id specification, narrowed to Pending status; a missing id,
        /// another agency's capture or any other status all give false.
        /// </summary>
        private async Task<bool> BePendingStateCaptureAsync(Guid stateCaptureId, CancellationToken cancellationToken)
        {
            var specification = StateCaptureSpecification.New(_requestContext.AgencyId, stateCaptureId)
                .WithStatus(StateCaptureStatus.Pending);

            return await _stateCaptureRepository.AnyAsync(specification);
        }
    }
}
