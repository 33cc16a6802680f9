/*
 * Defines the EF Core model for the encrypted-content store. The context exposes sets for
 * recording events, assets, keys and device registrations, places them in the ecm schema, and
 * picks up per-entity mappings from configuration classes in this assembly. A separate design-time
 * factory builds the same context for EF tooling and shares the SQL Server setup from
 * DependencyRegistration, so migrations use the same history table as runtime.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.EntityFrameworkCore.Infrastructure;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Assets;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Devices;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Keys;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents;
using PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Extensions;
using System.Reflection;

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Data
{
    public class EcmContext : DbContext
    {
        public EcmContext(DbContextOptions<EcmContext> options) : base(options) { }
        
        public DbSet<RecordingEvent> RecordingEvents { get; set; }
        public DbSet<RecordingEventStream> RecordingEventStreams { get; set; }
        public DbSet<RecordingEventTag> RecordingEventTags { get; set; }
        public DbSet<Asset> Assets { get; set; }
        public DbSet<DvrKey> DvrKeys { get; set; }
        public DbSet<ElKey> ElKeys { get; set; }
        public DbSet<DeviceRegistration> DeviceRegistrations { get; set; }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            static void SqlSchemeChanger(ModelBuilder m)
            {
                m.HasDefaultSchema(DefaultDbSchema);
            }

            // The default schema is set first, so any table without its own schema lands in ecm.
            // Configurations applied afterwards can still name a different schema per entity.
            SqlSchemeChanger(modelBuilder);

            modelBuilder.ApplyConfigurationsFromAssembly(typeof(EcmContext).Assembly);
        }

        private static readonly string DefaultDbSchema = "ecm";
    }

    internal class EcmContextFactory : IDesignTimeDbContextFactory<EcmContext>
    {
        public EcmContext CreateDbContext(string[] args)
        {
            // No connection string is set here; only the migrations history table option is
            // applied, matching the runtime registration.
            var builder = new DbContextOptionsBuilder<EcmContext>();
            builder.UseSqlServer(DependencyRegistration.SqlServerConfigure);
            return new EcmContext(builder.Options);
        }
    }
}
