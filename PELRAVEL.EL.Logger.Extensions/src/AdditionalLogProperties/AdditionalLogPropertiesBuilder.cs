/*
 * Collects named string properties for a log entry in a dictionary keyed by property name. Chained
 * With methods each store or overwrite one entry and return the same builder. Build hands the
 * entries to ELLoggerPropertiesEnricher for Serilog. BuildAsDictionary produces the name-to-value
 * map passed to Microsoft logging scopes. Every key equals the stored property's name, so a later
 * call for the same name replaces the earlier value instead of adding a second entry.
 */
using System;
using System.Collections.Generic;
using PELRAVEL.EL.Logger.Extensions.Constants;
using PELRAVEL.EL.Logger.Extensions.Enums;

namespace PELRAVEL.EL.Logger.Extensions.AdditionalLogProperties;

internal class AdditionalLogPropertiesBuilder
{
    /// <summary>
    /// Holds one AdditionalLogProperty per name. The indexer writes below replace an existing entry
    /// instead of throwing.
    /// </summary>
    private readonly Dictionary<string, AdditionalLogProperty> _additionalLogProperties = new();

    /// <summary>
    /// Returns the dictionary's live value collection, not a copy, so With calls made later are
    /// still seen by whoever holds it, such as the enricher.
    /// </summary>
    internal IEnumerable<AdditionalLogProperty> Build() => _additionalLogProperties.Values;

    internal IDictionary<string, object> BuildAsDictionary()
    {
        var logProps = new Dictionary<string, object>();
        // AddIfEmpty is not consulted here, so null or empty values go into the map even when they
        // were stored with addIfEmpty false. Add cannot meet a duplicate because the names are the
        // source dictionary's keys.
        foreach (var prop in _additionalLogProperties.Values) logProps.Add(prop.Name, prop.Value);

        return logProps;
    }

    internal AdditionalLogPropertiesBuilder WithCorrelationId(string correlationId)
    {
        _additionalLogProperties[Constants.AdditionalLogPropertiesNames.CorrelationId] =
            new AdditionalLogProperty(Constants.AdditionalLogPropertiesNames.CorrelationId, correlationId);

        return this;
    }

    internal AdditionalLogPropertiesBuilder WithAgencyId(string agencyId)
    {
        // Null becomes an empty string here and in WithDiagnosticCode; the other string setters
        // store null as given.
        _additionalLogProperties[Constants.AdditionalLogPropertiesNames.AgencyId] =
            new AdditionalLogProperty(Constants.AdditionalLogPropertiesNames.AgencyId, agencyId ?? string.Empty);

        return this;
    }

    internal AdditionalLogPropertiesBuilder WithDiagnosticCode(string diagnosticCode)
    {
        _additionalLogProperties[Constants.AdditionalLogPropertiesNames.ExtendedDiagnosticCode] =
            new AdditionalLogProperty(Constants.AdditionalLogPropertiesNames.ExtendedDiagnosticCode,
                diagnosticCode ?? string.Empty);

        return this;
    }

    internal AdditionalLogPropertiesBuilder WithAppName(string appName)
    {
        _additionalLogProperties[Constants.AdditionalLogPropertiesNames.ApplicationName] =
            new AdditionalLogProperty(Constants.AdditionalLogPropertiesNames.ApplicationName, appName);

        return this;
    }

    internal AdditionalLogPropertiesBuilder WithCustomPropertyName(string name, string value)
    {
        // A null name makes the indexer throw ArgumentNullException. A name equal to a built-in
        // key such as "sev" overwrites that entry.
        _additionalLogProperties[name] = new AdditionalLogProperty(name, value);

        return this;
    }

    internal AdditionalLogPropertiesBuilder WithDeviceSerialNumber(string serialNumber)
    {
        // Passing false lets the enricher skip the value when it is null or empty; WithUserAgent
        // and WithUserId also pass false.
        _additionalLogProperties[Constants.AdditionalLogPropertiesNames.DeviceSerialNumber] =
            new AdditionalLogProperty(Constants.AdditionalLogPropertiesNames.DeviceSerialNumber, serialNumber, false);

        return this;
    }

