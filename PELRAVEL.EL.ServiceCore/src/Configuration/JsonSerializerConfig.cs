/*
 * Selects the JSON serializer and System.Text.Json case sensitivity.
 */
namespace PELRAVEL.EL.ServiceCore.Configuration;

public readonly struct JsonSerializerConfig
{
    public bool UseNewtonsoftJson { get; init; }

    public bool SystemTextJsonPropertyNameCaseInsensitive { get; init; }
}
