/*
 * Rotates the EL RSA key pairs of each agency whose feature flag is on. ProcessAsync loads all
 * keys, or only one agency's keys when an id is given, and groups them by agency. For each group
 * it creates a new key when the newest one is older than the configured interval. It then marks
 * the keys beyond the active count obsolete and commits. CreateELKeyAsync and
 * SetObsoleteStatusAsync only stage changes through the unit of work, and nothing is saved until
 * ProcessAsync commits for that agency.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Cryptography;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Keys;
using PELRAVEL.EL.Logger.Extensions;
using PELRAVEL.EL.Logger.Extensions.Enums;
using SyriRio.FeatureToggle;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Housekeeping;

public class ElKeyRotationManager : IElKeyRotationManager
{
    private readonly IUnitOfWork _data;
    private readonly KeyRotationConfiguration _config;
    private readonly IFeatureFlagClient _featureFlagClient;
    private readonly IKeyGenerator _keyGenerator;
    private readonly IEncryptor _encryptor;
    private readonly IHasher _hasher;
    private readonly ILogger<ElKeyRotationManager> _logger;

    public ElKeyRotationManager(IUnitOfWork data, KeyRotationConfiguration config,
        IFeatureFlagClient featureFlagClient, IKeyGenerator keyGenerator,
        IEncryptor encryptor, IHasher hasher, ILogger<ElKeyRotationManager> logger)
    {
        _data = data;
        _config = config;
        _featureFlagClient = featureFlagClient;
        _keyGenerator = keyGenerator;
        _encryptor = encryptor;
        _hasher = hasher;
        _logger = logger;
    }

    public async Task ProcessAsync(Guid? agencyId = null)
    {
        _logger.LogInformation("Starting EL key rotation process...");

        var specification = new ElKeySpecification();

        if (agencyId.HasValue)
            specification = specification.WithAgencyId(agencyId.Value);

        var keys = await _data.ElKeys.GetAllAsync(specification);

        // GroupBy yields only non-empty groups, so each agency has at least one key and currentKey
        // below is never null.
        var groupedElKeys = keys.GroupBy(x => x.AgencyId);

        foreach (var agencyKeys in groupedElKeys)
        {
            // Each agency is processed and committed separately, so a failure for one agency is
            // rolled back and logged, and the loop moves on to the next.
            try
            {
                // The flag is checked per agency, so rotation can be on for some agencies and off
                // for others.
                if (_featureFlagClient.IsFeatureEnabled("m500-usb-offload-key-rotation", agencyKeys.Key))
                {
                    using var _ = _logger.SetAgencyId(agencyKeys.Key.ToString());

                    // Keys are ordered newest first, so the Skip in SetObsoleteStatusAsync counts
                    // from the newest key.
                    var orderedKeys = agencyKeys.OrderByDescending(x => x.KeyMetadata.Date);
                    var currentKey = orderedKeys.FirstOrDefault();
                    var keyRotationPeriod = _config.IntervalToKeep;
                    var currentDateTime = DateTime.UtcNow;
                    // This is the cutoff date. With an IntervalToKeep of 30 days and today being
                    // day 100, a newest key dated before day 70 triggers rotation.
                    var specifiedKeyRotationPeriod = currentDateTime.Subtract(keyRotationPeriod);

                    if (currentKey?.KeyMetadata.Date < specifiedKeyRotationPeriod)
                    {
                        _logger.LogInformation("El key rotation for tenant: {agencyId}.", currentKey.AgencyId);
                        await CreateELKeyAsync(currentKey);
                        // The new key is not in orderedKeys but takes one active slot, hence
                        // ActiveKeyCount - 1. With ActiveKeyCount 3 and five existing keys, the
                        // newest two stay active and three become obsolete, leaving three active
                        // keys counting the new one.
                        await SetObsoleteStatusAsync(orderedKeys, _config.ActiveKeyCount - 1);
                    }
                    else
                    {
                        // Without rotation, the newest ActiveKeyCount keys stay active and the
                        // rest become obsolete; with a count of 3 and five keys, two are made
                        // obsolete.
                        await SetObsoleteStatusAsync(orderedKeys, _config.ActiveKeyCount);
                    }
                    await _data.CommitAsync();

                    // This entry is written after every successful commit for an enabled agency,
                    // whether or not a new key was created.
                    _logger.LogSecurityInformation($"EL public key pair was rotated for agency: {currentKey?.AgencyId}", RequestResults.Success, "N/A");
                }
                else
                {
                    _logger.LogInformation("Key rotation feature is turned off");
                }
            }
            catch (Exception ex)
            {
                _data.Rollback();
                _logger.LogError(ex, "Unexpected error occurred while El key rotation process for tenant: {agencyId}.", agencyKeys.Key);
            }
        }

        _logger.LogInformation("El key rotation process finished.");
    }
    //Generate new EL keys and save them in keys table
    private async Task CreateELKeyAsync(ElKey currentKey)
    {
        _logger.LogInformation($"Creating a new EL key for tenant: {currentKey.AgencyId}.");
        (string rsaPublicKey, string rsaPrivateKey) = await _keyGenerator.GenerateRsaKeyAsync();
        // Both halves of the new pair are stored only in AES-encrypted form.
        var encryptedRsaPublicKey = await _encryptor.EncryptWithAesAsync(rsaPublicKey);
        var encryptedRsaPrivateKey = await _encryptor.EncryptWithAesAsync(rsaPrivateKey);
        // The SHA-256 hash is taken over the plaintext public key, not its encrypted form.
        var hashKey = _hasher.GetSHA256Hash(rsaPublicKey);

        // The version continues from the current key's version, so it rises by one with each
        // rotation of an agency.
        var keyMetadata = new KeyMetadata
        {
            Date = DateTime.UtcNow,
            Force = false,
            Hash = hashKey,
            Version = currentKey.KeyMetadata.Version + 1
        };

        // The new key is created Active and only staged here; ProcessAsync commits it together
        // with the status changes.
        await _data.ElKeys.CreateAsync(new ElKey()
        {
            AgencyId = currentKey.AgencyId,
            EncryptedPublicKey = encryptedRsaPublicKey,
            EncryptedPrivateKey = encryptedRsaPrivateKey,
            KeyMetadata = keyMetadata,
            Status = Domain.Enums.ElKeyStatus.Active,
        });
    }

    //Set old EL keys on Obsolete status, where activeKeyCount is the index of the first obsolete key
    private async Task SetObsoleteStatusAsync(IEnumerable<ElKey> keys, int activeKeyCount)
    {
        // The skip count is the number of keys kept active. When ActiveKeyCount is 1 and the
        // agency rotates, it is 0, so every existing key becomes obsolete.
        if (keys.Count() > activeKeyCount)
        {
            var obsoleteELKeys = keys.Skip(activeKeyCount);
            foreach (var key in obsoleteELKeys)
            {
                key.Status = Domain.Enums.ElKeyStatus.Obsolete;
                key.RevocationDate = DateTime.UtcNow;
                await _data.ElKeys.UpdateAsync(key);
            }
        }
    }
}
