/*
 * Decides whether an address may reach the dashboard; the IP filter caches each answer for an
 * hour.
 */
using System.Net;

namespace PELRAVEL.EL.Hangfire.Extensions.Validators;

internal interface IRemoteIpValidator
{
    bool IsRemoteIpAddressAllowed(IPAddress remoteIp);
}
