/*
 * Maps agency keys to PostgreSQL. Both encrypted keys are required and have no length limit, the
 * owned KeyMetadata shares the key table, and AgencyId gets a non-unique index so one agency can
 * have several keys.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Keys;

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.PostgreSql.Data.EntityTypeConfigurations;

internal class ElKeyEntityTypeConfiguration : IEntityTypeConfiguration<ElKey>
{
    public void Configure(EntityTypeBuilder<ElKey> builder)
    {
        builder.Property(e => e.EncryptedPrivateKey).IsRequired();
        builder.Property(e => e.EncryptedPublicKey).IsRequired();

        // As for device keys, except that the hash may be empty.
        builder.OwnsOne(x => x.KeyMetadata, ownerBuilder =>
        {
            // Without IsRequired, Hash may be NULL even when the metadata is set; the
            // 1024-character limit still applies.
            ownerBuilder.Property(e => e.Hash).HasColumnName(nameof(KeyMetadata.Hash)).HasMaxLength(1024);
            ownerBuilder.Property(e => e.Version).HasColumnName(nameof(KeyMetadata.Version)).IsRequired();
            ownerBuilder.Property(e => e.Force).HasColumnName(nameof(KeyMetadata.Force)).IsRequired();
            ownerBuilder.Property(e => e.Date).HasColumnName(nameof(KeyMetadata.Date)).IsRequired();
        });

        builder.HasIndex(e => e.AgencyId);
    }
}
