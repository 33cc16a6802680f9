/*
 * Contract for deciding whether a request's remote IP address is permitted.
 */
using Microsoft.AspNetCore.Http;

namespace PELRAVEL.EL.ServiceCore.AccessControl.Authorization.Authorizators;

public interface IRemoteIpAddressAuthorizator
{
    bool IsAllowed(HttpContext httpContext);
}
