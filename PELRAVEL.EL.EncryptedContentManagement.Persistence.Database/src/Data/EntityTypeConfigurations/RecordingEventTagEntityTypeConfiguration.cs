/*
 * Maps RecordingEventTag for EF Core: a database-generated key, a required link to its recording
 * event, and required field/value pairs of at most 255 characters.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Metadata;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents;

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Data.EntityTypeConfigurations;

internal class RecordingEventTagEntityTypeConfiguration : IEntityTypeConfiguration<RecordingEventTag>
{
    public void Configure(EntityTypeBuilder<RecordingEventTag> builder)
    {
        builder.Property(e => e.Id)
            .HasDefaultValueSql("NEWSEQUENTIALID()")
            .ValueGeneratedOnAdd();

        // IsRequired makes the foreign key non-nullable, so every tag belongs to a recording
        // event, which reaches its tags through Tags.
        builder.HasOne(e => e.RecordingEvent)
            .WithMany(e => e.Tags)
            .IsRequired();
        builder.Property(e => e.Field)
            .HasMaxLength(255)
            .IsRequired();
        builder.Property(e => e.Value)
            .HasMaxLength(255)
            .IsRequired();
    }
}
