/*
 * Gets an OAuth client-credentials access token from the identity service and caches it in memory
 * until shortly before it expires. GetToken returns the cached token; on a miss it posts the form
 * built by GetTokenRequest and stores the result through SetToken. Each instance owns its own
 * HttpClient and MemoryCache, so instances do not share cached tokens. ClearTokenCache drops the
 * entry, so the next GetToken fetches a new token.
 */
using PELRAVEL.EL.Logger.Internal.Settings;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Net.Http.Json;
using Microsoft.Extensions.Caching.Memory;

namespace PELRAVEL.EL.Logger.Http.Idm;

internal class IdmService : IIdmService
{
    /// <summary>
    /// Subtracted from the token lifetime so a cached token is replaced before it expires on the
    /// server.
    /// </summary>
    private const int ExpirationBufferInMinutes = 5;
    private const string TokenKey = "serviceToken";
    private static readonly KeyValuePair<string, string> GetCredentialsGrant = new("grant_type", "client_credentials");
    private readonly IMemoryCache _cache;
    private readonly PELRAVEL.EL.Logger.Internal.Settings.Idm _settings;
    private readonly HttpClient _client;

    public IdmService(PELRAVEL.EL.Logger.Internal.Settings.Idm settings)
    {
        _client = new HttpClient
        {
            BaseAddress = new Uri($"https://{settings.Url}")
        };
        _cache = new MemoryCache(new MemoryCacheOptions());
        _settings = settings;
    }

    public async Task<string?> GetToken()
    {
        _cache.TryGetValue(TokenKey, out string? token);

        if (string.IsNullOrEmpty(token))
        {
            var idmToken = await RequestForToken();
            SetToken(idmToken);

            token = idmToken.AccessToken;
        }

        return token;
    }

    private void SetToken(IdmTokenResponse idmToken)
    {
        // For example, an expires_in of 3600 seconds caches the token for 55 minutes, while 300 or
        // less gives zero or a negative span and skips caching.
        var expirationTime = TimeSpan.FromSeconds(idmToken.ExpiresIn)
            .Subtract(TimeSpan.FromMinutes(ExpirationBufferInMinutes));
        // A token that lives no longer than the buffer is not cached; the next post asks for one.
        if (expirationTime <= TimeSpan.Zero)
        {
            return;
        }

        _cache.Set(TokenKey, idmToken.AccessToken,
            new MemoryCacheEntryOptions
            {
                AbsoluteExpirationRelativeToNow = expirationTime,
                Priority = CacheItemPriority.NeverRemove
            });
    }

    private async Task<IdmTokenResponse> RequestForToken()
    {
        try
        {
            var tokenRequest = GetTokenRequest(GetCredentialsGrant);

            var response = await _client.SendAsync(tokenRequest);
            response.EnsureSuccessStatusCode();

            return await response.Content.ReadFromJsonAsync<IdmTokenResponse>();
        }
        catch (Exception ex)
        {
            // Failures are written to Serilog's internal SelfLog and rethrown, so GetToken passes
            // them on and caches nothing.
            Serilog.Debugging.SelfLog.WriteLine(ex.ToString());
            throw;
        }
    }

    private HttpRequestMessage GetTokenRequest(KeyValuePair<string, string> grantType)
    {
        var tokenRequestContent = new Dictionary<string, string>
        {
            { grantType.Key, grantType.Value },
            { "client_id", _settings.ClientId },
            { "client_secret", _settings.Secret },
            { "scope", "application_logging" }
        };

        return new HttpRequestMessage(HttpMethod.Post, "/as/token.oauth2")
        {
            Content = new FormUrlEncodedContent(tokenRequestContent)
        };
    }

    public void ClearTokenCache()
    {
        _cache.Remove(TokenKey);
    }
}
