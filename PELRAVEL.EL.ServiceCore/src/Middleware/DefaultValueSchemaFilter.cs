/*
 * Fills in a description and a fixed example for every OpenAPI schema whose format is uuid. Values
 * already set are kept.
 */
using Microsoft.OpenApi.Any;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace PELRAVEL.EL.ServiceCore.Middleware;

internal class DefaultValueSchemaFilter : ISchemaFilter
{
    public void Apply(OpenApiSchema schema, SchemaFilterContext context)
    {
        if (schema.Format == "uuid")
        {
            schema.Description ??= "Unique identifier";
            schema.Example ??= new OpenApiString("d3d90946-2fd1-43c8-ae4a-22c7047cff5e");
        }
    }
}
