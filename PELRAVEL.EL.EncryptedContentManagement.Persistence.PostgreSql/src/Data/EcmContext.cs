using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Assets;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Devices;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Keys;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents;
using System.Reflection;

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.PostgreSql.Data;
public class EcmContext(DbContextOptions<EcmContext> options) : DbContext(options)
{
    internal static readonly string DefaultDbSchema = "ecm";
    public DbSet<RecordingEvent> RecordingEvents { get; set; }
    public DbSet<RecordingEventStream> RecordingEventStreams { get; set; }
    public DbSet<RecordingEventTag> RecordingEventTags { get; set; }
    public DbSet<Asset> Assets { get; set; }
    public DbSet<DvrKey> DvrKeys { get; set; }
    public DbSet<ElKey> ElKeys { get; set; }
    public DbSet<DeviceRegistration> DeviceRegistrations { get; set; }
    /// <summary>
    /// Tables without an explicit schema go into ecm.
    /// </summary>
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.HasDefaultSchema(DefaultDbSchema);

        // Picks up every IEntityTypeConfiguration in this assembly. A new configuration class is
        // applied without being registered here.
        modelBuilder.ApplyConfigurationsFromAssembly(typeof(EcmContext).Assembly);
    }

    /// <summary>
    /// DateTime values are stored as given, whatever their Kind, as SQL Server's datetime2 keeps
    /// them: timestamp with time zone (the Npgsql default) takes UTC values only, and timestamp
    /// without time zone refuses UTC ones unless their Kind is dropped first.
    /// </summary>
    protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
    {
        configurationBuilder.Properties<DateTime>()
            .HaveColumnType("timestamp without time zone")
            .HaveConversion<UnspecifiedKindConverter>();
    }

    private class UnspecifiedKindConverter() : ValueConverter<DateTime, DateTime>(
        v => DateTime.SpecifyKind(v, DateTimeKind.Unspecified), v => v);
}
