/*
 * Builds a Serilog text output template: timestamp and three-letter level, an optional AgencyId
 * slot, the corID and req slots, source context with thread id, an optional caller-supplied
 * extension, then the message and exception.
 */
using System.Text;

namespace PELRAVEL.EL.Logger.Internal.Configuration;

public static class Output
{
    public static string BuildOutputTemplate(string? extension, bool? skipAgencyId)
    {
        var outputTemplate = new StringBuilder("{Timestamp:yyyy-MM-dd HH:mm:ss.fff} [{Level:u3}]");
        // A null skipAgencyId counts as false, so the AgencyId slot is kept unless true is passed.
        if (!(skipAgencyId ?? false))
            outputTemplate.Append("[{AgencyId}]");
        outputTemplate.Append(" [{corID}]");
        outputTemplate.Append("[{req}]");
        outputTemplate.Append("[{SourceContext:l}:{ThreadId}]");
        if (!string.IsNullOrEmpty(extension))
            outputTemplate.Append(extension);
        outputTemplate.Append(" {Message}{NewLine}{Exception}");

        return outputTemplate.ToString();
    }
}
