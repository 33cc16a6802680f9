using AutoMapper;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.Assets;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.Keys;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.RecordingEvents;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.StateCaptures;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Assets;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Keys;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.StateCaptures;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.AutoMapper.Profiles;

/// <summary>
/// Profile that contains mapping configurations between EncryptedContentManagement domain entities and DTOs.
/// </summary>
public class EntityToDtoProfile : Profile
{
    /// <summary>
    /// Creates a new an instance of <see cref="EntityToDtoProfile"/>
    /// </summary>
    public EntityToDtoProfile()
    {
        CreateMap<RecordingEvent, RecordingEventDto>();
        CreateMap<RecordingEventTag, RecordingEventTagDto>();
        CreateMap<RecordingEventStream, RecordingEventStreamDto>();
        CreateMap<Asset, AssetDto>();
        // Date is forced to UTC kind before formatting, so "K" always writes "Z". Hash is stored
        // as base64 text, and FromBase64String throws on text that isn't valid base64.
        CreateMap<KeyMetadata, ElPublicKeyMetadataDto>()
            .ForMember(c => c.Date, opt => opt.MapFrom(src => DateTime.SpecifyKind(src.Date, DateTimeKind.Utc).ToString("yyyy-MM-ddTHH:mm:ssK")))
            .ForMember(c => c.Hash, opt => opt.MapFrom(src => Convert.FromBase64String(src.Hash)));
        CreateMap<KeyMetadata, KeyMetadataDto>()
            .ForMember(c => c.Hash, opt => opt.MapFrom(src => Convert.FromBase64String(src.Hash)));
        // Each Hash element is cast to byte before encoding, so values outside 0–255 wrap.
        CreateMap<KeyMetadataDto, KeyMetadata>()
            .ForMember(c => c.Hash, opt => opt.MapFrom(src => Convert.ToBase64String(Array.ConvertAll(src.Hash, b => (byte)b))));
        // Files lists the event's own files first, followed by the files of each stream in stream
        // order.
        CreateMap<RecordingEvent, RecordingEventStatusDto>()
            .ForMember(dto => dto.Files, opt => opt.MapFrom(e => e.Files.Concat(e.Streams.SelectMany(s => s.Files))));
        // Complete passes through and Failed becomes an object holding the error detail. Every other
        // asset status is reported as Queued.
        CreateMap<Asset, AssetStatusDto>()
            .ForMember(dto => dto.Status, opt => opt.MapFrom(e => (e.AssetStatusType == AssetStatusType.Failed) ? new { e.Error } : Enum.ToObject(typeof(AssetStatusType), (e.AssetStatusType == AssetStatusType.Complete) ? e.AssetStatusType : AssetStatusType.Queued)));
        CreateMap<StateCapture, StateCaptureDto>();
        CreateMap<StateCaptureError, StateCaptureErrorDto>();
        // Any status other than Failed or Complete shows as Queued. A Failed status becomes an
        // object carrying only the error detail, so Status holds either that object or an enum
        // value.
        CreateMap<StateCapture, StateCaptureStatusDto>()
            .ForMember(dto => dto.Status, opt => opt.MapFrom(e => (e.Status == StateCaptureStatus.Failed) ? new { e.Error } : Enum.ToObject(typeof(StateCaptureStatus), (e.Status == StateCaptureStatus.Complete) ? e.Status : StateCaptureStatus.Queued)));
    }
}
