/*
 * Newtonsoft converter that serializes a FirmwareVersion as its ToString text and deserializes it
 * from a string through FirmwareVersion.Create. Null passes through in both directions, and any
 * other token raises JsonSerializationException.
 */
using System;
using PELRAVEL.EL.FirmwareService.Domain.Common;
using Newtonsoft.Json;

namespace PELRAVEL.EL.FirmwareService.Domain.JsonConverters;

/// <summary>
/// Internal, so only code in this assembly can name this converter.
/// </summary>
internal class FirmwareVersionConverter : JsonConverter
{
    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        if (value == null)
        {
            writer.WriteNull();
        }
        else if (value is FirmwareVersion)
        {
            // The written text must stay in a form that Create accepts, or a serialized value will
            // not read back.
            writer.WriteValue(value.ToString());
        }
        else
        {
            throw new JsonSerializationException("Expected FirmwareVersion object value");
        }
    }

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
        {
            return null;
        }

        if (reader.TokenType == JsonToken.String)
        {
            try
            {
                return FirmwareVersion.Create((string)reader.Value!);
            }
            catch (Exception ex)
            {
                // Any exception from Create is wrapped here, with the bad string kept in the
                // message.
                throw new JsonSerializationException($"Error parsing version string: {reader.Value}", ex);
            }
        }

        throw new JsonSerializationException($"Unexpected token or value when parsing version. Token: {reader.TokenType}, Value: {reader.Value}");
    }

    public override bool CanConvert(Type objectType) => objectType == typeof(FirmwareVersion);
}
