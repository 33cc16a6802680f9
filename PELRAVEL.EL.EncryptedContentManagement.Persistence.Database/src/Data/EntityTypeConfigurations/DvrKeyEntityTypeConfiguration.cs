/*
 * Maps DvrKey to its table for EF Core: a database-generated key, required varchar columns for
 * device identity and the encrypted public key, the owned KeyMetadata stored in the same row, and
 * an index on the serial number.
 */
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Keys;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Metadata;

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Data.EntityTypeConfigurations;

internal class DvrKeyEntityTypeConfiguration : IEntityTypeConfiguration<DvrKey>
{
    public void Configure(EntityTypeBuilder<DvrKey> builder)
    {
        // NEWSEQUENTIALID() makes SQL Server fill the key with ordered GUIDs on insert, so EF Core
        // sends no value for it.
        builder.Property(e => e.Id)
            .HasDefaultValueSql("NEWSEQUENTIALID()")
            .ValueGeneratedOnAdd();
        builder.Property(e => e.DeviceSerialNumber)
            .IsRequired()
            .HasColumnType("varchar(150)");
        builder.Property(e => e.DeviceId)
            .IsRequired()
            .HasColumnType("varchar(150)");
        builder.Property(e => e.EncryptedPublicKey)
            .IsRequired()
            .HasColumnType("varchar(max)");

        // Without HasColumnName, owned columns would get names like KeyMetadata_Hash; with it,
        // renaming a KeyMetadata member also renames its column.
        builder.OwnsOne(x => x.KeyMetadata, ownerBuilder =>
        {
            ownerBuilder
                .Property(e => e.Hash)
                    .HasColumnName(nameof(KeyMetadata.Hash))
                    .HasColumnType("varchar(1024)")
                    .IsRequired();

            ownerBuilder
            .Property(e => e.Version)
                .HasColumnName(nameof(KeyMetadata.Version))
                .IsRequired();

            ownerBuilder
                .Property(e => e.Force)
                    .HasColumnName(nameof(KeyMetadata.Force))
                    .IsRequired();


            ownerBuilder
                .Property(e => e.Date)
                    .HasColumnName(nameof(KeyMetadata.Date))
                    .IsRequired();
        });

        // The index is not unique, so several keys may share one serial number.
        builder.HasIndex(x => x.DeviceSerialNumber);
    }
}
