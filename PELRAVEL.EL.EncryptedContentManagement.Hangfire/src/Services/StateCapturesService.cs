using MediatR;
using PELRAVEL.DM.EncryptedContentManagement.Context.Interfaces;
using PELRAVEL.EL.EncryptedContentManagement.Application.Constants;
using PELRAVEL.EL.EncryptedContentManagement.Application.Features.StateCaptures.Commands.SendStateCapture;
using PELRAVEL.EL.EncryptedContentManagement.Application.Helpers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PELRAVEL.EL.EncryptedContentManagement.Hangfire.Services
{
    /// <summary>
    /// The state capture send job: runs SendStateCaptureCommand in the request context of the
    /// capture's agency.
    /// </summary>
    public class StateCapturesService : IStateCapturesService
    {
        private readonly IRequestContextInitializer _requestContextInitializer;
        private readonly IMediator _mediator;

        public StateCapturesService(IRequestContextInitializer requestContextInitializer, IMediator mediator)
        {
            _requestContextInitializer = requestContextInitializer ?? throw new ArgumentNullException(nameof(requestContextInitializer));
            _mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
        }

        public async Task SendStateCaptureAsync(Guid agencyId, Guid stateCaptureId)
        {
            // Runs before the handler is resolved, because the scope reads IRequestContext once.
            _requestContextInitializer.Initialize(new Dictionary<string, object> { [RequestContextItemKeys.AgencyId] = agencyId });

            await _mediator.Send(new SendStateCaptureCommand(stateCaptureId));
        }
    }
}
