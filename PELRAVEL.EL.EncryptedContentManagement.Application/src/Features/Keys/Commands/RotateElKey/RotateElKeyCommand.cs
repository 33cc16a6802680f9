/*
 * Empty request to rotate the requesting agency's EL key.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.Keys.Commands.RotateElKey;

public class RotateElKeyCommand : IRequest<Unit>
{
}
