/*
 * Newtonsoft converter that writes DateOnly values as ISO text and reads them back from either a
 * yyyy-MM-dd string or a JSON date token. Any other token, or a parse failure, becomes a
 * JsonSerializationException that wraps the original error.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace PELRAVEL.EL.FirmwareService.Domain.JsonConverters;

public class DateOnlyJsonConverter : JsonConverter
{
    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        if (value == null)
        {
            writer.WriteNull();
        }
        else if (value is DateOnly)
        {
            // The value is turned into text and parsed back under the current culture, then
            // written with the "O" format, which gives the same yyyy-MM-dd shape that ReadJson
            // expects.
            writer.WriteValue(DateOnly.Parse(value.ToString()!).ToString("O"));
        }
        else
        {
            throw new JsonSerializationException("Expected DateOnly object value");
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
                // ParseExact with the invariant culture rejects other shapes, such as single-digit
                // months or an added time part.
                return DateOnly.ParseExact((string)reader.Value!, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None);
            }
            catch (Exception ex)
            {
                throw new JsonSerializationException($"Error parsing date string: {reader.Value}", ex);
            }
        }

        if (reader.TokenType == JsonToken.Date)
        {
            try
            {
                // A Date token appears when the reader has already parsed the string as a date;
                // FromDateTime drops the time part.
                return DateOnly.FromDateTime((DateTime)reader.Value!);
            }
            catch (Exception ex)
            {
                throw new JsonSerializationException($"Error parsing date: {reader.Value}", ex);
            }
        }

        throw new JsonSerializationException($"Unexpected token or value when parsing version. Token: {reader.TokenType}, Value: {reader.Value}");
    }

    /// <summary>
    /// Matches DateOnly exactly, so this check does not match a nullable DateOnly.
    /// </summary>
    public override bool CanConvert(Type objectType) => objectType == typeof(DateOnly);
}
