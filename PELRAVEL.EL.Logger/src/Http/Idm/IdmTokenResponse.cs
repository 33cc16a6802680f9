/*
 * Holds the token endpoint's JSON reply. ExpiresIn is in seconds and stays 0 when absent, which
 * SetToken treats as not cacheable.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace PELRAVEL.EL.Logger.Http.Idm;

internal class IdmTokenResponse
{
    [Required]
    [JsonPropertyName("access_token")]
    public string AccessToken { get; set; }

    [JsonPropertyName("token_type")]
    public string TokenType { get; set; }

    [JsonPropertyName("expires_in")]
    public int ExpiresIn { get; set; }
}
