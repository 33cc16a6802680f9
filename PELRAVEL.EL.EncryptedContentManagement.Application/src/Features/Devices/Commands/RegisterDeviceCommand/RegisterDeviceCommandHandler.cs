/*
 * Registers a device by serial number, or refreshes an existing registration, and returns the
 * device id stored for it. Handle looks up the stored registration first. If there is none,
 * RegisterNewDevice calls the devices client, then saves a new row tied to the caller's agency. If
 * one exists and belongs to the same agency, UpdateRegisteredDevice re-registers it. This happens
 * only when the request's firmware is newer, the version comparison fails, or device-id rotation
 * is on for that agency. The nested FirmwareVersion type parses dotted version strings with an
 * optional suffix and orders them for that comparison.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using PELRAVEL.EL.EncryptedContentManagement.Application.Exceptions;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Clients;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Context;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Housekeeping;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.Devices;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Requests;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Devices;
using PELRAVEL.EL.Logger.Extensions;
using PELRAVEL.EL.Logger.Extensions.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.Devices.Commands.RegisterDeviceCommand
{
    public class RegisterDeviceCommandHandler : IRequestHandler<RegisterDeviceCommand, RegisterDeviceDto>
    {
        private readonly IDevicesClient _deviceClient;
        private readonly IRequestContext _requestContext;
        private readonly ILogger<RegisterDeviceCommandHandler> _logger;
        private readonly IUnitOfWork _data;
        private readonly IMapper _mapper;
        private readonly IFeatureManager _featureManager;

        public RegisterDeviceCommandHandler(IDevicesClient deviceClient, IRequestContext requestContext,
                                            ILogger<RegisterDeviceCommandHandler> logger, IUnitOfWork data, IMapper mapper, IFeatureManager featureManager)
        {
            _deviceClient = deviceClient ?? throw new ArgumentNullException(nameof(deviceClient));
            _requestContext = requestContext ?? throw new ArgumentNullException(nameof(requestContext));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _data = data ?? throw new ArgumentNullException(nameof(data));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
            _featureManager = featureManager ?? throw new ArgumentNullException(nameof(featureManager));
        }

        public async Task<RegisterDeviceDto> Handle(RegisterDeviceCommand command, CancellationToken cancellationToken)
        {
            // Puts the serial number into the logging context for every log entry written while
            // this request is handled; it is removed when the method returns.
            using var _ = _logger.SetDeviceSerialNumber(command.SerialNumber);

            var deviceRegistration = await _data.DeviceRegistrations.FirstOrDefaultAsync(DeviceRegistrationSpecification.FindBySerialNumber(command.SerialNumber));
            // Mapped up front because both the new-device and the update paths send the same
            // request to the devices client.
            var registerRequest = _mapper.Map<RegisterDeviceRequest>(command);

            if (deviceRegistration is not null)
            {
                // A serial number already registered under another agency is rejected with 403
                // before anything is changed.
                if (!deviceRegistration.AgencyId.Equals(_requestContext.AgencyId))
                {
                    throw new ApplicationSecurityException("AgencyId conflict!", HttpStatusCode.Forbidden);
                }

                // When neither condition holds, nothing is saved and the existing DeviceId is
                // returned. For example, stored "1.2.3" and requested "1.2.3" with rotation off
                // leaves the row as it is.
                if (ShouldBeUpdated(deviceRegistration.FirmwareVersion, registerRequest.FirmwareVersion) || _featureManager.IsDeviceIdRotationEnable(deviceRegistration.AgencyId))
                {
                    await UpdateRegisteredDevice(command, deviceRegistration, registerRequest);
                }
            }
            else
            {
                deviceRegistration = await RegisterNewDevice(command, registerRequest);
            }

            // On the update path this reads the DeviceId from the entity that
            // UpdateRegisteredDevice mutated. If the save failed after the fields were set, this
            // is still the new id from the client.
            return new RegisterDeviceDto { DeviceId = deviceRegistration.DeviceId };
        }

        private bool ShouldBeUpdated(string currentDbVersion, string requestFirmwareVersion)
        {
            try
            {
                // Throws if either string is null or has a part that is not plain digits. Example:
                // "1.2.3" < "1.2.10" compares 3 against 10 and returns true.
                return new FirmwareVersion(currentDbVersion) < new FirmwareVersion(requestFirmwareVersion);
            }
            catch
            {
                _logger.LogWarning("Comparing current firmware version from the DB: {currentDbVersion}" +
                    " with the latest one from the request: {requestFirmwareVersion} failed", currentDbVersion, requestFirmwareVersion);
                // A version that cannot be parsed counts as outdated, so the device is
                // re-registered rather than skipped.
                return true;
            }
        }

        private async Task<DeviceRegistration> RegisterNewDevice(RegisterDeviceCommand command, RegisterDeviceRequest registerRequest)
        {
            _logger.LogInformation("Creating new device registration - SerialNumber: {SerialNumber}",
                                   command.SerialNumber);
            try
            {
                // The remote registration comes first; the local row is written only after it
                // succeeds, so a client failure leaves no local record.
                var registerResponse = await _deviceClient.RegisterAsync(registerRequest, _requestContext.AgencyId);

                _logger.LogInformation("New device registration created - DeviceId: {DeviceId}",
                                       registerResponse.DeviceId);

                var deviceRegistration = _mapper.Map<DeviceRegistration>(command);
                // The id comes from the client response and the agency from the request context,
                // not from the command.
                deviceRegistration.DeviceId = registerResponse.DeviceId;
                deviceRegistration.AgencyId = _requestContext.AgencyId;

                await _data.DeviceRegistrations.CreateAsync(deviceRegistration);
                // Nothing is persisted until this commit.
                await _data.CommitAsync();

                return deviceRegistration;
            }
            catch (Exception exception)
            {
                using var logScope = _logger.BeginScope(new Dictionary<string, object>
                {
                    { "SerialNumber", command.SerialNumber },
                    { "ConfigurationId", command.ConfigurationId.ToString() },
                    { "ConfigVersion", command.ConfigVersion }
                });
                // Conflicts reported by the client are logged at information level, all other
                // failures as errors. Both are then rethrown to the caller.
                if (exception is DeviceRegistrationConflictException)
                {
                    _logger.LogSecurityInformation(
                        $"EMAPI registration failure - SerialNumber: {command.SerialNumber}, ConfigurationId: {command.ConfigurationId}, ConfigVersion: {command.ConfigVersion}",
                        RequestResults.Fail, exception: exception);
                }
                else
                {
                    _logger.LogSecurityError($"Creating new device registration failed - SerialNumber: {command.SerialNumber}, ConfigurationId: {command.ConfigurationId}, ConfigVersion: {command.ConfigVersion}", RequestResults.Fail, exception: exception);
                }
                throw;
            }
        }

        /// <summary>
        /// Unlike RegisterNewDevice, failures here are logged as a warning and swallowed, so Handle
        /// still returns a DeviceId.
        /// </summary>
        private async Task UpdateRegisteredDevice(RegisterDeviceCommand command, DeviceRegistration deviceRegistration, RegisterDeviceRequest registerRequest)
        {
            using var scope = _logger.BeginScope(new Dictionary<string, object>()
            {
                { nameof(DeviceRegistration.DeviceId), deviceRegistration.DeviceId }
            });
            _logger.LogInformation($"Updating existing device registration - DeviceId: {deviceRegistration.DeviceId}");

            try
            {
                // If this call throws, the entity is left untouched.
                var registerResponse = await _deviceClient.RegisterAsync(registerRequest, _requestContext.AgencyId);

                deviceRegistration.ConfigVersion = command.ConfigVersion;
                deviceRegistration.ConfigurationId = command.ConfigurationId;
                deviceRegistration.FirmwareVersion = command.FirmwareVersion;
                deviceRegistration.FriendlyName = command.FriendlyName;
                // The client may return a different id than the stored one. The stored DeviceId is
                // replaced with whatever the client returns. AgencyId is left as it was.
                deviceRegistration.DeviceId = registerResponse.DeviceId;

                await _data.DeviceRegistrations.UpdateAsync(deviceRegistration);
                await _data.CommitAsync();
            }
            catch (Exception exception)
            {
                _logger.LogSecurityWarning($"Updating existing device registration failed - DeviceId: {deviceRegistration.DeviceId}", RequestResults.Fail, exception: exception);
            }
        }

        /// <summary>
        /// Parsed version made of integer sections plus an optional suffix that starts with '-' or
        /// '+'. Equality, hashing and ordering all use the sections and then the suffix.
        /// </summary>
        private sealed class FirmwareVersion : IComparable, IComparable<FirmwareVersion>, IEquatable<FirmwareVersion>
        {
            private static readonly char VersionSeparator = '.';
            private static readonly char[] SuffixSeparators = new char[] { '-', '+' };

            public bool HasSuffix => !string.IsNullOrEmpty(Suffix);
            public string Suffix { get; private set; } = string.Empty;
            public int[] SectionsOfVersion { get; } = Array.Empty<int>();

            /// <summary>
            /// Throws if version is null, or if any section is empty or contains anything but
            /// digits, such as a sign or whitespace.
            /// </summary>
            public FirmwareVersion(string version)
            {
                var ver = version;
                // The suffix search starts at the last '.'. For "1.2.3-beta" the last '.' is at
                // index 3 and '-' at index 5, giving sections [1,2,3] and suffix "-beta". A string
                // with no '.' never has its suffix split off, so "5-rc" fails in int.Parse.
                var suffixSeparatorIndex = version.LastIndexOf(VersionSeparator);

                if (suffixSeparatorIndex > -1)
                {
                    var index = version.IndexOfAny(SuffixSeparators, suffixSeparatorIndex);
                    if (index > -1)
                    {
                        ver = version[..index];
                        var suffix = version[index..];
                        SetSuffix(suffix);
                    }
                }

                // NumberStyles.None accepts digits only, so "1. 2" or "1.-2" throws here.
                var ints = ver.Split(VersionSeparator)
                .Select(x => int.Parse(x, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture)).ToArray();

                SectionsOfVersion = ints;
            }

            /// <summary>
            /// The constructor always passes text that begins with the separator, so a stored
            /// suffix includes its leading '-' or '+'.
            /// </summary>
            private void SetSuffix(string suffix)
            {
                if (suffix.Length > 0)
                {
                    _ = suffix.First();

                    Suffix = suffix;
                }
            }

            public int CompareTo(object? obj)
            {
                if (obj == null)
                    return 1;

                // Throws InvalidCastException if obj is not a FirmwareVersion.
                return CompareTo((FirmwareVersion)obj);
            }
            public int CompareTo(FirmwareVersion? value)
            {
                // The == operator calls Equals, so this returns 0 for any value-equal version, not
                // only the same instance.
                if (value == this)
                    return 0;

                if (value is null)
                    return 1;

                // Sections are compared pairwise up to the shorter length; the first difference
                // decides. Example: 1.4 vs 1.10 returns 4.CompareTo(10) < 0.
                int i, last = Math.Min(value.SectionsOfVersion.Length, this.SectionsOfVersion.Length);

                for (i = 0; i < last; i++)
                {
                    var compare = this.SectionsOfVersion[i].CompareTo(value.SectionsOfVersion[i]);
                    if (compare != 0)
                        return compare;
                }

                // With a shared prefix, more sections sort higher: 1.2 < 1.2.0. If lengths match,
                // a version with a suffix sorts below one without: 1.2.3-beta < 1.2.3. Two
                // suffixes are compared as strings.
                var result = this.SectionsOfVersion.Length.CompareTo(value.SectionsOfVersion.Length);
                if (result != 0)
                    return result;
                else if (HasSuffix && value.HasSuffix)
                    return string.Compare(Suffix, value.Suffix, StringComparison.InvariantCulture);
                else if (HasSuffix)
                    return -1;
                else if (value.HasSuffix)
                    return 1;
                else
                    return 0;

            }

            public override bool Equals(object? obj) => Equals(obj as FirmwareVersion);

            /// <summary>
            /// Same sections in the same order and an identical suffix, compared exactly.
            /// </summary>
            public bool Equals(FirmwareVersion? obj) => (object?)obj == this || obj != null
                && Enumerable.SequenceEqual(SectionsOfVersion, obj.SectionsOfVersion)
                && Suffix.Equals(obj.Suffix, StringComparison.InvariantCulture);

            /// <summary>
            /// Equal versions produce the same string, so the hash agrees with Equals.
            /// </summary>
            public override int GetHashCode() => ToString().GetHashCode();

            public override string ToString()
            {
                // Seven-section versions are padded: the first four parts to 2 digits and the last
                // three to 3 digits. Example: [1,2,3,4,5,6,7] gives "01.02.03.04.005.006.007".
                if (SectionsOfVersion.Count() == 7)
                {
                    var builder = new System.Text.StringBuilder();
                    for (int i = 0; i < 4; i++)
                        builder.Append(SectionsOfVersion[i].ToString("D2")).Append('.');

                    for (int i = 4; i < 7; ++i)
                    {
                        builder.Append(SectionsOfVersion[i].ToString("D3"));
                        if (i < 6)
                            builder.Append('.');
                    }
                    builder.Append(Suffix);
                    return builder.ToString();
                }
                // Any other count is joined as-is, for example [1,2,3] with "-beta" gives
                // "1.2.3-beta".
                return string.Join("." , SectionsOfVersion) + Suffix;
            }

            public static bool operator ==(FirmwareVersion? v1, FirmwareVersion? v2)
            {
                if (v2 is null)
                    return v1 is null;

                // Falls back to Equals, so two separate instances parsed from the same string
                // compare equal.
                return (object)v2 == (object?)v1 || v2.Equals(v1);
            }
            public static bool operator !=(FirmwareVersion? v1, FirmwareVersion? v2)
            {
                return !(v1 == v2);
            }
            public static bool operator <(FirmwareVersion? v1, FirmwareVersion? v2)
            {
                // A null version is below any non-null one and not below another null.
                if (v1 is null)
                    return v2 is not null;

                return v1.CompareTo(v2) < 0;
            }
            public static bool operator <=(FirmwareVersion? v1, FirmwareVersion? v2)
            {
                if (v1 is null)
                    return true;

                return v1.CompareTo(v2) <= 0;
            }
            public static bool operator >(FirmwareVersion? v1, FirmwareVersion? v2)
            {
                // > and >= swap operands and reuse < and <=, so they share the same null rules.
                return v2 < v1;
            }
            public static bool operator >=(FirmwareVersion? v1, FirmwareVersion? v2)
            {
                return v2 <= v1;
            }
        }
    }
}
