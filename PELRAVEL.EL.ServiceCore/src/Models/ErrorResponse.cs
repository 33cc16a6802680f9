using System.Text.Json.Serialization;

namespace PELRAVEL.EL.ServiceCore.Models;

/// <summary>
/// Error response of an API.
/// </summary>
public class ErrorResponse : ErrorResponse<Error>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ErrorResponse"/> class.
    /// </summary>
    /// <param name="error">Error object. </param>
    [Newtonsoft.Json.JsonConstructor]
    [JsonConstructor]
    public ErrorResponse(Error error) : base(error)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ErrorResponse"/> class.
    /// </summary>
    /// <param name="code">An <see cref="Models.ErrorCodes"/> value defining the error type.</param> 
    /// <param name="message">User-friendly description of the error.</param>
    public ErrorResponse(ErrorCodes code, string message) : base(new Error(code, message))
    {
    }
}
