/*
 * AutoMapper profile that turns domain entities into outgoing request models for recording events,
 * streams, assets and state captures. Most members map by matching names, and the explicit rules
 * pull values stored under other names or on related entities.
 */
using AutoMapper;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Emapi;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Requests;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Assets;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.StateCaptures;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.AutoMapper.Profiles
{
    public class EntityToRequestProfile : Profile
    {
        public EntityToRequestProfile()
        {
            CreateMap<RecordingEvent, CreateRecordingEventRequest>()
                .ForMember(r => r.SerialNumber, opt => opt.MapFrom(e => e.DeviceSerialNumber));

            CreateMap<RecordingEventStream, RecordingEventRequestStream>();

            CreateMap<Asset, CreateAssetRequest>()
                .ForMember(r => r.RecordingEventId, opt => opt.MapFrom(e => e.RecordingEvent.ExternalReferenceId));

            CreateMap<Asset, CreateStreamAssetRequest>()
                .ForMember(r => r.RecordingEventId, opt => opt.MapFrom(e => e.Stream.RecordingEvent.ExternalReferenceId))
                .ForMember(r => r.StreamNumber, opt => opt.MapFrom(e => e.Stream.StreamNumber));

            CreateMap<StateCapture, CreateStateCaptureRequest>();

            CreateMap<StateCapture, UploadStateCaptureRequest>()
                .ForMember(r => r.StateCaptureId, opt => opt.MapFrom(e => e.ExternalReferenceId))
                .ForMember(r => r.UploadUrl, opt => opt.Ignore())
                .ForMember(r => r.Data, opt => opt.Ignore());
        }
    }
}
