/*
 * Supplies the Swagger inclusion predicate. The document name is ignored. Actions with
 * MapToApiVersion on the method get the "[api-version]" marker and the version appended to their
 * relative path, which ApiVersionDocumentFilter later turns into a query string.
 */
using Asp.Versioning;
using Microsoft.AspNetCore.Mvc.ApiExplorer;
using Swashbuckle.AspNetCore.SwaggerGen;
using System;
using System.Linq;

namespace PELRAVEL.EL.ServiceCore.SwaggerConfiguration
{
    internal static class ApiVersionInclusionPredicate
    {
        public static Func<string, ApiDescription, bool> AddApiVersionToRelativePath()
        {
            return (_, apiDescription) =>
            {
                // Already-marked paths are included unchanged, so the version is never appended
                // twice.
                if (apiDescription.RelativePath?.Contains("[api-version]") == true ||
                    apiDescription.RelativePath?.Contains("?api-version=") == true)
                {
                    return true;
                }

                // Excluded when the method cannot be resolved or when the declaring class itself
                // carries MapToApiVersion.
                if (!apiDescription.TryGetMethodInfo(out var methodInfo) ||
                    methodInfo.DeclaringType == null ||
                    Attribute.IsDefined(methodInfo.DeclaringType, typeof(MapToApiVersionAttribute)))
                {
                    return false;
                }

                var versions = methodInfo.GetCustomAttributes(true)
                    .OfType<MapToApiVersionAttribute>()
                    .SelectMany(attr => attr.Versions)
                    .ToList();

                if (!versions.Any())
                {
                    return true;
                }

                // Only the first version counts. A method mapped to versions 1 and 2 on
                // "api/items" ends with "[api-version]" followed by version 1's text.
                apiDescription.RelativePath = $"{apiDescription.RelativePath}[api-version]{versions.First()}";
                return true;
            };
        }
    }
}
