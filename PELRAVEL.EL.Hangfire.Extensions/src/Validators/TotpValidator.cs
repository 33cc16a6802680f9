/*
 * Verifies time-based one-time codes against a Base32 secret. An empty or whitespace secret gets a
 * random 20-byte key, so valid codes can't be derived from the configuration.
 */
using OtpNet;

namespace PELRAVEL.EL.Hangfire.Extensions.Validators
{
    internal class TotpValidator : ITotpValidator
    {
        private readonly Totp _totp;

        public TotpValidator(string totpSecret)
        {
            var keyBytes = string.IsNullOrWhiteSpace(totpSecret) ? KeyGeneration.GenerateRandomKey(20) : Base32Encoding.ToBytes(totpSecret);
            _totp = new Totp(keyBytes);
        }

        public bool Validate(string totp)
        {
            return !string.IsNullOrWhiteSpace(totp) && _totp.VerifyTotp(totp, out _);
        }
    }
}
