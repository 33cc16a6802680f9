/*
 * Creates a state capture, or returns the existing one for the same device serial number and file
 * name in the caller's agency, so repeated create calls resolve to one record. A lookup by
 * specification picks the path. On a miss, the command is mapped to a new entity, given its agency
 * and storage folder, inserted and committed. On a hit, the capture is returned as it is, unless
 * its status is Failed, in which case it goes back to Pending with its error cleared and is
 * committed. Both paths return the entity mapped to a DTO.
 */
using AutoMapper;
using MediatR;
using Microsoft.Extensions.Logging;
using PELRAVEL.EL.EncryptedContentManagement.Application.Extensions;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Context;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.StateCaptures;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.StateCaptures;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.StateCaptures.Commands.CreateStateCapture
{

    public class CreateStateCaptureCommandHandler : IRequestHandler<CreateStateCaptureCommand, StateCaptureDto>
    {
        private readonly IUnitOfWork _data;
        private readonly IStorageLocationResolver _storageLocationResolver;
        private readonly IRequestContext _requestContext;
        private readonly IMapper _mapper;
        private readonly ILogger<CreateStateCaptureCommandHandler> _logger;
        public CreateStateCaptureCommandHandler(
             IUnitOfWork data,
             IStorageLocationResolver storageLocationResolver,
             IRequestContext requestContext,
             IMapper mapper,
             ILogger<CreateStateCaptureCommandHandler> logger)
        {
            _data = data ?? throw new System.ArgumentNullException(nameof(data));
            _storageLocationResolver = storageLocationResolver ?? throw new System.ArgumentNullException(nameof(storageLocationResolver));
            _requestContext = requestContext ?? throw new ArgumentNullException(nameof(requestContext));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public async Task<StateCaptureDto> Handle(CreateStateCaptureCommand request, CancellationToken cancellationToken)
        {
            // The search is scoped to the agency from the request context, so the same serial
            // number and file name under another agency is not a match and yields a new capture.
            var specification = StateCaptureSpecification.New(_requestContext.AgencyId)
                .WithDeviceSerialNumber(request.DeviceSerialNumber)
                .WithFileName(request.FileName);

            var stateCapture = await _data.StateCaptures.SingleOrDefaultAsync(specification);

            return stateCapture == null
                ? await HandleNotFoundStateCaptureAsync(request)
                : await HandleFoundStateCaptureAsync(stateCapture);
        }

        private async Task<StateCaptureDto> HandleNotFoundStateCaptureAsync(CreateStateCaptureCommand request)
        {
            _logger.LogInformation("State capture not found");

            var stateCapture = _mapper.Map<StateCapture>(request);

            // The agency comes from the request context rather than from the command, and it is
            // set before the storage resolver runs, so the entity handed to the resolver already
            // carries the agency.
            stateCapture.AgencyId = _requestContext.AgencyId;
            stateCapture.FolderPath = await _storageLocationResolver.GetStorageLocationAsync(stateCapture);

            // The entity returned by CreateAsync replaces the mapped one, and the DTO is built
            // from it only after the commit.
            stateCapture = await _data.StateCaptures.CreateAsync(stateCapture);
            await _data.CommitAsync();

            return _mapper.Map<StateCaptureDto>(stateCapture);
        }

        private async Task<StateCaptureDto> HandleFoundStateCaptureAsync(StateCapture stateCapture)
        {
            _logger.LogInformation("State capture found - status: {Status}", stateCapture.Status);

            // Only a Failed capture is reset to Pending, which lets a failed capture be uploaded
            // again. Captures in any other status are returned unchanged.
            if (stateCapture.Status == StateCaptureStatus.Failed)
            {
                _logger.LogInformation("Resetting state capture status");

                stateCapture.Status = StateCaptureStatus.Pending;
                // Clearing Error keeps the reset capture from showing the earlier failure.
                stateCapture.Error = null;

                await _data.CommitAsync();
            }
            
            return _mapper.Map<StateCaptureDto>(stateCapture);
        }
    }
}
