/*
 * Sets the length limits for state captures, with FileName the only required string. The owned
 * Error is stored in the capture's own table as the Error_Message and Error_Type columns.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.StateCaptures;

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.PostgreSql.Data.EntityTypeConfigurations;

/// <summary>
/// The context has no set for state captures, so the table takes the class name, StateCapture.
/// </summary>
internal class StateCaptureEntityTypeConfiguration : IEntityTypeConfiguration<StateCapture>
{
    public void Configure(EntityTypeBuilder<StateCapture> builder)
    {
        builder.Property(e => e.FileName).HasMaxLength(255).IsRequired();
        builder.Property(e => e.KeyHash).HasMaxLength(1024);
        builder.Property(e => e.FolderPath).HasMaxLength(100);
        builder.Property(e => e.DeviceSerialNumber).HasMaxLength(50);

        builder.OwnsOne(x => x.Error, ownerBuilder =>
        {
            // Neither error field is required, so a capture with no error leaves both columns
            // NULL.
            ownerBuilder.Property(e => e.Message).HasMaxLength(255);
            ownerBuilder.Property(e => e.Type).HasMaxLength(100);
        });
    }
}
