/*
 * Formats each Serilog event as one line of JSON with timestamp, environment and application
 * fields at the top, and the event itself nested under a log object. Format renders into a private
 * StringWriter through FormatContent and copies the finished text to the sink's writer only at the
 * end, so a failure midway writes nothing partial. Any exception is instead reported to Serilog's
 * SelfLog and the event is dropped. WriteProperties appends the event properties after the fixed
 * fields, using the injected JsonValueFormatter for the values.
 */
using Serilog.Events;
using Serilog.Formatting.Json;
using Serilog.Formatting;
using System;
using System.IO;
using System.Collections.Generic;
using Serilog.Debugging;

namespace PELRAVEL.EL.Logger.Internal.Formatters;
public class CPEApiTextFormatter : ITextFormatter
{
    private readonly JsonValueFormatter _formatter;
    private readonly string _application;
    private readonly string _environment;

    public CPEApiTextFormatter(string application, string environment, JsonValueFormatter formatter)
    {
        _formatter = formatter;
        _application = application;
        _environment = environment;
    }

    public void Format(LogEvent logEvent, TextWriter output)
    {
        try
        {
            var stringWriter = new StringWriter();
            FormatContent(logEvent, stringWriter);

            output.WriteLine(stringWriter.ToString());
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

    private void FormatContent(LogEvent logEvent, TextWriter output)
    {
        if (logEvent is null)
        {
            throw new ArgumentNullException(nameof(logEvent));
        }

        if (output is null)
        {
            throw new ArgumentNullException(nameof(output));
        }

        output.Write("{\"timestamp\":\"");
        output.Write(logEvent.Timestamp.UtcDateTime.ToString("o"));

        output.Write("\",\"environment\":\"");
        // A null environment becomes an empty string; a null application on the next line also
        // comes out empty, because string concatenation treats null as empty.
        output.Write(_environment ?? "");

        output.Write("\",\"application\":\"");
        output.Write(_application + "\"");

        output.Write(",\"log\":{");

        output.Write("\"message\":");
        // Rendering substitutes property values into the template, so a template "Took {Ms} ms"
        // with Ms = 12 renders as "Took 12 ms".
        string message = logEvent.MessageTemplate.Render(logEvent.Properties);
        JsonValueFormatter.WriteQuotedJsonString(message, output);

        // Only the presence of the soc key is checked; its value is not read here, and it is still
        // written again with the other properties.
        if (logEvent.Properties.ContainsKey("soc"))
        {
            // CIARS (SOC) still reads msg field instead of message field, therefore we have duplicate
            // fields for a while.
            output.Write(",\"msg\":");
            JsonValueFormatter.WriteQuotedJsonString(message, output);    
        }

        output.Write(",\"level\":\"");
        // The level enum is written by name, such as Information, inside the quotes opened before
        // it.
        output.Write(logEvent.Level);

        output.Write("\",\"messageTemplate\":");
        JsonValueFormatter.WriteQuotedJsonString(logEvent.MessageTemplate.Text, output);

        if (logEvent.Exception != null)
        {
            output.Write(",\"exception\":");
            JsonValueFormatter.WriteQuotedJsonString(logEvent.Exception.ToString(), output);
        }

        // Property names are escaped but not checked against the fixed fields, so a property named
        // message appears as a second message key inside the log object.
        if (logEvent.Properties.Count != 0)
        {
            WriteProperties(logEvent.Properties, output);
        }

        // The first brace closes the log object and the second closes the outer object.
        output.Write('}');

        output.Write('}');
    }

    private void WriteProperties(IReadOnlyDictionary<string, LogEventPropertyValue> properties, TextWriter output)
    {
        foreach (KeyValuePair<string, LogEventPropertyValue> property in properties)
        {
            var name = property.Key;

            output.Write(",");
            JsonValueFormatter.WriteQuotedJsonString(name, output);
            output.Write(':');
            _formatter.Format(property.Value, output);
        }
    }

    /// <summary>
    /// SelfLog output only goes somewhere if the host has enabled it, so otherwise the dropped
    /// event leaves no trace.
    /// </summary>
    private static void LogNonFormattableEvent(LogEvent logEvent, Exception ex)
    {
        SelfLog.WriteLine("Event at {0} with message template {1} could not be formatted into JSON and will be dropped: {2}",
            logEvent.Timestamp.ToString("o"), logEvent.MessageTemplate.Text, ex);
    }
}
