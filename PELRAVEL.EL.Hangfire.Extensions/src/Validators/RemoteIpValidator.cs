/*
 * Checks a remote IP against a fixed set of networks parsed once from a semicolon-separated list.
 * Entries that fail to parse are skipped, and an empty list allows no address.
 */
using Microsoft.AspNetCore.HttpOverrides;

using System.Collections.Generic;
using System.Linq;
using System.Net;

using IPNetwork = Microsoft.AspNetCore.HttpOverrides.IPNetwork;

namespace PELRAVEL.EL.Hangfire.Extensions.Validators
{
    internal class RemoteIpValidator : IRemoteIpValidator
    {
        private readonly HashSet<IPNetwork> _allowedNetworks = new HashSet<IPNetwork>();

        public RemoteIpValidator(string allowedNetworksList)
        {
            AddAllowedNetworksList(allowedNetworksList);
        }

        public bool IsRemoteIpAddressAllowed(IPAddress remoteIp)
        {
            // Scans the configured networks and returns true at the first one that contains the
            // address.
            return _allowedNetworks.Any(n => n.Contains(remoteIp));
        }

        private void AddAllowedNetworksList(string allowedIpList)
        {
            if (string.IsNullOrWhiteSpace(allowedIpList))
            {
                return;
            }

            foreach (var allowedIp in allowedIpList.Split(';'))
            {
                var ipNetwork = CreateIpNetwork(allowedIp);

                if (ipNetwork != null)
                {
                    _allowedNetworks.Add(ipNetwork);
                }
            }
        }

        private static IPNetwork CreateIpNetwork(string networkString)
        {
            if (string.IsNullOrEmpty(networkString))
            {
                return null;
            }

            var prefix = networkString.Contains(':') ? 128 : 32;
            var stringAddress = networkString;

            if (networkString.Contains('/'))
            {
                var split = networkString.Split('/');
                stringAddress = split[0];
                // A non-numeric prefix drops the whole entry instead of falling back to a host
                // mask.
                if (int.TryParse(split[1], out prefix) == false)
                {
                    return null;
                }
            }

            if (IPAddress.TryParse(stringAddress, out var address) == false)
            {
                return null;
            }

            return new IPNetwork(address, prefix);
        }
    }
}
