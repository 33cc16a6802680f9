namespace PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Context
{
    /// <summary>
    /// Simple accessor without to rely on Microsoft dependency and allow different implementations.
    /// </summary>
    public interface IRequestContextAccessor
    {
        /// <summary>
        /// The context for the current request.
        /// </summary>
        IRequestContext RequestContext { get; }
    }
}
