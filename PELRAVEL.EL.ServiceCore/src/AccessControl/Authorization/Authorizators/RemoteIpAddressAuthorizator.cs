/*
 * Checks a request's remote IP address against a set of allowed networks built once from a
 * semicolon-separated list. Each entry is either a bare address or an address followed by a slash
 * and a prefix length. Entries that fail to parse are silently dropped, and an empty or blank list
 * leaves the set empty, so every address is refused. On refusal, the reason is passed to
 * SetSecurityException.
 */
using Microsoft.AspNetCore.Http;
using PELRAVEL.EL.Logger.Http.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using IPNetwork = Microsoft.AspNetCore.HttpOverrides.IPNetwork;

namespace PELRAVEL.EL.ServiceCore.AccessControl.Authorization.Authorizators;

internal class RemoteIpAddressAuthorizator : IRemoteIpAddressAuthorizator
{
    private readonly HashSet<IPNetwork> _allowedNetworks = [];

    public RemoteIpAddressAuthorizator(string allowedNetworksList)
    {
        AddAllowedNetworksList(allowedNetworksList);
    }

    public bool IsAllowed(HttpContext httpContext)
    {
        var remoteIp = httpContext.Connection.RemoteIpAddress;
        if (remoteIp != null)
        {
            if (remoteIp.IsIPv4MappedToIPv6)
            {
                remoteIp = remoteIp.MapToIPv4();
            }

            // The address is allowed if any of the networks contains it.
            var isAllowed = _allowedNetworks.Any(n => n.Contains(remoteIp));
            if (!isAllowed)
            {
                httpContext.SetSecurityException(new Exception($"Remote IP address: {remoteIp} failed validation."));
            }
            return isAllowed;
        }
        else
        {
            httpContext.SetSecurityException(new Exception("Remote IP address is missing."));
            return false;
        }
    }

    private void AddAllowedNetworksList(string allowedIpList)
    {
        if (!string.IsNullOrWhiteSpace(allowedIpList))
        {
            var networksIp = allowedIpList.Split(';');
            foreach (var networkIp in networksIp)
            {
                var network = CreateIpNetwork(networkIp);
                if (network != null)
                {
                    _allowedNetworks.Add(network);
                }
            }
        }
    }

    private static IPNetwork? CreateIpNetwork(string networkString)
    {
        var prefixLength = networkString.Contains(':') ? 128 : 32;
        var netString = networkString;
        if (networkString.Contains('/'))
        {
            var parts = networkString.Split('/');
            netString = parts[0];
            if (!int.TryParse(parts[1], out prefixLength))
            {
                return null;
            }
        }

        if (IPAddress.TryParse(netString, out var ipAddress))
        {
            return new IPNetwork(ipAddress, prefixLength);
        }

        return null;
    }
}
