/*
 * Turns a zip stream into a DvrKey record. CreateAsync opens the zip and reads the public key PEM,
 * which is either plain or encrypted under a random key that is first decrypted using keyHash. It
 * then reads the JSON metadata, checks the key's SHA-256 hash against the hash stored in that
 * metadata, re-encrypts the key with AES and maps the metadata onto the record.
 */
using AutoMapper;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Cryptography;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Factories;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.FileCompression;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Serialization;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.Keys;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Keys;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Factories;

public class DvrKeyFactory : IDvrKeyFactory
{
    private readonly IMapper _mapper;
    private readonly IHasher _hasher;
    private readonly IEncryptor _encryptor;
    private readonly IDecryptor _decryptor;
    private readonly IZipReaderFactory _zipReaderFactory;
    private readonly IDeserializerFactory _deserializerFactory;
    private readonly IRandomKeyDecryptor _randomKeyDecryptor;

    public DvrKeyFactory(
        IMapper mapper,
        IHasher hasher,
        IEncryptor encryptor,
        IDecryptor decryptor,
        IZipReaderFactory zipReaderFactory,
        IDeserializerFactory deserializerFactory,
        IRandomKeyDecryptor randomKeyDecryptor)
    {
        _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        _hasher = hasher ?? throw new ArgumentNullException(nameof(hasher));
        _encryptor = encryptor ?? throw new ArgumentNullException(nameof(encryptor));
        _decryptor = decryptor ?? throw new ArgumentNullException(nameof(decryptor));
        _zipReaderFactory = zipReaderFactory ?? throw new ArgumentNullException(nameof(zipReaderFactory));
        _deserializerFactory = deserializerFactory ?? throw new ArgumentNullException(nameof(deserializerFactory));
        _randomKeyDecryptor = randomKeyDecryptor ?? throw new ArgumentNullException(nameof(randomKeyDecryptor));
    }

    /// <summary>
    /// The zip reader is disposed when this method returns, so every entry must be read before
    /// then.
    /// </summary>
    public async Task<DvrKey> CreateAsync(string deviceId, string serialNumber, Stream data, string keyHash)
    {
        using var zipReader = _zipReaderFactory.CreateZipReader(data);

        var dvrPublicKeyData = await GetDvrPublicKeyDataAsync(zipReader, keyHash);
        var dvrPublicKeyMetadataDto = await GetDvrPublicKeyMetadataAsync(zipReader);

        // Runs before encryption, so a key whose hash does not match is never returned; a mismatch
        // surfaces as ArgumentException.
        ValidateKeyHash(dvrPublicKeyData, dvrPublicKeyMetadataDto);

        // The one-argument overload receives no key here; the result becomes EncryptedPublicKey.
        var encryptedPublicKey = await _encryptor.EncryptWithAesAsync(dvrPublicKeyData);
        var keyMetadata = _mapper.Map<KeyMetadata>(dvrPublicKeyMetadataDto);

        return new DvrKey
        {
            DeviceId = deviceId,
            DeviceSerialNumber = serialNumber,
            EncryptedPublicKey = encryptedPublicKey,
            KeyMetadata = keyMetadata
        };
    }

    private void ValidateKeyHash(string dvrPublicKeyData, KeyMetadataDto dvrPublicKeyMetadataDto)
    {
        var hash = _hasher.GetSHA256Hash(dvrPublicKeyData);
        // The metadata hash is a numeric array that is cast element by element to bytes and
        // Base64-encoded, so [1, 2, 3] becomes "AQID". The comparison is a plain string match, so
        // GetSHA256Hash must return Base64 of the same digest for a valid key to pass.
        var keyHash = Convert.ToBase64String(Array.ConvertAll(dvrPublicKeyMetadataDto.Hash, x => (byte)x));
        if (keyHash != hash)
        {
            throw new ArgumentException("DVR Public key hash missmatch.");
        }
    }

    private async Task<KeyMetadataDto> GetDvrPublicKeyMetadataAsync(IZipReader zipReader)
    {
        var unzippedFile = await zipReader.Unzip("icvPublicKey.json");
        var keyMetadataJson = unzippedFile.GetStringData();
        var deserializer = _deserializerFactory.Create("application/json");
        return await deserializer.DeserializeAsync<KeyMetadataDto>(keyMetadataJson);
    }

    private async Task<string> GetDvrPublicKeyDataAsync(IZipReader zipReader, string keyHash)
    {
        // The presence of this entry selects the encrypted layout; without it the plain
        // "icvPublicKey.pem" entry is read instead.
        if (await zipReader.Exists("randPassword.crypt"))
        {
            var unzippedKeyFile = await zipReader.Unzip("randPassword.crypt");
            using var encryptedRandomKey = unzippedKeyFile.GetData();
            // keyHash is used only on this path, to unwrap the random key that then AES-decrypts
            // the PEM text.
            var randomKey = await _randomKeyDecryptor.DecryptAsync(encryptedRandomKey, keyHash);
            var icvPublicKeyEncrypted = (await zipReader.Unzip("icvPublicKey.pem.crypt")).GetStringData();

            return await _decryptor.DecryptWithAesAsync(randomKey, icvPublicKeyEncrypted);
        }

        var unzippedFile = await zipReader.Unzip("icvPublicKey.pem");
        return unzippedFile.GetStringData();
    }
}
