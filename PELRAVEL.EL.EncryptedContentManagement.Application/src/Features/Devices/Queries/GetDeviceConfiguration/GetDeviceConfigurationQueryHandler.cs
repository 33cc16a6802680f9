/*
 * Returns a device's configuration as a zip of encrypted files, or null when the configurations
 * client has no configuration. When device-id rotation is on for the caller's agency, the device
 * id is first replaced by the one stored against the serial number. The configuration XML and a
 * small JSON metadata document are both AES-encrypted with a freshly generated random key. That
 * key is RSA-encrypted with the device's stored public key, after the public key is itself
 * AES-decrypted. The three encrypted parts are packed into one zip stream, which the caller
 * receives.
 */
#nullable enable
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using PELRAVEL.EL.EncryptedContentManagement.Application.Exceptions;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Clients;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Context;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Cryptography;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.FileCompression;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Housekeeping;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Serialization;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Cryptography;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Requests;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Devices;
using MediatR;
using Microsoft.Extensions.Logging;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.Devices.Queries.GetDeviceConfiguration
{
    public class GetDeviceConfigurationQueryHandler : IRequestHandler<GetDeviceConfigurationQuery, Stream?>
    {
        private readonly IUnitOfWork _data;
        private readonly IConfigurationsClient _configurationsClient;
        private readonly IZipFactory _zipFactory;
        private readonly ISerializerFactory _serializerFactory;
        private readonly IRequestContext _requestContext;
        private readonly IEncryptor _encryptor;
        private readonly IDecryptor _decryptor;
        private readonly IRandomGenerator _randomGenerator;
        private readonly ILogger<GetDeviceConfigurationQueryHandler> _logger;
        private readonly IFeatureManager _featureManager;
        
        public GetDeviceConfigurationQueryHandler(
            IUnitOfWork data,
            IConfigurationsClient configurationsClient,
            IZipFactory zipFactory,
            ISerializerFactory serializerFactory,
            IRequestContext requestContext,
            IEncryptor encryptor,
            IDecryptor decryptor,
            IRandomGenerator randomGenerator,
            ILogger<GetDeviceConfigurationQueryHandler> logger, IFeatureManager featureManager
        )
        {
            _data = data ?? throw new ArgumentNullException(nameof(data));
            _configurationsClient = configurationsClient ?? throw new ArgumentNullException(nameof(configurationsClient));
            _zipFactory = zipFactory ?? throw new ArgumentNullException(nameof(zipFactory));
            _serializerFactory = serializerFactory ?? throw new ArgumentNullException(nameof(serializerFactory));
            _requestContext = requestContext ?? throw new ArgumentNullException(nameof(requestContext));
            _randomGenerator = randomGenerator ?? throw new ArgumentNullException(nameof(randomGenerator));
            _encryptor = encryptor ?? throw new ArgumentNullException(nameof(encryptor));
            _decryptor = decryptor ?? throw new ArgumentNullException(nameof(decryptor));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _featureManager = featureManager ?? throw new ArgumentNullException(nameof(featureManager));
        }

        public async Task<Stream?> Handle(GetDeviceConfigurationQuery request, CancellationToken cancellationToken)
        {
            _logger.LogInformation("Sending get device configuration request.");

            // With rotation on, the id the caller sent is replaced by the stored registration's
            // id. A serial number with no registration gives 404.
            if (_featureManager.IsDeviceIdRotationEnable(_requestContext.AgencyId))
            {
                var deviceRegistration = await _data.DeviceRegistrations.FirstOrDefaultAsync(DeviceRegistrationSpecification.FindBySerialNumber(request.DeviceSerialNumber))
                                    ?? throw new ApplicationSecurityException("DeviceRegistration not found for Device serial number: " + request.DeviceSerialNumber, HttpStatusCode.NotFound);
                request.DeviceId = deviceRegistration.DeviceId;
            }

            var getDeviceConfigRequest = new GetDeviceConfigurationRequest(request.DeviceId, _requestContext.AgencyId);

            var deviceConfiguration = await _configurationsClient.GetDeviceConfigurationAsync(getDeviceConfigRequest);

            // A missing configuration ends the request here with null, before any key lookup or
            // encryption.
            if (deviceConfiguration is null)
            {
                return null;
            }

            // Throws if the XML has no SystemConfig/ContentsRevision node, because the lookup
            // result is dereferenced without a check.
            var deviceConfigurationMetadata = await GetConfigurationMetadataJsonAsync(deviceConfiguration);


            _logger.LogInformation("Encrypting the device configuration.");

            // The key is found by serial number only; the device id appears only in the not-found
            // message.
            var spec = new DvrKeySpecification().WithDeviceSerialNumber(request.DeviceSerialNumber);
            var dvrKey = await _data.DvrKeys.FirstOrDefaultAsync(spec)
                         ?? throw new ApplicationSecurityException($"DvrPublicKey not found for a deviceID {request.DeviceId} and {request.DeviceSerialNumber}", HttpStatusCode.NotFound);

            // The public key is kept encrypted at rest and must be decrypted before it can be used
            // for RSA.
            var decryptedDvrPublicKey = await _decryptor.DecryptWithAesAsync(dvrKey.EncryptedPublicKey);

            // A new key is made for each request, so each zip is encrypted under its own key.
            var randomKey = _randomGenerator.GenerateBase64String();
            var encryptedRandomKey = await _encryptor.EncryptWithRsaAsync(decryptedDvrPublicKey, randomKey);

            // Both payloads use the same random key; only the RSA-wrapped copy of that key goes
            // into the zip.
            try
            {
                var encryptedDeviceConfig = await _encryptor.EncryptWithAesAsync(randomKey, deviceConfiguration.OuterXml);
                var encryptedDeviceConfigMetadata = await _encryptor.EncryptWithAesAsync(randomKey, deviceConfigurationMetadata);

                return await ZipTheFilesAsync(encryptedDeviceConfig, encryptedDeviceConfigMetadata, encryptedRandomKey);
            }
            finally
            {
                // The wrapped-key stream is disposed once zipping finishes or fails.
                // ZipTheFilesAsync must therefore have read it fully before returning.
                if (encryptedRandomKey is object)
                {
                    await encryptedRandomKey.DisposeAsync();
                }
            }
        }

        private async Task<Stream> ZipTheFilesAsync(string encryptedDeviceConfig, string encryptedMetadata, Stream encryptedRandomKey)
        {
            // Entries are disposed when this method returns, after CreateAsync has finished
            // writing them into the returned stream.
            using var deviceConfigZipEntry = new ZipEntry("config.xml.crypt", encryptedDeviceConfig);
            using var deviceConfigMetadataZipEntry = new ZipEntry("config_metadata.json.crypt", encryptedMetadata);
            using var randomKeyZipEntry = new ZipEntry("randPassword.crypt", encryptedRandomKey);

            return await _zipFactory.CreateAsync(deviceConfigZipEntry, deviceConfigMetadataZipEntry, randomKeyZipEntry);
        }

        #region Json serialization

        private Task<string> GetConfigurationMetadataJsonAsync(System.Xml.XmlDocument deviceConfigurationXml)
        {
            var serializer = _serializerFactory.Create("application/json");

            // InnerXml returns the node's inner markup as a string, so the revision is passed on
            // as text, not as a number.
            var contentRevision = deviceConfigurationXml.SelectSingleNode("SystemConfig/ContentsRevision")!.InnerXml;

            // Anonymous object with a single contentRevision property; the JSON shape is whatever
            // the serializer makes of it.
            var metadata = new {
                contentRevision
            };

            return serializer.SerializeAsync(metadata)!;
        }

        #endregion
    }
}
