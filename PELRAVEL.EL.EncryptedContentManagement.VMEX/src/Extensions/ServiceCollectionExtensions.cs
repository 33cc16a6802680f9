/*
 * Registers this service's dependencies. It adds the shared services, then a relational
 * persistence provider chosen by configuration together with Hangfire on that same provider. It
 * then adds the deployment-specific implementations for firmware access, file storage and storage
 * location. Startup calls AddCommonServices before AddVmexSpecificServices, so where both register
 * the same interface, the later registration is the one resolved as a single service.
 */
using System.Data.Common;
using Microsoft.EntityFrameworkCore;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using PELRAVEL.EL.EncryptedContentManagement.Common.Extensions;
using PELRAVEL.EL.EncryptedContentManagement.Hangfire.Extensions;
using PELRAVEL.EL.EncryptedContentManagement.LocalStorage;
using PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Extensions;
using PELRAVEL.EL.EncryptedContentManagement.Persistence.File.Interfaces;
using PELRAVEL.EL.EncryptedContentManagement.Persistence.File.LocalStorage;
using PELRAVEL.EL.EncryptedContentManagement.Persistence.PostgreSql.Extensions;
using PELRAVEL.EL.EncryptedContentManagement.VMEX.Storage;

namespace PELRAVEL.EL.EncryptedContentManagement.VMEX.Extensions;

[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddCommonServices(this IServiceCollection services, IConfiguration configuration, bool isCloud)
    {
        services.AddServices(configuration);
        services.AddDatabaseRelatedServices(configuration);
        return services;
    }

    private static IServiceCollection AddDatabaseRelatedServices(this IServiceCollection services, IConfiguration configuration)
    {
        // A missing key reads as false, so the SQL Server branch is taken unless PostgreSQL is
        // switched on explicitly.
        var usePostgresql = configuration.GetValue<bool>("DatabaseConfiguration:UsePostgreSql");

        if (usePostgresql)
        {
            services.AddPostgreSqlEfPersistence(configuration);
            // Hangfire gets a factory rather than a connection: it resolves the EF context of the
            // chosen provider and reuses its DbConnection, so jobs run against the same database
            // as the persistence layer.
            services.AddHangfire(configuration, p => p.GetRequiredService<Persistence.PostgreSql.Data.EcmContext>().Database.GetDbConnection());
        }
        else
        {
            services.AddMsSqlEfPersistence(configuration);
            // Same pattern as the PostgreSQL branch, but resolving the SQL Server context type, so
            // the context and the persistence registration always match.
            services.AddHangfire(configuration, p => p.GetRequiredService<Persistence.Database.Data.EcmContext>().Database.GetDbConnection());
        }

        return services;
    }

    public static IServiceCollection AddVmexSpecificServices(this IServiceCollection services)
    {
        // The mock holds no state, so one singleton instance serves every caller.
        services.AddSingleton<FirmwareService.Client.V2.Interfaces.IEncryptedFirmwareServiceHttpClient, FirmwareServiceMockClient>();

        // Startup.Configure enumerates every IContainerInitializer and runs each one before the
        // request pipeline is built.
        services.AddTransient<IContainerInitializer, LocalDirectoryInitializer>();
        services.AddTransient<IFileRepository, LocalStorage.LocalStorage>();
        // As a singleton it captures the LocalStorageSettings instance once, on first resolution,
        // and keeps it for the process lifetime.
        services.AddSingleton<IStorageLocationResolver, VmexStorageResolver>();

        services.AddOnPremCertificateForwarding();
        services.AddOnPremHeaderForwarding();

        return services;
    }
}
