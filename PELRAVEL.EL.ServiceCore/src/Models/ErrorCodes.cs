/*
 * Top-level error categories used in error responses.
 */
namespace PELRAVEL.EL.ServiceCore.Models;

public enum ErrorCodes
{
    ValidationError,
    NotFoundError,
    Conflict,
    UnexpectedError,
    InternalServerError
}
