/*
 * Registers the request-context services: one accessor instance shared under its class and
 * interface, a scoped IRequestContext that takes whatever context the accessor holds when a scope
 * first resolves it, and a transient initializer. TryAdd calls keep any earlier registration of
 * the same service.
 */
using PELRAVEL.DM.EncryptedContentManagement.Context.Interfaces;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Context;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace PELRAVEL.DM.EncryptedContentManagement.Context.Extensions
{
    public static class DependencyRegistrationExtensions
    {
        public static IServiceCollection AddRequestContext(this IServiceCollection services)
        {
            // RequestContextAccessor
            services.TryAddSingleton<RequestContextAccessor>();
            services.TryAddSingleton<IRequestContextAccessor>(p => p.GetRequiredService<RequestContextAccessor>());

            // RequestContext
            services.TryAddScoped<IRequestContext>(p => p.GetRequiredService<IRequestContextAccessor>().RequestContext);

            // RequestContextInitializer
            services.TryAddTransient<IRequestContextInitializer, RequestContextInitializer>();
            
            return services;
        }
    }
}
