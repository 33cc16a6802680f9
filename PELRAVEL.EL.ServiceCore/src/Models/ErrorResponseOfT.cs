namespace PELRAVEL.EL.ServiceCore.Models;

/// <summary>
/// Error response of an API.
/// </summary>
public class ErrorResponse<T> where T : Error
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ErrorResponse{T}"/> class.
    /// </summary>
    /// <param name="error">Error object. </param>
    public ErrorResponse(T error)
    {
        // Error has an init accessor, so object initializers may replace the value set here.
        Error = error;
    }

    /// <summary>
    /// Gets the error object.
    /// </summary>
    public T Error { get; init; }
}
