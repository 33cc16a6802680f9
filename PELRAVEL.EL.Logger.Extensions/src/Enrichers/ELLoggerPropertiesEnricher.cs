/*
 * Serilog enricher that copies a given set of AdditionalLogProperty entries onto each event it
 * enriches, as plain string properties.
 */
using System;
using System.Collections.Generic;
using PELRAVEL.EL.Logger.Extensions.AdditionalLogProperties;
using Serilog.Core;
using Serilog.Events;

namespace PELRAVEL.EL.Logger.Extensions.Enrichers;

internal class ELLoggerPropertiesEnricher : ILogEventEnricher
{
    private readonly IEnumerable<AdditionalLogProperty>? _additionalLogProperties;

    internal ELLoggerPropertiesEnricher(IEnumerable<AdditionalLogProperty>? additionalLogProperties)
    {
        _additionalLogProperties = additionalLogProperties;
    }

    public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
    {
        if (logEvent is null) throw new ArgumentNullException(nameof(logEvent));

        if (propertyFactory is null) throw new ArgumentNullException(nameof(propertyFactory));

        if (_additionalLogProperties is null) return;

        foreach (var prop in _additionalLogProperties!)
        {
            // A property is skipped only when it opted out with addIfEmpty false and its value is
            // null or empty.
            if (!prop.AddIfEmpty && string.IsNullOrEmpty(prop.Value)) continue;

            var newProperty = propertyFactory.CreateProperty(prop.Name, prop.Value);

            // A property the event already has under that name, such as one from the message
            // template, is kept, and this value is dropped.
            logEvent.AddPropertyIfAbsent(newProperty);
        }
    }
}
