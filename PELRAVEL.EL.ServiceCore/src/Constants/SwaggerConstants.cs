/*
 * Swagger routing strings built from "api-version", giving "[api-version]" and "?api-version=".
 */
namespace PELRAVEL.EL.ServiceCore.Constants;

public static class SwaggerConstants
{
    private const string ApiVersion = "api-version";

    public const string ApiVersionParam = $"[{ApiVersion}]";

    public const string ApiVersionQueryString = $"?{ApiVersion}=";

    public const string SwaggerPath = "/swagger";
}
