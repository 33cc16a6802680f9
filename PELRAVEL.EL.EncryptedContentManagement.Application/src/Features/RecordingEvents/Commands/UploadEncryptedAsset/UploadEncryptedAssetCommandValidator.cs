/*
 * Validates an encrypted asset upload in two stages. The default rules require Reid, AssetName,
 * Data and TransferHash to be non-empty, and the ResourceAvailability rule set checks through the
 * asset repository that an asset with that file name exists under the given Reid, directly or
 * through a stream.
 */
using FluentValidation;
using PELRAVEL.EL.EncryptedContentManagement.Application.Extensions;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Assets;
using FluentValidationExtensions = PELRAVEL.EL.EncryptedContentManagement.Application.Extensions.FluentValidationExtensions;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.RecordingEvents.Commands.UploadEncryptedAsset;

public class UploadEncryptedAssetCommandValidator : AbstractValidator<UploadEncryptedAssetCommand>
{
    private readonly IAssetRepository _assetRepository;

    public UploadEncryptedAssetCommandValidator(IAssetRepository assetRepository)
    {
        _assetRepository = assetRepository ?? throw new System.ArgumentNullException(nameof(assetRepository));

        RuleFor(c => c.Reid)
              .NotEmpty();

        RuleFor(c => c.AssetName)
              .NotEmpty();

        RuleFor(c => c.Data)
              .NotEmpty();

        RuleFor(x => x.TransferHash)
            .NotEmpty();

        // FluentValidation runs this rule set only when a caller asks for it by name; a failure is
        // reported under the property name Asset rather than the whole command.
        RuleSet("ResourceAvailability", () =>
        {
            this.RuleFor(c => c)
              .MustExistAsync(c => new AssetSpecification().WithCriteria(a => a.Filename == c.AssetName)
                                                              .WithCriteria(a => a.RecordingEvent.Reid == c.Reid || a.Stream.RecordingEvent.Reid == c.Reid)
                                                              .IncludeRecordingEvent(), _assetRepository)
              .OverridePropertyName("Asset");
        });
    }
}
