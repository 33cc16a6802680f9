using MediatR;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.MediatR
{
    /// <summary>
    /// A request that only reads; QueryLoggingBehaviour logs only these.
    /// </summary>
    public interface IQuery<out TResponse> : IRequest<TResponse>
    {
    }
}
