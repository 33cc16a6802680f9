using System.Collections.Generic;

namespace PELRAVEL.EL.ServiceCore.Models
{
    /// <summary>
    /// Details an API request validation error, generally used <see cref="FluentValidation"/> to validate API requests.
    /// </summary>
    public class ValidationError : Error
    {
        /// <summary>
        /// Code and message are fixed; only the details differ between failures.
        /// </summary>
        public ValidationError(List<ErrorDetails> details) : base(ErrorCodes.ValidationError, "Validation failed.")
        {
            // The list is stored, not copied, so later changes by the caller show in the response.
            Details = details;
        }

        public List<ErrorDetails> Details { get; }
    }
}
