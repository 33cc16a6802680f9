/*
 * Registers AutoMapper conversions from application DTOs to the Web API response models. Most maps
 * copy members with matching names, and a few add explicit rules that turn URL strings into Uri
 * objects or a version into text.
 */
using AutoMapper;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.Assets;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.Devices;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.Firmware;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.PublicStatus;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.RecordingEvents;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.StateCaptures;
using PELRAVEL.EL.EncryptedContentManagement.WebAPI.Models.Responses;

namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.AutoMapper.Profiles;

public class DtoToResponseProfile : Profile
{
    public DtoToResponseProfile()
    {
        CreateMap<RecordingEventDto, RecordingEventResponse>();

        CreateMap<RecordingEventStatusDto, RecordingEventStatusResponse>();

        CreateMap<RecordingEventTagDto, RecordingEventTagResponse>();

        CreateMap<RecordingEventStreamDto, RecordingEventStreamResponse>();

        CreateMap<AssetDto, AssetResponse>();

        // The same AssetDto feeds two responses, so a caller picks the shape it returns by the
        // destination type it asks the mapper for.
        CreateMap<AssetDto, AssetStatusResponse>();

        CreateMap<ElPublicKeyDto, KeyResponse>();

        CreateMap<RegisterDeviceDto, RegisterDeviceResponse>();

        CreateMap<StateCaptureDto, StateCaptureResponse>();

        // PackageDataUrl must be a relative path; an absolute or null string makes the Uri
        // constructor throw, and the map fails.
        CreateMap<DeviceLatestFirmwareDto, DeviceLatestFirmwareResponse>()
            .ForMember(d => d.PackageDataUrl, opt => opt.MapFrom(r => new Uri(r.PackageDataUrl, UriKind.Relative)));

        CreateMap<CheckSumDto, CheckSumResponse>();

        CreateMap<GetFirmwareDataDto, FirmwareDataResponse>()
            .ForMember(d => d.GetEncryptedFirmwarePackageUrl, opt => opt.MapFrom(r => new Uri(r.GetEncryptedFirmwarePackageUrl, uriKind: UriKind.Absolute)))
            .ForMember(d => d.GetEncryptedFirmwareKeyUrl, opt => opt.MapFrom(r => new Uri(r.GetEncryptedFirmwareKeyUrl, uriKind: UriKind.Relative)));

        CreateMap<PublicStatusDto, PublicStatusResponse>()
            .ForMember(d => d.Version, opt => opt.MapFrom<string>(r => r.Version.ToString()));
    }
}
