/*
 * Maps device keys to PostgreSQL. The serial number and device id are required strings of at most
 * 150 characters, and the public key is a required string with no length limit, which becomes text
 * in the migration. Each part of the owned KeyMetadata is required in the model.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Keys;

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.PostgreSql.Data.EntityTypeConfigurations;

internal class DvrKeyEntityTypeConfiguration : IEntityTypeConfiguration<DvrKey>
{
    public void Configure(EntityTypeBuilder<DvrKey> builder)
    {
        builder.Property(e => e.DeviceSerialNumber).IsRequired().HasMaxLength(150);
        builder.Property(e => e.DeviceId).IsRequired().HasMaxLength(150);
        builder.Property(e => e.EncryptedPublicKey).IsRequired();

        // The metadata columns sit in the key's own table, without the owner-name prefix.
        builder.OwnsOne(x => x.KeyMetadata, ownerBuilder =>
        {
            // IsRequired applies inside the owned type. Because the KeyMetadata reference itself
            // is optional, EF still creates these shared columns as nullable, as the InitialCreate
            // migration shows.
            ownerBuilder.Property(e => e.Hash).HasColumnName(nameof(KeyMetadata.Hash)).HasMaxLength(1024).IsRequired();
            ownerBuilder.Property(e => e.Version).HasColumnName(nameof(KeyMetadata.Version)).IsRequired();
            ownerBuilder.Property(e => e.Force).HasColumnName(nameof(KeyMetadata.Force)).IsRequired();
            ownerBuilder.Property(e => e.Date).HasColumnName(nameof(KeyMetadata.Date)).IsRequired();
        });

        // Not unique: one serial number may have several key rows.
        builder.HasIndex(x => x.DeviceSerialNumber);
    }
}
