/*
 * Reports public status. When the feature manager's IsVmex is false the result is null; otherwise
 * it is a DTO carrying the entry assembly's version, which is itself null when there is no entry
 * assembly.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.PublicStatus.Queries.GetPublicStatusQuery;

public class GetPublicStatusQueryHandler : IRequestHandler<GetPublicStatusQuery, Models.Dtos.PublicStatus.PublicStatusDto>
{
    private readonly Interfaces.Housekeeping.IFeatureManager _featureManager;

    public GetPublicStatusQueryHandler(Interfaces.Housekeeping.IFeatureManager featureManager)
    {
        _featureManager = featureManager ?? throw new ArgumentNullException(nameof(featureManager));
    }

    public Task<Models.Dtos.PublicStatus.PublicStatusDto?> Handle(GetPublicStatusQuery request, CancellationToken cancellationToken)
    {
        if (!_featureManager.IsVmex())
        {
            // Returns a completed task carrying null, so callers must handle a missing DTO.
            return Task.FromResult(default(Models.Dtos.PublicStatus.PublicStatusDto));
        }

        return Task.FromResult(new Models.Dtos.PublicStatus.PublicStatusDto
        {
            Version = System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version
        });
    }
}
