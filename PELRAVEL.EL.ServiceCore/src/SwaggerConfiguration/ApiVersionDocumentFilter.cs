/*
 * Rewrites OpenAPI path keys carrying the "[api-version]" marker that ApiVersionInclusionPredicate
 * appends. For example, "api/items[api-version]2" becomes "api/items?api-version=2".
 */
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;
using System.Linq;

namespace PELRAVEL.EL.ServiceCore.SwaggerConfiguration
{
    internal class ApiVersionDocumentFilter : IDocumentFilter
    {
        public void Apply(OpenApiDocument swaggerDoc, DocumentFilterContext context)
        {
            var replacedRoutes = swaggerDoc.Paths.Where(x => x.Key.ToLower().Contains("[api-version]")).ToList();
            // Matches are copied to a list and removed first, because the path dictionary cannot
            // change while it is being enumerated.
            replacedRoutes.ForEach(x => swaggerDoc.Paths.Remove(x.Key));

            foreach (var filteredPath in replacedRoutes)
            {
                var key = filteredPath.Key.Replace("[api-version]", "?api-version=");
                swaggerDoc.Paths.Add(key, filteredPath.Value);
            }
        }
    }
}
