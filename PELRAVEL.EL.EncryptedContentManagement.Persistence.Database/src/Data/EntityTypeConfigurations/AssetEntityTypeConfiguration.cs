/*
 * Maps Asset onto its table for Entity Framework Core. Required string columns get length caps.
 * The key defaults to a server-side sequential GUID. The owned Error value is stored as two
 * varchar columns in the same table. A unique index over Filename, RecordingEventId and StreamId
 * is created with its filter cleared.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Assets;

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Data.EntityTypeConfigurations
{
    internal class AssetEntityTypeConfiguration : IEntityTypeConfiguration<Asset>
    {
        public void Configure(EntityTypeBuilder<Asset> builder)
        {
            // Id is filled in by the database on insert through NEWSEQUENTIALID(), a SQL Server
            // function.
            builder.Property(e => e.Id).ValueGeneratedOnAdd().HasDefaultValueSql("NEWSEQUENTIALID()");
            builder.Property(e => e.Filename).IsRequired().HasMaxLength(255);
            builder.Property(e => e.FileExtension).IsRequired().HasMaxLength(10);
            builder.Property(e => e.MediaType).IsRequired().HasMaxLength(255);
            // DigitalHash is not marked required, so the column accepts null.
            builder.Property(e => e.DigitalHash).HasColumnType("varchar(500)");

            builder.OwnsOne(e => e.Error, ownerBuilder => {
                ownerBuilder.Property(e => e.Type).HasColumnType("varchar(100)");
                ownerBuilder.Property(e => e.Message).HasColumnType("varchar(255)");
            });

            // explicit unique index required due to how this entity handles trimmed records, and to avoid `MAX` length index constraints on filename
            builder.HasIndex(
                "Filename", "RecordingEventId", "StreamId"
            ).IsUnique().HasFilter(null);
        }
    }
}
