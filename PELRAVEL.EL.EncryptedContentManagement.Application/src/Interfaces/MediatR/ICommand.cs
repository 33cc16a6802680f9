using MediatR;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.MediatR
{
    /// <summary>
    /// A request that changes state; CommandLoggingBehaviour logs only these.
    /// </summary>
    public interface ICommand<out TResponse> : IRequest<TResponse>
    {
    }
}
