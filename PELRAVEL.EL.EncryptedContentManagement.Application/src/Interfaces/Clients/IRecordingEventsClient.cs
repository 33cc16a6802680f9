/*
 * Client for recording events and their assets: it creates events, assets and stream assets,
 * uploads their content as streams, completes assets and events, and queries their status. Eight
 * of the ten calls take the agency id explicitly; CreateRecordingEventAsync and the SAS-token
 * upload do not.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Requests;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Responses;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;
using System;
using System.IO;
using System.Threading.Tasks;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Clients
{
    public interface IRecordingEventsClient
    {
        Task<AssetStatusResponse> GetAssetStatusAsync(Guid recordingEventId, Guid assetId, Guid agencyId);
        Task<CreateAssetResponse> CreateAssetAsync(CreateAssetRequest createAsset, Guid agencyId);
        Task<CreateAssetResponse> CreateStreamAssetAsync(CreateStreamAssetRequest createAsset, Guid agencyId);
        Task<AssetStatusType> CompleteAssetAsync(Guid recordingEventId, Guid assetId, Guid agencyId);
        /// <summary>
        /// Returns a full response model, whereas CompleteAssetAsync returns only the asset's
        /// status type; isVmex is supplied on each call.
        /// </summary>
        Task<CompleteRecordingEventResponse> CompleteRecordingEventAsync(Guid recordingEventId, Guid agencyId, bool isVmex);
        Task<CreateRecordingEventResponse> CreateRecordingEventAsync(CreateRecordingEventRequest recordingEventRequest);
        /// <summary>
        /// This overload identifies the upload with a SAS token instead of the event and agency ids
        /// used by the other UploadAssetAsync.
        /// </summary>
        Task<UploadAssetResponse> UploadAssetAsync(Guid assetId, string sasToken, Stream stream);
        /// <summary>
        /// Looks the event up by its reid string rather than by a Guid.
        /// </summary>
        Task<RecordingEventStatusResponse> GetRecordingEventStatusAsync(string reid, Guid agencyId);
        Task<UploadAssetResponse> UploadAssetAsync(Guid recordingEventId, Guid assetId, Guid agencyId, Stream stream);
        /// <summary>
        /// Takes the same ids as the id-based UploadAssetAsync, plus a streamNumber.
        /// </summary>
        Task<UploadAssetResponse> UploadStreamAssetAsync(Guid recordingEventId, Guid assetId, Guid agencyId, int streamNumber, Stream stream);
    }
}
