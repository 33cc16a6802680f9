/*
 * Configures DeviceRegistration columns for EF Core. Each listed string property is capped at 50
 * characters. Serial number, device type and friendly name are required, and SerialNumber is
 * indexed.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Devices;

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.PostgreSql.Data.EntityTypeConfigurations;

internal class DeviceRegistrationEntityTypeConfiguration : IEntityTypeConfiguration<DeviceRegistration>
{
    public void Configure(EntityTypeBuilder<DeviceRegistration> builder)
    {
        builder.Property(e => e.ConfigVersion).HasMaxLength(50);
        builder.Property(e => e.FirmwareVersion).HasMaxLength(50);
        builder.Property(e => e.SerialNumber).HasMaxLength(50).IsRequired();
        builder.Property(e => e.DeviceType).HasMaxLength(50).IsRequired();
        builder.Property(e => e.FriendlyName).HasMaxLength(50).IsRequired();

        // The index is not declared unique, so two registrations may share a serial number.
        builder.HasIndex(e => e.SerialNumber);
    }
}
