/*
 * Converts DateOnly values to and from JSON strings for System.Text.Json, writing them in a
 * configurable format that defaults to yyyy-MM-dd.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace PELRAVEL.EL.FirmwareService.Client.V2.Converters
{
    internal class DateOnlyConverter : JsonConverter<DateOnly>
    {
        private readonly string _serializationFormat;
        private const string DefaultDateFormat = "yyyy-MM-dd";

        /// <summary>
        /// Chains to the string overload, which already turns null into the default format, so the
        /// assignment below only repeats that value.
        /// </summary>
        internal DateOnlyConverter()
            : this(serializationFormat: null)
        {
            _serializationFormat = DefaultDateFormat;
        }

        internal DateOnlyConverter(string serializationFormat)
        {
            _serializationFormat = serializationFormat ?? DefaultDateFormat;
        }

        public override DateOnly Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // Reading ignores the configured format and uses DateOnly.Parse with the current
            // culture, so a date written in a custom format may not read back.
            return DateOnly.Parse(reader.GetString());
        }

        public override void Write(Utf8JsonWriter writer, DateOnly value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(value.ToString(_serializationFormat));
        }
    }
}
