/*
 * Marker that MarkOperationAsDeprecatedFilter reads from action methods.
 */
using System;

namespace PELRAVEL.EL.ServiceCore.SwaggerConfiguration.Attributes
{
    public class SwaggerDeprecatedAttribute : Attribute
    {
    }
}
