/*
 * Validator for the EL key creation request; it declares no rules.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.Keys.Commands.CreateElKey;

public class CreateElKeyCommandValidator : AbstractValidator<CreateElKeyCommand>
{
    public CreateElKeyCommandValidator()
    {
    }
}
