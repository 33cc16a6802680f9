/*
 * Sets the OpenAPI deprecated flag on operations whose action method carries
 * SwaggerDeprecatedAttribute.
 */
using System;
using System.Linq;
using Microsoft.OpenApi.Models;
using PELRAVEL.EL.ServiceCore.SwaggerConfiguration.Attributes;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace PELRAVEL.EL.ServiceCore.SwaggerConfiguration
{
    internal class MarkOperationAsDeprecatedFilter : IOperationFilter
    {
        public void Apply(OpenApiOperation operation, OperationFilterContext context)
        {
            if (context?.ApiDescription?.ParameterDescriptions == null)
            {
                return;
            }

            // Returns early when the declaring type cannot be resolved or when the class itself
            // carries the attribute. Only a method-level attribute sets the flag here.
            if (context.MethodInfo.DeclaringType is not { } declaringType || Attribute.IsDefined(declaringType, typeof(SwaggerDeprecatedAttribute)))
            {
                return;
            }

            // With inherit set to true, the attribute is also found on an overridden base method.
            if (context.MethodInfo.GetCustomAttributes(true).OfType<SwaggerDeprecatedAttribute>().Any())
            {
                operation.Deprecated = true;
            }
        }
    }
}
