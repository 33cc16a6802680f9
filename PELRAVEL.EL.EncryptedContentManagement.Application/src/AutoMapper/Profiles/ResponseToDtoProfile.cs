/*
 * AutoMapper profile that converts response models into the DTOs handed to callers. It covers
 * recording event status with the status of each asset, and a device's latest firmware. A firmware
 * response becomes a package-data URL built from its firmware id.
 */
using AutoMapper;
using PELRAVEL.EL.EncryptedContentManagement.Application.Constants;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.Assets;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.Devices;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.RecordingEvents;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Responses;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.AutoMapper.Profiles
{
    public class ResponseToDtoProfile : Profile
    {
        public ResponseToDtoProfile()
        {
            CreateMap<RecordingEventStatusResponse, RecordingEventStatusDto>()
                .ForMember(dto => dto.Files, opt => opt.MapFrom(r => r.AssetStatuses))
                .ForMember(dto => dto.Status, opt => opt.MapFrom(r => r.Status));

            // Any status other than Complete is reported as Unknown, so intermediate states never
            // reach the caller.
            CreateMap<AssetStatusResponse, AssetStatusDto>()
                .ForMember(dto => dto.Status, opt => opt.MapFrom(r => (r.Status == AssetStatusType.Complete ? r.Status : AssetStatusType.Unknown)));

            CreateMap<GetDeviceFirmwareResponse, DeviceLatestFirmwareDto>()
                .ForMember(r => r.PackageDataUrl, opt => opt.MapFrom(f => FirmwareControllerPaths.GetPackageDataPath(f.FirmwareId)));
        }
    }
}
