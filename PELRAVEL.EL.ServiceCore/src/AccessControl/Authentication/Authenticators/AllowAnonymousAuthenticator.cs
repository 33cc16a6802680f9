/*
 * Reports whether the matched endpoint carries IAllowAnonymous metadata, such as from an
 * [AllowAnonymous] attribute.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;

namespace PELRAVEL.EL.ServiceCore.AccessControl.Authentication.Authenticators;

internal class AllowAnonymousAuthenticator : IAllowAnonymousAuthenticator
{
    public bool IsAllowed(HttpContext httpContext)
    {
        var endpoint = httpContext.GetEndpoint();
        // If routing has not matched an endpoint, GetEndpoint gives null and the result is false.
        return endpoint?.Metadata.GetMetadata<IAllowAnonymous>() != null;
    }
}
