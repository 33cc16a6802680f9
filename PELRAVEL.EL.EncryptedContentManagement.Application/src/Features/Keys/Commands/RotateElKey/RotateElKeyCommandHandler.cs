/*
 * Handles EL key rotation by passing the agency from the request context to the rotation manager,
 * which does all the work. The command carries no data and the handler returns Unit.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Housekeeping;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.Keys.Commands.RotateElKey;

public class RotateElKeyCommandHandler : IRequestHandler<RotateElKeyCommand, Unit>
{
    private readonly Interfaces.Context.IRequestContext _requestContext;
    private readonly IElKeyRotationManager _elKeyRotationManager;

    public RotateElKeyCommandHandler(
        Interfaces.Context.IRequestContext requestContext, 
        IElKeyRotationManager elKeyRotationManager)
    {
        _requestContext = requestContext;
        _elKeyRotationManager = elKeyRotationManager;
    }

    public async Task<Unit> Handle(RotateElKeyCommand request, CancellationToken cancellationToken)
    {
        await _elKeyRotationManager.ProcessAsync(_requestContext.AgencyId);
        return Unit.Value;
    }
}
