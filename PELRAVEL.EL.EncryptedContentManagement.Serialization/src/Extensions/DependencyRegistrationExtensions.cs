/*
 * Registers the JSON serializer, the JSON deserializer and their content-type factories with the
 * dependency container, so callers can inject one directly or pick one by content type.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Serialization;
using PELRAVEL.EL.EncryptedContentManagement.Serialization.Factories;
using PELRAVEL.EL.EncryptedContentManagement.Serialization.Json;

using Microsoft.Extensions.DependencyInjection;

namespace PELRAVEL.EL.EncryptedContentManagement.Serialization.Extensions
{
    public static class DependencyRegistrationExtensions
    {
        public static IServiceCollection AddSerialization(this IServiceCollection services)
        {
            // Transient lifetime means every resolution builds a new instance; the method returns
            // the same collection so registrations can be chained.
            services.AddTransient<IDeserializer, JsonDeserializer>();
            services.AddTransient<IDeserializerFactory, DeserializerFactory>();

            services.AddTransient<ISerializer, JsonSerializer>();
            services.AddTransient<ISerializerFactory, SerializerFactory>();
            return services;
        }
    }
}
