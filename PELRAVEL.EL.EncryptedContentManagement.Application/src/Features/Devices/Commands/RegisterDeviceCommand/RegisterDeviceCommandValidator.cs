/*
 * Rejects registration commands whose SerialNumber, FriendlyName, FirmwareVersion or DeviceType is
 * null or empty; ConfigVersion and ConfigurationId are not checked.
 */
using FluentValidation;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.Devices.Commands.RegisterDeviceCommand
{
    public class RegisterDeviceCommandValidator : AbstractValidator<RegisterDeviceCommand>
    {
        public RegisterDeviceCommandValidator()
        {
            RuleFor(x => x.SerialNumber).NotEmpty();
            RuleFor(x => x.FriendlyName).NotEmpty();
            RuleFor(x => x.FirmwareVersion).NotEmpty();
            RuleFor(x => x.DeviceType).NotEmpty();
        }
    }
}
