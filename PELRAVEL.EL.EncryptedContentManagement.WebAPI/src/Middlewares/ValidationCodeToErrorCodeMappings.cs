/*
 * Translates a validation failure code string into the ErrorCodes value used in error responses.
 */
using PELRAVEL.EL.ServiceCore.Models;

namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.Middlewares
{
    public static class ValidationCodeToErrorCodeMappings
    {
        /// <summary>
        /// Matching is exact and case-sensitive, so "notfound" yields ValidationError.
        /// </summary>
        public static ErrorCodes Map(string code)
        {
            // Any code other than NotFound, including null or unknown codes, maps to ValidationError.
            return code switch
            {
                "NotFound" => ErrorCodes.NotFoundError,
                "WrongFormat" => ErrorCodes.ValidationError,
                "AlreadyExists" => ErrorCodes.ValidationError,
                "RegularExpressionValidator" => ErrorCodes.ValidationError,
                "InvalidData" => ErrorCodes.ValidationError,
                _ => ErrorCodes.ValidationError
            };
        }
    }
}
