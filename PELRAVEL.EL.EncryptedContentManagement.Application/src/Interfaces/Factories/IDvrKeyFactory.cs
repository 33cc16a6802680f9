/*
 * Builds a DvrKey asynchronously from a device id, serial number, data stream and key hash.
 */
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Keys;
using System.IO;
using System.Threading.Tasks;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Factories
{
    public interface IDvrKeyFactory
    {
        Task<DvrKey> CreateAsync(string deviceId, string serialNumber, Stream data, string keyHash);
    }
}
