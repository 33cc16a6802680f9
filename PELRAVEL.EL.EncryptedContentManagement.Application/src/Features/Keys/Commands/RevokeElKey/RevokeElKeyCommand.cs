/*
 * Empty request to retire the agency's active EL keys and replace them.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.Keys.Commands.RevokeElKey;

public class RevokeElKeyCommand : IRequest<Unit>
{
}
