/*
 * Sort direction for an ordering rule, either ascending or descending.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications
{
    public enum OrderByType
    {
        Asc,
        Desc
    }
}
