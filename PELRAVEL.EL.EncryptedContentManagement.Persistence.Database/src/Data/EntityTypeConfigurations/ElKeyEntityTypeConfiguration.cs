/*
 * Maps ElKey to its table for EF Core much like the device key mapping, with the same sequential
 * GUID key, but stores encrypted private and public keys in varchar(max) columns and indexes
 * AgencyId instead of a serial number.
 */
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Keys;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Metadata;

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Data.EntityTypeConfigurations;

internal class ElKeyEntityTypeConfiguration : IEntityTypeConfiguration<ElKey>
{
    public void Configure(EntityTypeBuilder<ElKey> builder)
    {
        builder.Property(e => e.Id)
            .HasDefaultValueSql("NEWSEQUENTIALID()")
            .ValueGeneratedOnAdd();
        builder.Property(e => e.EncryptedPrivateKey)
            .IsRequired()
            .HasColumnType("varchar(max)");
        builder.Property(e => e.EncryptedPublicKey)
            .IsRequired()
            .HasColumnType("varchar(max)");

        builder.OwnsOne(x => x.KeyMetadata, ownerBuilder =>
        {
            // Hash is not marked required here, unlike the other metadata columns, so its
            // nullability follows the KeyMetadata property type.
            ownerBuilder
                .Property(e => e.Hash)
                    .HasColumnName(nameof(KeyMetadata.Hash))
                    .HasColumnType("varchar(1024)");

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
        // The index is not unique, so one agency may hold several keys, and lookups by agency can
        // use it.
        builder.HasIndex(e => e.AgencyId);
    }
}
