/*
 * Makes each tag belong to exactly one recording event, reached through that event's Tags, with
 * Field and Value both required and limited to 255 characters.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents;

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.PostgreSql.Data.EntityTypeConfigurations;

internal class RecordingEventTagEntityTypeConfiguration : IEntityTypeConfiguration<RecordingEventTag>
{
    public void Configure(EntityTypeBuilder<RecordingEventTag> builder)
    {
        // IsRequired makes RecordingEventId non-nullable, and EF's default for a required
        // relationship is cascade delete, as the migration's foreign key shows.
        builder.HasOne(e => e.RecordingEvent).WithMany(e => e.Tags).IsRequired();
        builder.Property(e => e.Field).HasMaxLength(255).IsRequired();
        builder.Property(e => e.Value).HasMaxLength(255).IsRequired();
    }
}
