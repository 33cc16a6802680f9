/*
 * Client for state captures: create and upload each take a request model and return a
 * StateCaptureResponse, with no separate agency id.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Requests;
using System.Threading.Tasks;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Clients
{
    public interface IStateCapturesClient
    {
        Task<StateCaptureResponse> CreateAsync(CreateStateCaptureRequest request);
        Task<StateCaptureResponse> UploadAsync(UploadStateCaptureRequest request);
    }
}
