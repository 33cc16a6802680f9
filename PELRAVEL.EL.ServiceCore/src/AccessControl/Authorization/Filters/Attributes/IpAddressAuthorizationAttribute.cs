using Microsoft.AspNetCore.Mvc;

namespace PELRAVEL.EL.ServiceCore.AccessControl.Authorization.Filters.Attributes;

/// <summary>
/// Applies IpAddressAuthorizationFilter, whose constructor dependency TypeFilterAttribute resolves
/// from dependency injection.
/// </summary>
public class IpAddressAuthorizationAttribute : TypeFilterAttribute
{
    public IpAddressAuthorizationAttribute() : base(typeof(IpAddressAuthorizationFilter))
    {
    }
}
