using Microsoft.AspNetCore.Authorization;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace PELRAVEL.EL.ServiceCore.SwaggerConfiguration
{
    using System.Linq;

    /// <summary>
    /// Adds Swagger documentation for authorized operations.
    /// </summary>
    internal class RoleAuthorizationOperationFilter : IOperationFilter
    {
        /// <summary>
        /// Applies authorization-based documentation to the Swagger operation.
        /// </summary>
        /// <param name="operation">The Swagger operation.</param>
        /// <param name="context">The context for the Swagger operation filter.</param>
        public void Apply(OpenApiOperation operation, OperationFilterContext context)
        {
            // Method-level roles take precedence; controller roles are read only when the method
            // names none. Distinct runs on raw role strings, so "A,B" and "B,A" both appear.
            var roles = context.MethodInfo
                .GetCustomAttributes(true)
                .OfType<AuthorizeAttribute>()
                .Select(a => a.Roles)
                .Distinct()
                .Where(x => !string.IsNullOrEmpty(x))
                .ToList();

            // Check if the action has any actual Role attribute
            if (!roles.Any())
            {
                // DeclaringType can be null, leaving roles null; the pattern check below covers
                // that.
                roles = context.MethodInfo.DeclaringType?
                    .GetCustomAttributes(true)
                    .OfType<AuthorizeAttribute>()
                    .Select(attr => attr.Roles)
                    .Distinct()
                    .Where(x => !string.IsNullOrEmpty(x))
                    .ToList();
            }

            if (roles is { Count: > 0 })
            {
                string roleValues = string.Join(" ; ", roles);
                // Appends to an existing description; a null description becomes just this
                // paragraph.
                operation.Description += $"<p> Roles required in authentication: {roleValues} </p>";
            }
        }
    }
}
