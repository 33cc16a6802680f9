/*
 * Distinguishes two project kinds, stored as int values 0 and 1.
 */
using System.ComponentModel.DataAnnotations;

namespace PELRAVEL.EL.EncryptedContentManagement.Domain.Enums
{
    public enum ProjectType
    {
        VMEL = 0,
        VMEX = 1
    }
}
