using System;

using Newtonsoft.Json;

namespace PELRAVEL.EL.EncryptedContentManagement.Serialization.Convertors
{
    /// <summary>
    /// Reads Guid values written as strings; an empty string gives null for Guid? and Guid.Empty
    /// for Guid.
    /// </summary>
    public class StringToGuidConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(Guid) || objectType == typeof(Guid?);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var value = reader.Value?.ToString();

            if (string.IsNullOrWhiteSpace(value))
            {
                return objectType == typeof(Guid?) ? null : Guid.Empty;
            }

            return Guid.Parse(value);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => writer.WriteValue(value?.ToString());
    }
}
