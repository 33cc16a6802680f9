/*
 * Status summary of a recording event: its reid, status and per-file status entries.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.Assets;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;

namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.Models.Responses
{
    public class RecordingEventStatusResponse
    {
        /// <summary>
        /// Files starts as an empty list, so a response with no files holds [] rather than null.
        /// </summary>
        public RecordingEventStatusResponse()
        {
            Files = new List<AssetStatusDto>();
        }

        public string Reid { get; set; }
        public RecordingEventStatus Status { get; set; }
        public List<AssetStatusDto> Files { get; set; }
    }
}
