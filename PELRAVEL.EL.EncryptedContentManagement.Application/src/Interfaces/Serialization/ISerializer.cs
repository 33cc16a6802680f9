/*
 * Turns a value of any type into string content, asynchronously.
 */
using System.Threading.Tasks;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Serialization
{
    public interface ISerializer
    {
        Task<string> SerializeAsync<T>(T context);
    }
}
