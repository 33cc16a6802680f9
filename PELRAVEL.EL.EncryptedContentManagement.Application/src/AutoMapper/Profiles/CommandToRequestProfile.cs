/*
 * Defines how AutoMapper turns a device-registration command into the request model.
 */
using AutoMapper;
using PELRAVEL.EL.EncryptedContentManagement.Application.Features.Devices.Commands.RegisterDeviceCommand;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Requests;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.AutoMapper.Profiles;

public class CommandToRequestProfile : Profile
{
    public CommandToRequestProfile()
    {
        // The names differ, so name matching alone would not fill DeviceConfigurationId; it is
        // copied from the command's ConfigurationId instead.
        CreateMap<RegisterDeviceCommand, RegisterDeviceRequest>()
            .ForMember(r => r.DeviceConfigurationId, opt => opt.MapFrom(e => e.ConfigurationId));
    }
}
