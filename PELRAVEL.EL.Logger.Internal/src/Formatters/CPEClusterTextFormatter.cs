/*
 * Formats each Serilog event as a flat JSON object with @timestamp, message, level,
 * messageTemplate, an exception when present and every event property, followed by a newline.
 * Unlike the API formatter it writes straight to the sink's writer, so text already written stays
 * there if an exception occurs partway, and SelfLog reports the drop. FormatEvent is public and
 * static and takes the value formatter as an argument, so it can be called without an instance.
 */
using System;
using System.IO;
using Serilog.Debugging;
using Serilog.Events;
using Serilog.Formatting;
using Serilog.Formatting.Json;

namespace PELRAVEL.EL.Logger.Internal.Formatters;
public class CPEClusterTextFormatter : ITextFormatter
{
    private readonly JsonValueFormatter _valueFormatter;

    public CPEClusterTextFormatter(JsonValueFormatter valueFormatter)
    {
        _valueFormatter = valueFormatter;
    }

    public void Format(LogEvent logEvent, TextWriter output)
    {
        try
        {
            FormatEvent(logEvent, output, _valueFormatter);
            // The newline is written only after the whole object has been written.
            output.WriteLine();
        }
#pragma warning disable CA1031
        // We can't allow an exception to take down of the app, especially where this formatter
        // in flight in multiple sinks.
        catch (Exception ex)
        {
            LogNonFormattableEvent(logEvent, ex);
        }
#pragma warning restore CA1031
    }

    public static void FormatEvent(LogEvent logEvent, TextWriter output, JsonValueFormatter valueFormatter)
    {
        if (logEvent is null)
        {
            throw new ArgumentNullException(nameof(logEvent));
        }

        if (output is null)
        {
            throw new ArgumentNullException(nameof(output));
        }

        output.Write("{\"@timestamp\":\"");
        // The timestamp is converted to UTC and written in round-trip form, so it always ends with
        // Z.
        output.Write(logEvent.Timestamp.UtcDateTime.ToString("o"));

        output.Write("\",\"message\":");
        string message = logEvent.MessageTemplate.Render(logEvent.Properties);
        JsonValueFormatter.WriteQuotedJsonString(message, output);

        // Only the presence of the soc key is checked; the property itself is still written again
        // among the others below.
        if (logEvent.Properties.ContainsKey("soc"))
        {
            // CIARS (SOC) still reads msg field instead of message field, therefore we have duplicate
            // fields for a while.
            output.Write(",\"msg\":");
            JsonValueFormatter.WriteQuotedJsonString(message, output);    
        }

        output.Write(",\"level\":\"");
        output.Write(logEvent.Level);

        output.Write("\",\"messageTemplate\":");
        JsonValueFormatter.WriteQuotedJsonString(logEvent.MessageTemplate.Text, output);

        if (logEvent.Exception != null)
        {
            output.Write(",\"exception\":");
            JsonValueFormatter.WriteQuotedJsonString(logEvent.Exception.ToString(), output);
        }

        // Properties are written at the top level next to the fixed fields, so one named level or
        // message yields a duplicate key.
        if (logEvent.Properties.Count != 0)
        {
            foreach (var property in logEvent.Properties)
            {
                var name = property.Key;

                output.Write(",");
                JsonValueFormatter.WriteQuotedJsonString(name, output);
                output.Write(':');
                valueFormatter.Format(property.Value, output);
            }
        }

        // Closes the single top-level object opened at the start.
        output.Write('}');
    }

    private static void LogNonFormattableEvent(LogEvent logEvent, Exception ex)
    {
        SelfLog.WriteLine("Event at {0} with message template {1} could not be formatted into JSON and will be dropped: {2}",
            logEvent.Timestamp.ToString("o"), logEvent.MessageTemplate.Text, ex);
    }
}
