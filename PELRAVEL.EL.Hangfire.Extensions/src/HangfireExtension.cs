/*
 * Registers Hangfire's job performer, job factory and state changer. The performer and state
 * changer are Hangfire's own implementations wrapped by CustomBackgroundJobPerformer and
 * CustomBackgroundJobStateChanger. Every registration uses TryAdd, so it only takes effect when
 * nothing is registered yet for that service type.
 */
using Hangfire;
using Hangfire.Client;
using Hangfire.Common;
using Hangfire.Server;
using Hangfire.States;

using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;

using PELRAVEL.EL.Hangfire.Extensions.Filters;

using System.Threading.Tasks;

using BackgroundJobFactory = Hangfire.Client.BackgroundJobFactory;

namespace PELRAVEL.EL.Hangfire.Extensions
{
    public static class HangfireExtension
    {
        public static IServiceCollection AddHangfireCorrelationIdPropagation(this IServiceCollection services)
        {
            // The loggers are registered so the factories below can resolve them, while TryAdd
            // leaves any existing logger registration in place.
            services.TryAddSingleton<ILogger<CustomBackgroundJobPerformer>, Logger<CustomBackgroundJobPerformer>>();
            services.TryAddSingleton<ILogger<CustomBackgroundJobStateChanger>, Logger<CustomBackgroundJobStateChanger>>();

            // HeaderPropagationValues is optional. GetService returns null when header propagation
            // is not registered, and the performer then skips writing the header.
            services.TryAddSingleton<IBackgroundJobPerformer>(x =>
                new CustomBackgroundJobPerformer(new BackgroundJobPerformer(
                    x.GetRequiredService<IJobFilterProvider>(), x.GetRequiredService<JobActivator>(), TaskScheduler.Default),
                    x.GetService<Microsoft.AspNetCore.HeaderPropagation.HeaderPropagationValues>(),
                    x.GetRequiredService<ILogger<CustomBackgroundJobPerformer>>()));

            services.TryAddSingleton<IBackgroundJobFactory>(x =>
                new BackgroundJobFactory(x.GetRequiredService<IJobFilterProvider>()));

            services.TryAddSingleton<IBackgroundJobStateChanger>(x =>
                new CustomBackgroundJobStateChanger(new BackgroundJobStateChanger(x.GetRequiredService<IJobFilterProvider>()),
                    x.GetRequiredService<ILogger<CustomBackgroundJobStateChanger>>()));

            return services;
        }

        /// <summary>
        /// Registers one UseAgencyIdAndCorIdFromHeaderFilter instance, built with the given
        /// IHttpContextAccessor, as a global Hangfire filter.
        /// </summary>
        public static IGlobalConfiguration AddAgencyIdAndCorIdHeaderPropagation(this IGlobalConfiguration configuration, IHttpContextAccessor contextAccessor)
        {
            configuration.UseFilter(new UseAgencyIdAndCorIdFromHeaderFilter(contextAccessor));
            return configuration;
        }
    }
}
