/*
 * Holds validated dashboard authorization settings. A null argument leaves its property null,
 * which the matching Add method in DashboardExtensions rejects.
 */
using System;
using System.Text.RegularExpressions;

namespace PELRAVEL.EL.Hangfire.Extensions.Settings
{
    public class DashboardAuthorizationSettings
    {
        public DashboardAuthorizationSettings(string allowedNetworks = null, string totpSecret = null)
        {
            if (allowedNetworks != null)
            {
                if (Regex.IsMatch(allowedNetworks, "^[0-9\\.\\/\\;\\:]{1,500}$", RegexOptions.None, TimeSpan.FromMilliseconds(100)) == false)
                {
                    throw new ArgumentException("Invalid allowed networks parameter", allowedNetworks);
                }

                AllowedNetworks = allowedNetworks;
            }

            if (totpSecret != null)
            {
                // Accepts exactly 16 Base32 characters or an empty string. An empty secret makes
                // TotpValidator use a random key.
                if (Regex.IsMatch(totpSecret, "^[A-Z2-7]{16}$|^$", RegexOptions.None, TimeSpan.FromMilliseconds(100)) == false)
                {
                    throw new ArgumentException("Invalid TOTP secret", nameof(totpSecret));
                }
                TotpSecret = totpSecret;
            }
        }

        public string AllowedNetworks { get; }
        public string TotpSecret { get; }
    }
}
