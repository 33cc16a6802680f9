/*
 * Swagger settings: allowed networks as a string, the Newtonsoft flag, and an optional SwaggerGen
 * callback.
 */
using Swashbuckle.AspNetCore.SwaggerGen;
using System;

namespace PELRAVEL.EL.ServiceCore.Configuration;

public class SwaggerConfiguration
{
    public string AllowedNetworks{ get; init; }

    public bool IsNewtonsoftJsonUsed { get; init; }

    public Action<SwaggerGenOptions>? AdditionalConfigSetUp { get; init; } = null;
}
