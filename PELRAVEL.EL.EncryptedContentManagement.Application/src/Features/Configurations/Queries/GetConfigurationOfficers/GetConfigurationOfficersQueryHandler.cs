/*
 * Builds an encrypted zip of the officer list for a device configuration. It fetches the officers
 * from the configurations client for the caller's agency and serializes both that response and the
 * query itself to JSON. It looks up the stored DVR key by device serial number, then encrypts both
 * payloads with a fresh random key, which is itself RSA-encrypted with the device's public key.
 * The zip holds the two encrypted payloads and the wrapped key.
 */
using System.IO;
using System.Net;
using MediatR;
using Microsoft.Extensions.Logging;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Cryptography;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Clients;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Context;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Cryptography;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Requests;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.FileCompression;
using PELRAVEL.EL.EncryptedContentManagement.Application.Exceptions;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Serialization;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Keys;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.Configurations.Queries.GetConfigurationOfficers;

public class GetConfigurationOfficersQueryHandler : IRequestHandler<GetConfigurationOfficersQuery, Stream>
{
    private readonly IUnitOfWork _data;
    private readonly IConfigurationsClient _configurationsClient;
    private readonly IZipFactory _zipFactory;
    private readonly ISerializerFactory _serializerFactory;
    private readonly IRequestContext _requestContext;
    private readonly IEncryptor _encryptor;
    private readonly IDecryptor _decryptor;
    private readonly IRandomGenerator _randomGenerator;
    private readonly ILogger<GetConfigurationOfficersQueryHandler> _logger;

    public GetConfigurationOfficersQueryHandler(
        IUnitOfWork data, 
        IConfigurationsClient configurationsClient,
        IZipFactory zipFactory,
        ISerializerFactory serializerFactory,
        IRequestContext requestContext,
        IEncryptor encryptor,
        IDecryptor decryptor,
        IRandomGenerator randomGenerator,
        ILogger<GetConfigurationOfficersQueryHandler> logger)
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
    }

    public async Task<Stream> Handle(GetConfigurationOfficersQuery request, CancellationToken cancellationToken)
    {
        // The scope tags every log entry written during this request with the configuration ID,
        // and it closes when Handle returns.
        using var _ = _logger.BeginScope(new Dictionary<string, object?>
        {
            ["DeviceConfigurationId"] = request.DeviceConfigurationId,
        });

        _logger.LogInformation("Sending get configuration officers request.");

        var getConfigurationOfficersRequest = new GetConfigurationOfficersRequest
        {
            ConfigurationId = request.DeviceConfigurationId,
            AgencyId = _requestContext.AgencyId.ToString()
        };
        var response = await _configurationsClient.GetConfigurationOfficersAsync(getConfigurationOfficersRequest);

        // With no response the handler returns null before any key lookup or encryption, so
        // callers must handle a null stream.
        if (response == null)
        {
            return null;
        }

        _logger.LogInformation("Encrypting configuration officers.");
        var jsonSerializer = _serializerFactory.Create("application/json");
        var configurationOfficersJson = await jsonSerializer.SerializeAsync(response);
        // The query object itself is serialized as the metadata payload.
        var configurationOfficersMetadataJson = await jsonSerializer.SerializeAsync(request);

        var dvrKey = await _data.DvrKeys.FirstOrDefaultAsync(
            new DvrKeySpecification().WithDeviceSerialNumber(request.DeviceSerialNumber));

        // A device with no stored key fails with 404 through ApplicationSecurityException; the
        // validator's ResourceAvailability rule set checks the same condition.
        if (dvrKey == null)
        {
            throw new ApplicationSecurityException(
                $"DvrPublicKey not found for {request.DeviceSerialNumber}",
                HttpStatusCode.NotFound);
        }

        // The public key is stored AES-encrypted by the one-argument overload, as DvrKeyFactory
        // writes it, so the matching one-argument overload decrypts it here.
        var dvrPublicKey = await _decryptor.DecryptWithAesAsync(dvrKey.EncryptedPublicKey);
        // Each call generates a new random key, so every zip is encrypted under its own key.
        var randomKey = _randomGenerator.GenerateBase64String();
        using var encryptedRandomKey = await _encryptor.EncryptWithRsaAsync(dvrPublicKey, randomKey);

        // Both payloads share the random key; whoever holds the device's private key recovers it
        // from randPassword.crypt, the same entry name DvrKeyFactory checks for, and can then
        // decrypt both files.
        var encryptedConfigOfficersJson = await _encryptor.EncryptWithAesAsync(randomKey, configurationOfficersJson);
        var encryptedConfigOfficersMetadataJson = await _encryptor.EncryptWithAesAsync(randomKey, configurationOfficersMetadataJson);

        using var configOfficersZipEntry =
            new ZipEntry("officerList.json.crypt", encryptedConfigOfficersJson);
        using var configOfficersMetadataZipEntry =
            new ZipEntry("officerList_metadata.json.crypt", encryptedConfigOfficersMetadataJson);
        using var randomKeyZipEntry =
            new ZipEntry("randPassword.crypt", encryptedRandomKey);

        // Awaiting here keeps the using-declared entries and the encrypted key alive until the zip
        // is built; they are disposed only after it completes.
        return await _zipFactory.CreateAsync(configOfficersZipEntry, configOfficersMetadataZipEntry, randomKeyZipEntry);
    }
}
