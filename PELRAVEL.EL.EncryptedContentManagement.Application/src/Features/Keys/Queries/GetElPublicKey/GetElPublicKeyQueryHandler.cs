/*
 * Packages the agency's current EL public key for a registered device as a zip stream. The device
 * is looked up by serial number and must belong to the agency named in the query. The stored EL
 * public key is AES-decrypted and re-encrypted under a fresh random password. That password is
 * then RSA-encrypted with the device's own decrypted public key, so only the holder of the
 * matching private key can recover it. The zip holds the encrypted key, the encrypted password and
 * the key metadata as JSON.
 */
using System.Net;

using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Cryptography;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Devices;

using PELRAVEL.EL.EncryptedContentManagement.Application.Exceptions;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Cryptography;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.FileCompression;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Serialization;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Keys;
using PELRAVEL.EL.Logger.Extensions;
using PELRAVEL.EL.Logger.Extensions.Enums;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.Keys.Queries.GetElPublicKey;

public class GetElPublicKeyQueryHandler : IRequestHandler<GetElPublicKeyQuery, Stream>
{
    private readonly Interfaces.Data.IUnitOfWork _data;
    private readonly IZipFactory _zipFactory;
    private readonly Interfaces.Context.IRequestContext _requestContext;
    private readonly IEncryptor _encryptor;
    private readonly IDecryptor _decryptor;
    private readonly global::AutoMapper.IMapper _mapper;
    private readonly ISerializerFactory _serializerFactory;
    private readonly IRandomGenerator _randomGenerator;
    private readonly ILogger<GetElPublicKeyQueryHandler> _logger;

    public GetElPublicKeyQueryHandler(
        Interfaces.Data.IUnitOfWork data, 
        IZipFactory zipFactory,
        Interfaces.Context.IRequestContext requestContext,
        IEncryptor encryptor,
        IDecryptor decryptor, 
        global::AutoMapper.IMapper mapper,
        ISerializerFactory serializerFactory,
        IRandomGenerator randomGenerator,
        ILogger<GetElPublicKeyQueryHandler> logger)
    {
        _data = data ?? throw new ArgumentNullException(nameof(data));
        _zipFactory = zipFactory ?? throw new ArgumentNullException(nameof(zipFactory));
        _requestContext = requestContext ?? throw new ArgumentNullException(nameof(requestContext));
        _randomGenerator = randomGenerator ?? throw new ArgumentNullException(nameof(randomGenerator));
        _encryptor = encryptor ?? throw new ArgumentNullException(nameof(encryptor));
        _decryptor = decryptor ?? throw new ArgumentNullException(nameof(decryptor));
        _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        _serializerFactory = serializerFactory ?? throw new ArgumentNullException(nameof(serializerFactory));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public async Task<Stream> Handle(GetElPublicKeyQuery request, CancellationToken cancellationToken)
    {
        DeviceRegistration deviceRegistration = await _data.DeviceRegistrations.FirstOrDefaultAsync(DeviceRegistrationSpecification.FindBySerialNumber(request.DeviceSerialNumber));
        // An unknown serial number ends the request with a NotFound security exception before any
        // key is read.
        if (deviceRegistration is null)
        {
            throw new ApplicationSecurityException($"Device { request.DeviceSerialNumber } not found!", HttpStatusCode.NotFound);
        }

        // Guid.Parse throws FormatException when AgencyId is not a valid GUID string. A device
        // registered to a different agency gets Forbidden.
        if (!deviceRegistration.AgencyId.Equals(Guid.Parse(request.AgencyId)))
        {
            throw new ApplicationSecurityException("AgencyId conflict!", HttpStatusCode.Forbidden);
        }

        // This lookup uses the agency from the request context and takes the newest active key by
        // date.
        ElKey elKey = await _data.ElKeys.FirstOrDefaultAsync(new ElKeySpecification(Domain.Enums.ElKeyStatus.Active)
            .WithAgencyId(_requestContext.AgencyId)
            .WithOrderByDateDesc());

        _logger.LogInformation("Decrypting encrypted Public Key.");
        string decryptedElPublicKey = await _decryptor.DecryptWithAesAsync(elKey.EncryptedPublicKey);

        _logger.LogInformation("Encrypting EL Public Key with password.");
        // A new password is made per call, so the encrypted key differs between responses even for
        // the same EL key.
        string randomPassword = _randomGenerator.GenerateBase64String();
        string encryptedElPublicKey = await _encryptor.EncryptWithAesAsync(randomPassword, decryptedElPublicKey);

        // The device's DVR public key is also stored AES-encrypted and must be decrypted before it
        // can serve as the RSA encryption key.
        DvrKey dvrKey = await _data.DvrKeys.FirstAsync(new DvrKeySpecification()
            .WithDeviceSerialNumber(request.DeviceSerialNumber));
        string decryptedDvrPublicKey = await _decryptor.DecryptWithAesAsync(dvrKey.EncryptedPublicKey);

        _logger.LogInformation("Encrypting password.");
        // await using disposes this stream when the method exits, after the zip has been built
        // from it.
        await using Stream encryptedRandomPassword = await _encryptor.EncryptWithRsaAsync(decryptedDvrPublicKey,randomPassword);

        ElPublicKeyMetadataDto elPublicKeyMetadataDto = _mapper.Map<ElPublicKeyMetadataDto>(elKey.KeyMetadata);
        // The metadata is mapped to its DTO and serialized as JSON for the elPublicKey.json entry.
        string elPublicKeyJson = await _serializerFactory.Create("application/json").SerializeAsync(elPublicKeyMetadataDto);

        using ZipEntry encryptedElPublicKeyZipEntry = new("elPublicKey.pem.crypt", encryptedElPublicKey);
        using ZipEntry encryptedRandomPasswordZipEntry = new("randPassword.crypt", encryptedRandomPassword);
        using ZipEntry elPublicKeyJsonZipEntry = new("elPublicKey.json", elPublicKeyJson);
        // The returned stream is built here, before the three entries and the password stream are
        // disposed at method exit.
        Stream result = await _zipFactory.CreateAsync(encryptedElPublicKeyZipEntry, encryptedRandomPasswordZipEntry, elPublicKeyJsonZipEntry);

        // Logged as a security event only after the zip is built, so a request that throws earlier
        // leaves no success entry here.
        _logger.LogSecurityInformation($"Use of EL Public Key by device {request.DeviceSerialNumber}", RequestResults.Success);
        return result;
    }
}
