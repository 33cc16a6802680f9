/*
 * Validator for the EL key revocation request; it declares no rules.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.Keys.Commands.RevokeElKey;

public class RevokeElKeyCommandValidator : AbstractValidator<RevokeElKeyCommand>
{
    public RevokeElKeyCommandValidator()
    {
    }
}
