/*
 * Contract for deciding whether a request's endpoint permits anonymous access.
 */
using Microsoft.AspNetCore.Http;

namespace PELRAVEL.EL.ServiceCore.AccessControl.Authentication.Authenticators;

internal interface IAllowAnonymousAuthenticator
{
    bool IsAllowed(HttpContext httpContext);
}
