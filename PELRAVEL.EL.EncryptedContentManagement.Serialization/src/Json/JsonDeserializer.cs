/*
 * Turns a JSON string into an object of the requested type, running the synchronous Json.NET call
 * and wrapping its result in an already completed task.
 */
using System.Threading.Tasks;

using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Serialization;
using PELRAVEL.EL.EncryptedContentManagement.Serialization.Convertors;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PELRAVEL.EL.EncryptedContentManagement.Serialization.Json
{
    public class JsonDeserializer : IDeserializer
    {
        public Task<T> DeserializeAsync<T>(string content)
        {
            // Seconds precision plus the K zone designator; this converter is passed together with
            // StringToGuidConverter on every call.
            const string dateTimeFormat = "yyyy-MM-ddTHH:mm:ssK";
            return Task.FromResult(
                JsonConvert.DeserializeObject<T>(content, new IsoDateTimeConverter { DateTimeFormat = dateTimeFormat }, new StringToGuidConverter()));
        }
    }
}
