/*
 * Returns the decrypted private key of the active EL key for the agency in the current request
 * context. Results are cached per agency in a dictionary held by this instance, so repeated calls
 * on one instance query the repository and run AES decryption only once per agency.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Cryptography;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Factories;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Keys;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Context;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Factories;

public class ElKeyResolver : IElKeyResolver
{
    private readonly IDecryptor _decryptor;
    private readonly IElKeyRepository _repository;
    private readonly IRequestContext _requestContext;
    private readonly Dictionary<Guid, string?> _agencyPrivateKeyMappings;

    public ElKeyResolver(IDecryptor decryptor, IElKeyRepository repository, IRequestContext requestContext)
    {
        _decryptor = decryptor ?? throw new ArgumentNullException(nameof(decryptor));
        _repository = repository ?? throw new ArgumentNullException(nameof(repository));
        _requestContext = requestContext ?? throw new ArgumentNullException(nameof(requestContext));
        _agencyPrivateKeyMappings = new Dictionary<Guid, string?>();
    }

    public async Task<string?> GetPrivateKeyAsync()
    {
        // ContainsKey is used instead of a null check, so a null decrypted key is cached as well
        // and is not fetched again.
        if (_agencyPrivateKeyMappings.ContainsKey(_requestContext.AgencyId))
        {
            return _agencyPrivateKeyMappings[_requestContext.AgencyId];
        }

        var query = new ElKeySpecification(ElKeyStatus.Active)
            .WithAgencyId(_requestContext.AgencyId);
            
        // Only keys with Active status for this agency qualify, and the first match is used.
        var result = (await _repository.FirstAsync(query));

        var privateKey = await _decryptor.DecryptWithAesAsync(result.EncryptedPrivateKey);
        
        _agencyPrivateKeyMappings.Add(_requestContext.AgencyId, privateKey);

        return privateKey;
    }
}
