/*
 * Checks a one-time code taken from the query string; true grants dashboard access.
 */
namespace PELRAVEL.EL.Hangfire.Extensions.Validators;

internal interface ITotpValidator
{
    bool Validate(string totp);
}
