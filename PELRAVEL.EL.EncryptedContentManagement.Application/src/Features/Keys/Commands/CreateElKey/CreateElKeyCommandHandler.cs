/*
 * Returns the requesting agency's newest active EL public key, or creates the first key pair when
 * none exists. When a key exists, its public half is AES-decrypted from storage and returned with
 * its mapped metadata, and nothing is written. Otherwise a fresh RSA pair is generated and both
 * halves are AES-encrypted. The plain public key is then SHA-256 hashed into version 1 metadata,
 * and the new active record is saved and committed before the plain public key is returned.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Cryptography;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Keys;
using PELRAVEL.EL.Logger.Extensions;
using PELRAVEL.EL.Logger.Extensions.Enums;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.Keys.Commands.CreateElKey;

public class CreateElKeyCommandHandler : IRequestHandler<CreateElKeyCommand, ElPublicKeyDto>
{
    private readonly Interfaces.Data.IUnitOfWork _data;
    private readonly IEncryptor _encryptor;
    private readonly IDecryptor _decryptor;
    private readonly IHasher _hasher;
    private readonly global::AutoMapper.IMapper _mapper;
    private readonly IKeyGenerator _keyGenerator;
    private readonly Interfaces.Context.IRequestContext _requestContext;
    private readonly ILogger<CreateElKeyCommandHandler> _logger;

    public CreateElKeyCommandHandler(
        Interfaces.Data.IUnitOfWork data, 
        IEncryptor encryptor, 
        IDecryptor decryptor, 
        IHasher hasher, 
        global::AutoMapper.IMapper mapper, 
        IKeyGenerator keyGenerator, 
        Interfaces.Context.IRequestContext requestContext, 
        ILogger<CreateElKeyCommandHandler> logger)
    {
        _data = data;
        _encryptor = encryptor;
        _decryptor = decryptor;
        _hasher = hasher;
        _mapper = mapper;
        _keyGenerator = keyGenerator;
        _requestContext = requestContext;
        _logger = logger;
    }

    public async Task<ElPublicKeyDto> Handle(CreateElKeyCommand request, CancellationToken cancellationToken)
    {
        // The agency comes from the request context, not the command. Ordering by date descending
        // makes the most recent active key win when several are active.
        ElKey key = await _data.ElKeys.FirstOrDefaultAsync(new ElKeySpecification(ElKeyStatus.Active)
            .WithAgencyId(_requestContext.AgencyId)
            .WithOrderByDateDesc());

        if (key is not null)
        {
            string decryptedPublicKey = await _decryptor.DecryptWithAesAsync(key.EncryptedPublicKey);

            return new ElPublicKeyDto
            {
                PublicKey = decryptedPublicKey,
                Metadata = _mapper.Map<ElPublicKeyMetadataDto>(key.KeyMetadata)
            };
        }

        (string rsaPublicKey, string rsaPrivateKey) = await _keyGenerator.GenerateRsaKeyAsync();

        string encryptedRsaPublicKey = await _encryptor.EncryptWithAesAsync(rsaPublicKey);
        string encryptedRsaPrivateKey = await _encryptor.EncryptWithAesAsync(rsaPrivateKey);
        // The hash is taken over the plain public key, so it matches what callers receive rather
        // than the stored ciphertext.
        string hash = _hasher.GetSHA256Hash(rsaPublicKey);

        // A first key is version 1 with Force false; the revoke flow instead continues the version
        // count and sets Force true.
        KeyMetadata keyMetadata = new()
        {
            Date = DateTime.UtcNow,     
            Force = false,
            Hash = hash,
            Version = 1
        };

        await _data.ElKeys.CreateAsync(new ElKey
        {
            AgencyId = _requestContext.AgencyId,
            EncryptedPublicKey = encryptedRsaPublicKey,
            EncryptedPrivateKey = encryptedRsaPrivateKey,
            KeyMetadata = keyMetadata,
            Status = ElKeyStatus.Active
        });

        // Nothing is persisted until this commit; if it throws, the generated pair is neither
        // stored nor returned.
        await _data.CommitAsync();

        _logger.LogSecurityInformation($"New EL public key pair was generated for agency: {_requestContext.AgencyId}", RequestResults.Success);

        return new ElPublicKeyDto
        {
            PublicKey = rsaPublicKey,
            Metadata = _mapper.Map<ElPublicKeyMetadataDto>(keyMetadata)
        };
    }
}
