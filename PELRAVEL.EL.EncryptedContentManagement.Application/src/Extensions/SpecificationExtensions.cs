/*
 * Chainable helpers that add eager-load includes and filter criteria to specifications for
 * recording events, assets and state captures. Each returns the result of WithInclude or
 * WithCriteria, so calls can be strung together, as in
 * spec.WithStatus(status).WithAgencyId(agencyId).
 */
using System;
using System.Linq.Expressions;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Assets;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.StateCaptures;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Extensions
{
    public static class SpecificationExtensions
    {
        public static Specification<RecordingEvent> IncludeFiles(this Specification<RecordingEvent> spec)
        {
            return spec.WithInclude(e => e.Files);
        }
        
        public static Specification<RecordingEvent> IncludeStreams(this Specification<RecordingEvent> spec)
        {
            // The dotted string path reaches through the Streams collection to the files of each
            // stream, a nested step the single lambda used for Files does not express.
            return spec.WithInclude("Streams.Files");
        }

        public static Specification<Asset> IncludeRecordingEvent(this Specification<Asset> spec)
        {
            // An asset can reach its recording event directly or through its stream, so both paths
            // are included.
            return spec.WithInclude(e => e.RecordingEvent)
                .WithInclude("Stream.RecordingEvent");
        }

        public static Specification<StateCapture> WithFileName(this Specification<StateCapture> spec, string fileName)
        {
            // Exact string equality; the captured value becomes part of the query expression.
            return spec.WithCriteria(e => e.FileName == fileName);
        }

        public static Specification<StateCapture> WithStatus(this Specification<StateCapture> spec, StateCaptureStatus stateCaptureStatus)
        {
            return spec.WithCriteria(e => e.Status == stateCaptureStatus);
        }

        public static Specification<StateCapture> WithDeviceSerialNumber(this Specification<StateCapture> spec, string serialNumber)
        {
            return spec.WithCriteria(e => e.DeviceSerialNumber == serialNumber);
        }

        public static Specification<StateCapture> WithAgencyId(this Specification<StateCapture> spec, Guid agencyId)
        {
            return spec.WithCriteria(e => e.AgencyId == agencyId);
        }
    }
}
