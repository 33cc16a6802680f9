/*
 * Swashbuckle operation filter that adds a string header parameter to each operation for every
 * HeaderAttribute on its controller class or action method. Class attributes are concatenated
 * first, so when the same key appears on both, DistinctBy keeps the class one and its IsRequired
 * flag. Headers already present among the operation's parameters are not added twice.
 */
using System.Reflection;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.OpenApi.Models;
using PELRAVEL.EL.EncryptedContentManagement.WebAPI.Swagger.Atrributes;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.Swagger.OperationFilters
{
    public class HeaderOperationFilter : IOperationFilter
    {
        public void Apply(OpenApiOperation operation, OperationFilterContext context)
        {
            var controllerActionDescriptor = context.ApiDescription.ActionDescriptor as ControllerActionDescriptor;

            // Get all attributes defined by us on controller and method definition
            var headerAttributes = controllerActionDescriptor!.ControllerTypeInfo.GetCustomAttributes<HeaderAttribute>()
                .Concat(controllerActionDescriptor.MethodInfo.GetCustomAttributes<HeaderAttribute>())
                .DistinctBy(x => x.Key); //Avoid duplication on params defined on both class and function definition

            // With no header attributes, the operation is left untouched, and a null Parameters
            // list stays null.
            if (!headerAttributes.Any()) return;

            operation.Parameters ??= new List<OpenApiParameter>();

            foreach (var attribute in headerAttributes)
            {
                // Skips a header whose name is already listed, for example one that other
                // generation steps have already added.
                if (operation.Parameters.Any(x => x.Name == attribute.Key)) continue;

                operation.Parameters.Add(new OpenApiParameter
                {
                    Name = attribute.Key,
                    In = ParameterLocation.Header,
                    Required = attribute.IsRequired,
                    Schema = new OpenApiSchema { Type = "string" }
                });
            }
        }
    }
}
