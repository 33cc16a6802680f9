/*
 * Public wrapper around AdditionalLogPropertiesBuilder that lets callers set only the request
 * result, user id and client id of a security entry. Severity and the fixed required properties
 * are added by SecurityLogExtensions through the internal methods.
 */
using PELRAVEL.EL.Logger.Extensions.AdditionalLogProperties;
using PELRAVEL.EL.Logger.Extensions.Enums;

namespace PELRAVEL.EL.Logger.Extensions.SecurityLogProperties;

public class SecurityPropertiesBuilder
{
    private readonly AdditionalLogPropertiesBuilder _additionalLogProperties;

    public SecurityPropertiesBuilder()
    {
        _additionalLogProperties = new AdditionalLogPropertiesBuilder();
    }

    public SecurityPropertiesBuilder WithRequestResult(RequestResults result)
    {
        _additionalLogProperties.WithRequestResult(result);

        return this;
    }

    public SecurityPropertiesBuilder WithUserId(string userId)
    {
        // Null or empty ids are ignored, so they neither add a property nor clear one set earlier.
        if (!string.IsNullOrEmpty(userId)) _additionalLogProperties.WithUserId(userId);

        return this;
    }

    public SecurityPropertiesBuilder WithClientId(string clientId)
    {
        if (!string.IsNullOrEmpty(clientId)) _additionalLogProperties.WithClientId(clientId);

        return this;
    }

    internal SecurityPropertiesBuilder WithSeverity(Severity severity)
    {
        _additionalLogProperties.WithMinSeverity(severity);

        return this;
    }

    internal AdditionalLogPropertiesBuilder WithAllRequiredPropertiesForSecurityLog()
    {
        _additionalLogProperties.WithVersionV1().WithSecurity().WithTimestamp();

        // Defaults fill only gaps: result Fail when none was set, and severity Medium when no
        // "sev" key exists.
        if (!_additionalLogProperties.CheckIfKeyExists("reqResult")) _additionalLogProperties.WithRequestResult(RequestResults.Fail);

        if (!_additionalLogProperties.CheckIfKeyExists("sev")) _additionalLogProperties.WithMinSeverity(Severity.Medium);

        // Returns the inner builder itself, not a copy, so further With calls on it change this
        // SecurityPropertiesBuilder too.
        return _additionalLogProperties;
    }
}
