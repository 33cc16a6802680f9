using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace PELRAVEL.EL.ServiceCore.Models
{
    /// <summary>
    /// Describe API error.
    /// </summary>
    public class Error
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Error"/> class.
        /// </summary>
        /// <param name="code">Error Code, usually defining the error type.</param>
        /// <param name="message">User-friendly description of the error.</param>
        /// <param name="diagnosticCode">The diagnosticCode indicates that the error occurred in one of the subsystems.</param>
        [Newtonsoft.Json.JsonConstructor]
        [JsonConstructor]
        public Error(string code, string message, string? diagnosticCode = null)
        {
            // No null checks; Code and Message are marked Required only for validation and
            // documentation.
            Code = code;
            Message = message;
            DiagnosticCode = diagnosticCode;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Error"/> class.
        /// </summary>
        /// <param name="code">An <see cref="Models.ErrorCodes"/> value defining the error type.</param>
        /// <param name="message">User-friendly description of the error.</param>
        /// <param name="diagnosticCode">The diagnosticCode indicates that the error occurred in one of the subsystems.</param>
        public Error(ErrorCodes code, string message, string? diagnosticCode = null) : this(code.ToString(), message, diagnosticCode)
        {
        }

        /// <summary>
        /// Gets or sets the error code which should be a unique and human-readable string.
        /// </summary>
        [Required]
        public string Code { get; set; }

        /// <summary>
        /// Gets or sets the human-readable description for the error.
        /// </summary>
        [Required]
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets a value indicating that the error occurred in one of the subsystems.
        /// </summary>
        public string? DiagnosticCode { get; set; }
    }
}
