/*
 * Retires every active EL key of the requesting agency and creates one replacement RSA pair whose
 * version follows the highest retired version. Each active key is marked obsolete with a UTC
 * revocation time and updated. A new pair is then generated, AES-encrypted, hashed and stored with
 * Force set, and all changes go through one commit at the end.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Cryptography;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Housekeeping;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Keys;
using PELRAVEL.EL.Logger.Extensions;
using PELRAVEL.EL.Logger.Extensions.Enums;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.Keys.Commands.RevokeElKey;

public class RevokeElKeyCommandHandler : IRequestHandler<RevokeElKeyCommand, Unit>
{
    private readonly Interfaces.Data.IUnitOfWork _data;
    private readonly IEncryptor _encryptor;
    private readonly IHasher _hasher;
    private readonly IKeyGenerator _keyGenerator;
    private readonly Interfaces.Context.IRequestContext _requestContext;
    private readonly ILogger<RevokeElKeyCommandHandler> _logger;

    public RevokeElKeyCommandHandler(
        Interfaces.Data.IUnitOfWork data, 
        IEncryptor encryptor, 
        IHasher hasher, 
        IKeyGenerator keyGenerator, 
        Interfaces.Context.IRequestContext requestContext, 
        ILogger<RevokeElKeyCommandHandler> logger)
    {
        _data = data;
        _encryptor = encryptor;
        _hasher = hasher;
        _keyGenerator = keyGenerator;
        _requestContext = requestContext;
        _logger = logger;
    }

    public async Task<Unit> Handle(RevokeElKeyCommand request, CancellationToken cancellationToken)
    {
        // Starts at 0 so that with no active keys the new key gets version 1 after the increment
        // below.
        long currentVersion = 0;

        IEnumerable<ElKey> keys = 
            await _data.ElKeys.GetAllAsync(new ElKeySpecification(ElKeyStatus.Active)
                .WithAgencyId(_requestContext.AgencyId));

        foreach (ElKey key in keys)
        {
            // Tracks the highest version among the active keys; for example, with versions 2 and 3
            // the replacement becomes version 4.
            if(key.KeyMetadata.Version > currentVersion)
            {
                currentVersion = key.KeyMetadata.Version;
            }

            key.Status = ElKeyStatus.Obsolete;
            // Each key gets its own UtcNow reading, so revocation times within one run can differ
            // slightly.
            key.RevocationDate = DateTime.UtcNow;

            await _data.ElKeys.UpdateAsync(key);
        }

        // New keys
        (string rsaPublicKey, string rsaPrivateKey) = await _keyGenerator.GenerateRsaKeyAsync();

        string encryptedRsaPublicKey = await _encryptor.EncryptWithAesAsync(rsaPublicKey);
        string encryptedRsaPrivateKey = await _encryptor.EncryptWithAesAsync(rsaPrivateKey);
        string hash = _hasher.GetSHA256Hash(rsaPublicKey);

        // Force is true here, unlike on first creation. Version uses pre-increment, so the stored
        // value is one above the highest retired version.
        KeyMetadata keyMetadata = new()
        {
            Date = DateTime.UtcNow,
            Force = true,
            Hash = hash,
            Version = ++currentVersion
        };

        await _data.ElKeys.CreateAsync(new ElKey
        {
            AgencyId = _requestContext.AgencyId,
            EncryptedPublicKey = encryptedRsaPublicKey,
            EncryptedPrivateKey = encryptedRsaPrivateKey,
            KeyMetadata = keyMetadata
        });
        
        // The updates and the create are committed in this one call, so retirement and replacement
        // are persisted together.
        await _data.CommitAsync();

        _logger.LogSecurityInformation($"EL public key pair was revoked for agency: {_requestContext.AgencyId}", RequestResults.Success);

        return Unit.Value;
    }
}
