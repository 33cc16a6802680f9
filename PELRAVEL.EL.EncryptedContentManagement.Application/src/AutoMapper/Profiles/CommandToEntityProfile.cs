/*
 * Registers AutoMapper maps from the state-capture and device-registration commands to their
 * domain entities, with no member configured explicitly, so AutoMapper's default matching of
 * members by name decides what is copied.
 */
using AutoMapper;
using PELRAVEL.EL.EncryptedContentManagement.Application.Features.StateCaptures.Commands.CreateStateCapture;
using PELRAVEL.EL.EncryptedContentManagement.Application.Features.Devices.Commands.RegisterDeviceCommand;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.StateCaptures;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Devices;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.AutoMapper.Profiles;

public class CommandToEntityProfile : Profile
{
    public CommandToEntityProfile() {
        CreateMap<CreateStateCaptureCommand, StateCapture>();
        CreateMap<RegisterDeviceCommand, DeviceRegistration>();
    }
}
