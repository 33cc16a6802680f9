/*
 * AutoMapper profile that builds a firmware data DTO from an encrypted-firmware response. File
 * name, size and checksum are lifted from the nested EncryptedFirmware object. The two URLs come
 * from values the caller passes in the mapping context items, so each Map call must supply them.
 */
using AutoMapper;
using PELRAVEL.EL.EncryptedContentManagement.Application.Constants;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.Firmware;
using PELRAVEL.EL.FirmwareService.Domain.Responses.EncryptedFirmware;
using System;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.AutoMapper.Profiles
{
    public class FirmwareServiceResponseToDtoProfile : Profile
    {
        public FirmwareServiceResponseToDtoProfile()
        {
            CreateMap<CheckSum, CheckSumDto>();

            CreateMap<GetEncryptedFirmwareWithUrlsResponse, GetFirmwareDataDto>()
                .ForMember(r => r.FileName, opt => opt.MapFrom(f => f.EncryptedFirmware.FileName))
                .ForMember(r => r.FileSize, opt => opt.MapFrom(f => f.EncryptedFirmware.FileSize))
                .ForMember(r => r.CheckSum, opt => opt.MapFrom(f => f.EncryptedFirmware.CheckSum))
                .ForMember(r => r.GetEncryptedFirmwarePackageUrl,
                    opt => opt.MapFrom((src, dst, _, context) => context.Items[FirmwareDataProfile.FirmwareServiceUri]?.ToString() + FirmwareServicePaths.GetPackagePath((Guid)context.Items[FirmwareDataProfile.FirmwareIdKey])))
                .ForMember(r => r.GetEncryptedFirmwareKeyUrl,
                    opt => opt.MapFrom((src, dst, _, context) => FirmwareControllerPaths.GetKeyPath((Guid)context.Items[FirmwareDataProfile.FirmwareIdKey])));
        }
    }
}
