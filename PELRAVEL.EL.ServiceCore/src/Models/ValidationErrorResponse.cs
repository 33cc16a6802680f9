namespace PELRAVEL.EL.ServiceCore.Models;

/// <summary>
/// Error response of an API carrying validation details.
/// </summary>
public class ValidationErrorResponse : ErrorResponse<ValidationError>
{
    /// <summary>
    /// Wraps a ValidationError so the body carries the per-field Details list.
    /// </summary>
    public ValidationErrorResponse(ValidationError error) : base(error)
    {
    }
}
