/*
 * Turns string content into a value of type T, asynchronously.
 */
using System.Threading.Tasks;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Serialization
{
    public interface IDeserializer
    {
        Task<T> DeserializeAsync<T>(string content);
    }
}
