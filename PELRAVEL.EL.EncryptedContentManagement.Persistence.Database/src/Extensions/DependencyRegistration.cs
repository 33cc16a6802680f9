/*
 * Wires the SQL Server persistence layer into dependency injection. It reads the database settings
 * and registers EcmContext with a scoped lifetime, then registers each repository and the unit of
 * work as scoped too. Keeping them all scoped means one scope shares one context, which UnitOfWork
 * relies on to commit repository changes together. SqlServerConfigure is also used by the
 * design-time factory, so runtime and migrations agree on the history table.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using PELRAVEL.EL.EncryptedContentManagement.Application.Configuration;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Data;
using PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Data.Repositories;

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Extensions
{
    public static class DependencyRegistration
    {
        /// <summary>
        /// A dedicated history table name keeps this context's migration records apart from EF
        /// Core's default history table.
        /// </summary>
        private static readonly string MigrationTableName = "__EncryptedContentManagementMigrationsHistory";
        
        internal static void SqlServerConfigure(this SqlServerDbContextOptionsBuilder builder)
        {
            builder.MigrationsHistoryTable(MigrationTableName);
        }

        public static IServiceCollection AddMsSqlEfPersistence(this IServiceCollection services, IConfiguration configuration)
        {
            // BindNonPublicProperties lets the binder fill settings whose setters are not public.
            var config = configuration.GetSection(nameof(DatabaseConfiguration))
                .Get<DatabaseConfiguration>(o => o.BindNonPublicProperties = true);

            services.AddDbContext<EcmContext>(
                options =>
                {
                    options.UseSqlServer(config.ConnectionString, b => SqlServerConfigure(b));
                },
                ServiceLifetime.Scoped,
                ServiceLifetime.Scoped);

            services.AddScoped<IRecordingEventRepository, RecordingEventRepository>();
            services.AddScoped<IAssetRepository, AssetRepository>();
            services.AddScoped<IDvrKeyRepository, DvrKeyRepository>();
            services.AddScoped<IElKeyRepository, ElKeyRepository>();
            services.AddScoped<IStateCaptureRepository, StateCaptureRepository>();
            services.AddScoped<IDeviceRegistrationRepository, DeviceRegistrationRepository>();

            services.AddScoped<IUnitOfWork, UnitOfWork>();

            return services;
        }
    }
}
