/*
 * Empty request for the agency's current EL public key, created when missing.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.Keys.Commands.CreateElKey;

public class CreateElKeyCommand : ICommand<Models.Dtos.ElPublicKeyDto>
{
}
