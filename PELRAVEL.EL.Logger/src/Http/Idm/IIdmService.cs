/*
 * Abstraction for getting a service access token and discarding the cached one.
 */
using System.Threading.Tasks;

namespace PELRAVEL.EL.Logger.Http.Idm;

internal interface IIdmService
{
    Task<string?> GetToken();
    public void ClearTokenCache();
}
