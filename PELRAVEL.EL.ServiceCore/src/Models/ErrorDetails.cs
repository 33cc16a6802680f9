namespace PELRAVEL.EL.ServiceCore.Models
{
    /// <summary>
    /// One entry of a validation failure: a code, its message and the field path it refers to.
    /// </summary>
    public class ErrorDetails
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorDetails"/> class.
        /// </summary>
        /// <param name="code">Code of the error detail.</param>
        /// <param name="message">Description of the error detail.</param>
        /// <param name="target">Target the error detail refers to.</param>
        public ErrorDetails(string code, string message, string target)
        {
            Code = code;
            Message = message;
            Target = target;
        }

        /// <summary>
        /// Read-only properties with a matching constructor, so deserializers bind through the
        /// constructor.
        /// </summary>
        public string Code { get; }
        public string Message { get; } 
        public string Target { get; }
    }
}
