/*
 * Serilog enricher that strips EventId and four Elastic APM service properties from each event it
 * enriches, so later sinks and formatters do not see them; properties that are absent are skipped.
 */
using Serilog.Core;
using Serilog.Events;

namespace PELRAVEL.EL.Logger.Enrichers;

internal class RemovePropertiesEnricher : ILogEventEnricher
{
    public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
    {
        logEvent.RemovePropertyIfPresent("EventId");
        logEvent.RemovePropertyIfPresent("ElasticApmServiceVersion");
        logEvent.RemovePropertyIfPresent("ElasticApmServiceName");
        logEvent.RemovePropertyIfPresent("ElasticApmServiceNodeName");
        logEvent.RemovePropertyIfPresent("ElasticApmGlobalLabels");
    }
}
