/*
 * Registers dashboard authorization filters and maps the Hangfire dashboard. Each Add method
 * registers one filter type plus the shared memory cache and authorization data resolver. The IP
 * and TOTP variants also register a validator built from the settings. ConfigureHangfireDashboard
 * is called after these registrations: it resolves the registered filters, keeps one instance per
 * filter type and serves the dashboard at /hf-dashboard, read-only unless the caller has
 * full-control access.
 */
using Hangfire;
using Hangfire.Dashboard;

using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

using PELRAVEL.EL.Hangfire.Extensions.Filters.Dashboard;
using PELRAVEL.EL.Hangfire.Extensions.Filters.Dashboard.Utils;
using PELRAVEL.EL.Hangfire.Extensions.Settings;
using PELRAVEL.EL.Hangfire.Extensions.Validators;

using System;
using System.Collections.Generic;
using System.Linq;

namespace PELRAVEL.EL.Hangfire.Extensions
{
    public static class DashboardExtensions
    {
        /// <summary>
        /// This registers all three filters, so settings needs non-null AllowedNetworks and
        /// TotpSecret, otherwise an InvalidOperationException is thrown.
        /// </summary>
        public static IServiceCollection AddDefaultDashboardAuthorization(this IServiceCollection services, DashboardAuthorizationSettings settings)
        {
            services.AddUserIdDashboardAuthorization();
            services.AddIpAddressDashboardAuthorization(settings);
            services.AddTotpDashboardAuthorization(settings);
            return services;
        }

        public static IServiceCollection AddUserIdDashboardAuthorization(this IServiceCollection services)
        {
            services.TryAddBasicDashboardAuthorizationServices();
            // AddSingleton rather than TryAdd lets several filter types stack. Repeated calls add
            // duplicates, which ConfigureHangfireDashboard removes with DistinctBy.
            services.AddSingleton<IDashboardAuthorizationFilter, UserIdAuthorizationFilter>();
            return services;
        }

        public static IServiceCollection AddIpAddressDashboardAuthorization(this IServiceCollection services, DashboardAuthorizationSettings settings)
        {
            if (settings.AllowedNetworks == null)
            {
                throw new InvalidOperationException("AllowedNetworks setting is null");
            }
            services.TryAddBasicDashboardAuthorizationServices();
            // TryAdd keeps the first validator, so a later call with different AllowedNetworks
            // does not replace it.
            services.TryAddSingleton<IRemoteIpValidator>(p => new RemoteIpValidator(settings.AllowedNetworks));
            services.AddSingleton<IDashboardAuthorizationFilter, IpAddressAuthorizationFilter>();
            return services;
        }

        public static IServiceCollection AddTotpDashboardAuthorization(this IServiceCollection services, DashboardAuthorizationSettings settings)
        {
            if (settings.TotpSecret == null)
            {
                throw new InvalidOperationException("TotpSecret setting is null");
            }

            services.TryAddBasicDashboardAuthorizationServices();
            services.TryAddSingleton<ITotpValidator>(p => new TotpValidator(settings.TotpSecret));
            services.AddSingleton<IDashboardAuthorizationFilter, TotpAuthorizationFilter>();
            return services;
        }

        public static void ConfigureHangfireDashboard(this IApplicationBuilder app, IServiceProvider services,
            DashboardSettings dashboardSettings)
        {
            // DistinctBy keeps the first instance of each filter type, so calling
            // AddDefaultDashboardAuthorization together with a single Add method still applies
            // each check once.
            var authFilters = services.GetRequiredService<IEnumerable<IDashboardAuthorizationFilter>>()
                .DistinctBy(x => x.GetType());
            var asyncAuthFilters = services.GetRequiredService<IEnumerable<IDashboardAsyncAuthorizationFilter>>()
                .DistinctBy(x => x.GetType());

            app.UseEndpoints(endpoints =>
            {
                // Each request sees a read-only dashboard unless
                // IsUserAuthorizedForFullControlAccess returns true. StatsPollingInterval is in
                // milliseconds, so stats refresh every 10 seconds.
                endpoints.MapHangfireDashboard("/hf-dashboard", new DashboardOptions
                {
                    Authorization = authFilters,
                    AsyncAuthorization = asyncAuthFilters,
                    DashboardTitle = dashboardSettings.Title ?? "Hangfire Dashboard",
                    IsReadOnlyFunc = ctx => !ctx.IsUserAuthorizedForFullControlAccess(
                        dashboardSettings.PowerUsers,
                        dashboardSettings.FullControl),
                    StatsPollingInterval = 10000
                });
            });
        }

        /// <summary>
        /// FullControl grants access to every caller. Otherwise the userid cookie must be present
        /// and listed in powerUsers, with an exact, case-sensitive match. Example: powerUsers
        /// ["u1"] with cookie userid=u1 gives full control, while a missing cookie or null
        /// powerUsers gives read-only.
        /// </summary>
        private static bool IsUserAuthorizedForFullControlAccess([global::Hangfire.Annotations.NotNull] this DashboardContext context,
            string[] powerUsers,
            bool fullControl)
        {
            var httpContext = context.GetHttpContext();

            if (fullControl)
            {
                return true;
            }

            if (httpContext.Request?.Cookies?.ContainsKey("userid") == false)
            {
                return false;
            }

            var userId = httpContext.Request.Cookies["userid"];

            if (powerUsers == null)
            {
                return false;
            }

            return powerUsers.Contains(userId);
        }

        private static IServiceCollection TryAddBasicDashboardAuthorizationServices(this IServiceCollection services)
        {
            // Every Add method calls this. AddMemoryCache and TryAddSingleton skip services
            // already registered, so repeated calls register these once.
            services.AddMemoryCache();
            services.TryAddSingleton<IAuthorizationDataResolver, AuthorizationDataResolver>();
            return services;
        }
    }
}
