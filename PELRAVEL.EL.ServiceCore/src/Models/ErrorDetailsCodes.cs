/*
 * Error detail categories for field-level problems.
 */
namespace PELRAVEL.EL.ServiceCore.Models;

public enum ErrorDetailsCodes
{
    Unknown,
    NotEmpty,
    Invalid
}
