using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Assets;

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.PostgreSql.Data.EntityTypeConfigurations;

internal class AssetEntityTypeConfiguration : IEntityTypeConfiguration<Asset>
{
    public void Configure(EntityTypeBuilder<Asset> builder)
    {
        builder.Property(e => e.Filename).IsRequired().HasMaxLength(255);
        builder.Property(e => e.FileExtension).IsRequired().HasMaxLength(10);
        builder.Property(e => e.MediaType).IsRequired().HasMaxLength(255);
        builder.Property(e => e.DigitalHash).HasMaxLength(500);

        builder.OwnsOne(e => e.Error, ownerBuilder =>
        {
            ownerBuilder.Property(e => e.Type).HasMaxLength(100);
            ownerBuilder.Property(e => e.Message).HasMaxLength(255);
        });

        // One asset per file name within an event or stream; as in SQL Server, a missing event or
        // stream counts as one value, so NULLs are not distinct here.
        builder.HasIndex("Filename", "RecordingEventId", "StreamId").IsUnique().AreNullsDistinct(false);
    }
}
