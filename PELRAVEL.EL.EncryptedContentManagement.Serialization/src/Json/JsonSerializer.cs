/*
 * Turns an object into a JSON string with camelCase property names, null properties left out and
 * enums written as names, wrapping the synchronous call in a completed task.
 */
using System.Threading.Tasks;

using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace PELRAVEL.EL.EncryptedContentManagement.Serialization.Json
{
    public class JsonSerializer : ISerializer
    {
        /// <summary>
        /// Built once per instance in the constructor and then only read, so each call uses the
        /// same settings.
        /// </summary>
        private readonly JsonSerializerSettings _jsonSerializerSettings;

        public JsonSerializer()
        {
            _jsonSerializerSettings = new JsonSerializerSettings
                                          {
                                              NullValueHandling = NullValueHandling.Ignore,
                                              ContractResolver = new DefaultContractResolver
                                              {
                                                  NamingStrategy = new CamelCaseNamingStrategy()
                                              }
                                          };

            // Enum values are written by member name, not number; the camelCase strategy renames
            // properties but leaves those names as they are.
            _jsonSerializerSettings.Converters.Add(new StringEnumConverter());
        }

        /// <summary>
        /// For example, an object with OrderStatus = Status.Pending and Note = null gives
        /// {"orderStatus":"Pending"}, because the null property is dropped.
        /// </summary>
        public Task<string> SerializeAsync<T>(T context)
        {
            return Task.FromResult(
                JsonConvert.SerializeObject(context, _jsonSerializerSettings));
        }
    }
}
