/*
 * Holds service-registration options; currently only the JSON serializer choice.
 */
namespace PELRAVEL.EL.ServiceCore.Configuration;

public class ServiceInitializationConfig
{
    public JsonSerializerConfig JsonSerializerConfig { get; init; }
}
