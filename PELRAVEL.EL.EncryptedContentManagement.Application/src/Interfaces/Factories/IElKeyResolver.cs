/*
 * Supplies the El private key as a string, asynchronously and without arguments.
 */
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Keys;
using System.Threading.Tasks;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Factories
{
    public interface IElKeyResolver
    {
        Task<string> GetPrivateKeyAsync();
    }
}
