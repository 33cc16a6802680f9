/*
 * Turns a refusal from IRemoteIpAddressAuthorizator into a 403 result that stops the action from
 * running.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using PELRAVEL.EL.ServiceCore.AccessControl.Authorization.Authorizators;

namespace PELRAVEL.EL.ServiceCore.AccessControl.Authorization.Filters;

public class IpAddressAuthorizationFilter : IAuthorizationFilter
{
    private readonly IRemoteIpAddressAuthorizator _remoteIpAddressAuthorizator;

    public IpAddressAuthorizationFilter(IRemoteIpAddressAuthorizator remoteIpAddressAuthorizator)
    {
        _remoteIpAddressAuthorizator = remoteIpAddressAuthorizator;
    }

    public void OnAuthorization(AuthorizationFilterContext context)
    {
        if (!_remoteIpAddressAuthorizator.IsAllowed(context.HttpContext))
        {
            // The reason is not set here, because the authorizator already recorded it when it
            // refused the address.
            context.Result = new ContentResult { StatusCode = 403 };
        }
    }
}
