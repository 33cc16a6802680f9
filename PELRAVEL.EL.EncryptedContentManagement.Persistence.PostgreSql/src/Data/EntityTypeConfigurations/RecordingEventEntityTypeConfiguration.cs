/*
 * Maps recording events to PostgreSQL: length limits on four strings, a unique (Reid, AgencyId)
 * index, and a one-to-many link from an event to its Files, whose inverse navigation is
 * RecordingEvent.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents;

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.PostgreSql.Data.EntityTypeConfigurations;

internal class RecordingEventEntityTypeConfiguration : IEntityTypeConfiguration<RecordingEvent>
{
    public void Configure(EntityTypeBuilder<RecordingEvent> builder)
    {
        builder.Property(e => e.Reid).IsRequired().HasMaxLength(100);
        builder.Property(e => e.ResourcePath).HasMaxLength(100);
        builder.Property(p => p.TimeZone).HasMaxLength(255);
        builder.Property(e => e.DeviceSerialNumber).HasMaxLength(50);

        // Saving a second event with the same Reid in the same agency fails; the same Reid in
        // another agency is accepted.
        builder.HasIndex(e => new { e.Reid, e.AgencyId }).IsUnique();

        builder.HasMany(e => e.Files).WithOne(e => e.RecordingEvent);
    }
}
