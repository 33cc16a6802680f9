/*
 * Holds three validator names as constants whose values equal their own identifiers, for reuse as
 * string keys.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.Constants;

public static class Validators
{
    public const string PredicateValidator = nameof(PredicateValidator);
    public const string AsyncPredicateValidator = nameof(AsyncPredicateValidator);
    public const string RegularExpressionValidator = nameof(RegularExpressionValidator);
}
