/*
 * Registers the settings, storage, job client and worker server for background jobs, choosing
 * PostgreSQL or SQL Server storage from the bound DatabaseConfiguration. The two cleanup and
 * key-rotation settings objects are bound from configuration and registered as singletons. The
 * storage choice is made inside the AddHangfire callback, so it is evaluated only when the
 * container builds the Hangfire configuration, with the provider passed to the caller's connection
 * factory. The same flags later decide which IBackgroundJobClient replaces the default one. A job
 * filter attached there carries request context from enqueuing code into the worker.
 */
using Hangfire;
using Hangfire.Common;
using Hangfire.InMemory;
using Hangfire.PostgreSql;
using Hangfire.PostgreSql.Factories;
using Hangfire.SqlServer;
using PELRAVEL.EL.EncryptedContentManagement.Application.Configuration;
using PELRAVEL.EL.EncryptedContentManagement.Application.Helpers;
using PELRAVEL.EL.EncryptedContentManagement.Hangfire.Services;
using PELRAVEL.EL.EncryptedContentManagement.Application.Housekeeping;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System;
using PELRAVEL.EL.Hangfire.Extensions;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Context;
using PELRAVEL.DM.EncryptedContentManagement.Context.Interfaces;
using PELRAVEL.EL.EncryptedContentManagement.Hangfire.Filters;
using System.Data.Common;

namespace PELRAVEL.EL.EncryptedContentManagement.Hangfire.Extensions
{
    /// <summary>
    /// Holds the single startup extension that wires background job processing into the service
    /// collection.
    /// </summary>
    public static class DependencyRegistrationExtensions
    {
        /// <summary>
        /// The caller supplies the SQL Server connection, which is invoked with the current
        /// provider each time a storage is built.
        /// </summary>
        public static IServiceCollection AddHangfire(this IServiceCollection services, IConfiguration configuration, Func<IServiceProvider, DbConnection> dbConnectionFactory)
        {
            // A missing section makes Get return null, which AddSingleton rejects with an
            // ArgumentNullException at startup.
            var eventConfiguration = configuration.GetSection("EventCleanupConfiguration").Get<EventCleanupConfiguration>();
            services.AddSingleton(eventConfiguration);

            // Bound and registered the same way as the cleanup settings, so the section must
            // exist.
            var keyRotationConfiguration = configuration.GetSection("KeyRotationConfiguration").Get<KeyRotationConfiguration>();
            services.AddSingleton(keyRotationConfiguration);

            // https://docs.hangfire.io/en/latest/configuration/using-sql-server.html
            var hangfireSqlServerOptions = new SqlServerStorageOptions()
            {
                CommandTimeout = TimeSpan.FromMinutes(5),            // Default is TimeSpan.FromMinutes(1)
                CommandBatchMaxTimeout = TimeSpan.FromMinutes(5),    // Default is TimeSpan.FromMinutes(5)
                SlidingInvisibilityTimeout = TimeSpan.FromMinutes(5),// Enabling "IsolationLevel.Serializable"
                QueuePollInterval = TimeSpan.FromSeconds(1),         // Default is TimeSpan.Zero in Hangfire.SqlServer 1.7.0
                UseRecommendedIsolationLevel = true,                 // Fixed!
                DisableGlobalLocks = true,                           // Migration to Schema 7 is required  
                PrepareSchemaIfNecessary = false                     //// if schema already migrated from another site via PowerShell script
            };
            // https://stackoverflow.com/questions/75569057/problem-with-hangfireserviceextensions-addhangfireasp-net-core
            //https://docs.hangfire.io/en/latest/migration-guide/migrating-to-hangfire-17.html
            services.AddSingleton(hangfireSqlServerOptions);
            // Bound eagerly, so both storage flags are fixed when this method runs rather than
            // when services are resolved.
            var databaseConfiguration = configuration.GetSection("DatabaseConfiguration")
                .Get<DatabaseConfiguration>(o => o.BindNonPublicProperties = true);

            // BindNonPublicProperties is required for UseDatabaseStorage
            services.AddHangfire((provider, x) =>
            {
                // Jobs carry the request context of the request that created them.
                x.UseFilter(new ContextFilterAttribute(provider.GetRequiredService<IRequestContextAccessor>(), provider.GetRequiredService<IRequestContextInitializer>()));
                // Jobs enqueued on IMediator take their request as IRequest<T>: the stored argument
                // names its type so the worker can rebuild it.
                x.UseSerializerSettings(new Newtonsoft.Json.JsonSerializerSettings { TypeNameHandling = Newtonsoft.Json.TypeNameHandling.Objects });
                // UsePostgreSql alone picks the storage for the server, whatever
                // UseDatabaseStorage says.
                if(databaseConfiguration.UsePostgreSql)
                {
                    // PostgreSQL storage opens its own connections from the configured connection
                    // string, not from the supplied factory.
                    x.UsePostgreSqlStorage(c =>
                    c.UseConnectionFactory(new NpgsqlConnectionFactory(
                        databaseConfiguration.ConnectionString,
                        new PostgreSqlStorageOptions(), null)));
                }
                else
                {
                    // The SQL Server storage gets one connection from the factory, together with
                    // the options registered above.
                    x.UseStorage(new SqlServerStorage(dbConnectionFactory.Invoke(provider), hangfireSqlServerOptions));
                }
            });
            services.AddHangfireCorrelationIdPropagation();
            // The state capture send job is enqueued on this interface.
            services.AddTransient<IStateCapturesService, StateCapturesService>();
            // When UseDatabaseStorage is set, a transient client is added after AddHangfire's own,
            // and single-service resolution returns the last registration; each resolve builds a
            // new storage and connection.
            if (databaseConfiguration.UseDatabaseStorage && !databaseConfiguration.UsePostgreSql)
                services.AddTransient<IBackgroundJobClient>(p => 
                new BackgroundJobClient(new SqlServerStorage(dbConnectionFactory.Invoke(p), p.GetService<SqlServerStorageOptions>()),p.GetService<IJobFilterProvider>()));
            else if(databaseConfiguration.UseDatabaseStorage)
            {
                // The PostgreSQL client resolves the same job filter provider, so the context
                // filter still runs on enqueue.
                services.AddTransient<IBackgroundJobClient>(p =>
                new BackgroundJobClient(new PostgreSqlStorage(
                        new NpgsqlConnectionFactory(
                        databaseConfiguration.ConnectionString,
                        new PostgreSqlStorageOptions(), null)), 
                        p.GetService<IJobFilterProvider>()));
            }
                
            // https://github.com/HangfireIO/Hangfire/issues/2046  ("Server already assigned for queue 'default'")
            services.AddHangfireServer(options => { options.WorkerCount = 2; });
            // Returning the same collection lets further registrations chain on it.
            return services;
        }
    }
}
