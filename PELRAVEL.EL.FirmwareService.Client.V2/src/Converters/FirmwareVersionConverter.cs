/*
 * Maps FirmwareVersion to and from a JSON string, building it through FirmwareVersion.Create on
 * read and using its ToString text on write.
 */
using System;
using System.Text.Json.Serialization;
using System.Text.Json;
using PELRAVEL.EL.FirmwareService.Domain.Common;

namespace PELRAVEL.EL.FirmwareService.Client.V2.Converters
{
    internal class FirmwareVersionConverter : JsonConverter<FirmwareVersion>
    {
        public override FirmwareVersion Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            return FirmwareVersion.Create(reader.GetString());
        }

        /// <summary>
        /// A value only reads back if Create accepts the text that ToString produces.
        /// </summary>
        public override void Write(Utf8JsonWriter writer, FirmwareVersion value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(value.ToString());
        }
    }
}
