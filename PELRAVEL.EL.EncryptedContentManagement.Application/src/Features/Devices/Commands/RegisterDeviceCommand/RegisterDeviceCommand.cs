/*
 * Carries the inputs for registering a device and expects a RegisterDeviceDto back. All six values
 * are set once through the constructor. The handler maps this command both to the outgoing
 * RegisterDeviceRequest and to the stored DeviceRegistration. It also copies ConfigVersion,
 * ConfigurationId, FirmwareVersion and FriendlyName onto an existing registration when it updates
 * one.
 */
using System;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.MediatR;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.Devices;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.Devices.Commands.RegisterDeviceCommand
{
    public class RegisterDeviceCommand : ICommand<RegisterDeviceDto>
    {
        public RegisterDeviceCommand(string serialNumber, string friendlyName, string configVersion, Guid? configurationId, string firmwareVersion, string deviceType)
        {
            SerialNumber = serialNumber;
            FriendlyName = friendlyName;
            ConfigVersion = configVersion;
            ConfigurationId = configurationId;
            FirmwareVersion = firmwareVersion;
            DeviceType = deviceType;
        }

        public string SerialNumber { get; private set; }

        public string FriendlyName { get; private set; }

        public string ConfigVersion { get; private set; }

        /// <summary>
        /// Nullable, and the validator does not check it, so a device can register without a
        /// configuration.
        /// </summary>
        public Guid? ConfigurationId { get; private set; }

        public string FirmwareVersion { get; private set; }

        public string DeviceType { get; private set; }
    }
}
