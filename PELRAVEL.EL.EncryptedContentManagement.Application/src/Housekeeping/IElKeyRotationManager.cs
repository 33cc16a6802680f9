/*
 * Runs El key rotation asynchronously; the agency id is optional and defaults to null.
 */
using System;
using System.Threading.Tasks;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Housekeeping
{
    public interface IElKeyRotationManager
    {
        Task ProcessAsync(Guid? agencyId = null);
    }
}
