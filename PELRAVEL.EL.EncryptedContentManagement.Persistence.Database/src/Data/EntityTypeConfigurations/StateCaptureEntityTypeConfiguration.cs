/*
 * Maps StateCapture for EF Core: a database-generated key, a required file name, optional varchar
 * columns for key hash, folder and serial number, and an owned error stored in the same row.
 */
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Keys;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Metadata;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.StateCaptures;

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Data.EntityTypeConfigurations;

internal class StateCaptureEntityTypeConfiguration : IEntityTypeConfiguration<StateCapture>
{
    public void Configure(EntityTypeBuilder<StateCapture> builder)
    {
        builder.Property(e => e.Id)
            .HasDefaultValueSql("NEWSEQUENTIALID()")
            .ValueGeneratedOnAdd();
        // Only a length limit is set, so the provider chooses the column type.
        builder.Property(e => e.FileName)
            .HasMaxLength(255)
            .IsRequired();
        // Same width as the key metadata Hash column, varchar(1024).
        builder.Property(e => e.KeyHash)
            .HasColumnType("varchar(1024)");
        builder.Property(e => e.FolderPath)
            .HasColumnType("varchar(100)");
        builder.Property(e => e.DeviceSerialNumber)
            .HasColumnType("varchar(50)");

        // No column names are set, so these columns get EF Core's default owned names,
        // Error_Message and Error_Type.
        builder.OwnsOne(x => x.Error, ownerBuilder =>
        {
            ownerBuilder.Property(e => e.Message)
                .HasColumnType("varchar(255)");
            ownerBuilder.Property(e => e.Type)
                .HasColumnType("varchar(100)");
        });
    }
}