    internal AdditionalLogPropertiesBuilder WithUserAgent(string userAgent)
    {
        _additionalLogProperties[Constants.AdditionalLogPropertiesNames.UserAgent] =
            new AdditionalLogProperty(Constants.AdditionalLogPropertiesNames.UserAgent, userAgent, false);

        return this;
    }

    internal AdditionalLogPropertiesBuilder WithUserId(string userId)
    {
        _additionalLogProperties[Constants.AdditionalLogPropertiesNames.UserId] =
            new AdditionalLogProperty(Constants.AdditionalLogPropertiesNames.UserId, userId, false);


        return this;
    }

    internal AdditionalLogPropertiesBuilder WithReq(string req)
    {
        _additionalLogProperties["req"] = new AdditionalLogProperty("req", req);


        return this;
    }

    internal AdditionalLogPropertiesBuilder WithResponseCode(int responseCode)
    {
        // Shares the "reqResult" key with WithRequestResult, so whichever call runs later wins;
        // 404 is stored as "404".
        _additionalLogProperties["reqResult"] = new AdditionalLogProperty("reqResult", responseCode.ToString());

        return this;
    }

    internal AdditionalLogPropertiesBuilder WithJobId(string jobId)
    {
        _additionalLogProperties["jobID"] = new AdditionalLogProperty("jobID", jobId);

        return this;
    }

    internal AdditionalLogPropertiesBuilder WithProcess(string process)
    {
        _additionalLogProperties["process"] = new AdditionalLogProperty("process", process);


        return this;
    }

    internal AdditionalLogPropertiesBuilder WithSecurity()
    {
        _additionalLogProperties[Constants.AdditionalLogPropertiesNames.Security] =
            new AdditionalLogProperty(Constants.AdditionalLogPropertiesNames.Security, true.ToString().ToLower());

        return this;
    }

    internal AdditionalLogPropertiesBuilder WithVersionV1()
    {
        _additionalLogProperties[AdditionalLogPropertiesNames.Version] =
            new AdditionalLogProperty(AdditionalLogPropertiesNames.Version, "1");

        return this;
    }

    internal AdditionalLogPropertiesBuilder WithRequestResult(RequestResults result)
    {
        // The enum name is upper-cased, so RequestResults.AccessDenied is stored as
        // "ACCESSDENIED".
        _additionalLogProperties[AdditionalLogPropertiesNames.RequestResult] =
            new AdditionalLogProperty(AdditionalLogPropertiesNames.RequestResult, result.ToString().ToUpper());

        return this;
    }

    internal AdditionalLogPropertiesBuilder WithClientId(string clientId)
    {
        _additionalLogProperties[AdditionalLogPropertiesNames.ClientId] =
            new AdditionalLogProperty(AdditionalLogPropertiesNames.ClientId, clientId);

        return this;
    }

    internal AdditionalLogPropertiesBuilder WithMinSeverity(Severity severity)
    {
        // Severity runs Critical 0, High 1, Medium 2, Low 3, so storing only a smaller value keeps
        // the most severe level seen. With Low stored, High gives 1 < 3 and replaces it; a later
        // Medium gives 2 < 1, which is false, so High stays. An absent key is always stored.
        // Stored text that does not parse as Severity is left unchanged.
        if (!_additionalLogProperties.ContainsKey(AdditionalLogPropertiesNames.Severity)
            || (Enum.TryParse(_additionalLogProperties[AdditionalLogPropertiesNames.Severity].Value,
                    out Severity currentMinSeverity)
                && severity < currentMinSeverity))
            _additionalLogProperties[AdditionalLogPropertiesNames.Severity] =
                new AdditionalLogProperty(AdditionalLogPropertiesNames.Severity, severity.ToString());

        return this;
    }

    internal AdditionalLogPropertiesBuilder WithTimestamp()
    {
        // The time is UTC with milliseconds. T and Z are not format specifiers, so they are copied
        // literally into the text.
        _additionalLogProperties[AdditionalLogPropertiesNames.Timestamp] =
            new AdditionalLogProperty(AdditionalLogPropertiesNames.Timestamp,
                DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));

        return this;
    }

    internal bool CheckIfKeyExists(string key) => _additionalLogProperties.ContainsKey(key);
}
