/*
 * Maps RecordingEventStream for the PostgreSQL store: each stream needs a parent recording event,
 * reached through its Streams collection, names are capped at 255 characters, and StreamNumber is
 * indexed without a uniqueness rule.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents;

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.PostgreSql.Data.EntityTypeConfigurations;

internal class RecordingEventStreamEntityTypeConfiguration : IEntityTypeConfiguration<RecordingEventStream>
{
    public void Configure(EntityTypeBuilder<RecordingEventStream> builder)
    {
        builder.HasOne(e => e.RecordingEvent).WithMany(e => e.Streams).IsRequired();
        builder.Property(e => e.Name).HasMaxLength(255);
        builder.HasIndex(e => e.StreamNumber);
    }
}
