namespace PELRAVEL.EL.EncryptedContentManagement.Application.Helpers
{
    /// <summary>
    /// Entry point of the background job that forwards an uploaded state capture.
    /// </summary>
    public interface IStateCapturesService
    {
        Task SendStateCaptureAsync(Guid agencyId, Guid stateCaptureId);
    }
}
