/*
 * Registers the single AutoMapper conversion from the state capture creation request to its
 * command, copying members with matching names.
 */
using AutoMapper;
using PELRAVEL.EL.EncryptedContentManagement.Application.Features.StateCaptures.Commands.CreateStateCapture;
using PELRAVEL.EL.EncryptedContentManagement.WebAPI.Models.Requests;

namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.AutoMapper.Profiles;

public class RequestToCommandProfile : Profile
{
    public RequestToCommandProfile()
    {
        CreateMap<CreateStateCaptureRequest, CreateStateCaptureCommand>();
    }
}
