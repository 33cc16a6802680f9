/*
 * Wires the PostgreSQL persistence layer into dependency injection. It reads DatabaseConfiguration
 * from configuration, registers EcmContext on Npgsql, and registers each repository and the unit
 * of work as scoped. Within one scope they resolve against the same context instance.
 * PostgreSqlConfigure is shared with the design-time factory, so migrations created by tools and
 * those applied at run time use the same history table.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using PELRAVEL.EL.EncryptedContentManagement.Application.Configuration;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using PELRAVEL.EL.EncryptedContentManagement.Persistence.PostgreSql.Data;
using PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Data.Repositories;
using PELRAVEL.EL.EncryptedContentManagement.Persistence.PostgreSql.Data.Repositories;
using Npgsql.EntityFrameworkCore.PostgreSQL.Infrastructure;

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.PostgreSql.Extensions;

public static class DependencyRegistration
{
    /// <summary>
    /// Migration history lives in this table in the context's default schema, not in EF Core's
    /// default __EFMigrationsHistory.
    /// </summary>
    private static readonly string MigrationTableName = "__EncryptedContentManagementMigrationsHistory";

    internal static void PostgreSqlConfigure(this NpgsqlDbContextOptionsBuilder builder)
    {
        builder.MigrationsHistoryTable(MigrationTableName, EcmContext.DefaultDbSchema);
    }

    public static IServiceCollection AddPostgreSqlEfPersistence(this IServiceCollection services, IConfiguration configuration)
    {
        // BindNonPublicProperties lets the binder fill properties whose setters are not public. A
        // missing section yields null here.
        var databaseConfiguration = configuration.GetSection(nameof(DatabaseConfiguration)).Get<DatabaseConfiguration>(o =>
        {
            o.BindNonPublicProperties = true;
        });

        // The options are scoped as well as the context, so they are built anew for each scope.
        services.AddDbContext<EcmContext>(options =>
        {
            options.UseNpgsql(databaseConfiguration.ConnectionString, builder =>
            {
                builder.PostgreSqlConfigure();
            });
        }, contextLifetime: ServiceLifetime.Scoped, optionsLifetime: ServiceLifetime.Scoped);

        services.AddScoped<IRecordingEventRepository, RecordingEventRepository>();
        services.AddScoped<IAssetRepository, AssetRepository>();
        services.AddScoped<IDvrKeyRepository, DvrKeyRepository>();
        services.AddScoped<IElKeyRepository, ElKeyRepository>();
        services.AddScoped<IStateCaptureRepository, StateCaptureRepository>();
        services.AddScoped<IDeviceRegistrationRepository, DeviceRegistrationRepository>();
        services.AddScoped<IUnitOfWork, Data.UnitOfWork>();

        return services;
    }
}
