/*
 * Maps RecordingEvent for EF Core: string column limits, a list of group events packed into one
 * delimited column, a rule that Reid is unique per agency, and the one-to-many link to its files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Metadata;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Assets;


namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Data.EntityTypeConfigurations;

internal class RecordingEventEntityTypeConfiguration : IEntityTypeConfiguration<RecordingEvent>
{
    public void Configure(EntityTypeBuilder<RecordingEvent> builder)
    {
        builder.Property(e => e.Id)
            .HasDefaultValueSql("NEWSEQUENTIALID()")
            .ValueGeneratedOnAdd();
        builder.Property(e => e.Reid)
            .IsRequired()
            .HasColumnType("varchar(100)");
        builder.Property(e => e.ResourcePath)
            .HasColumnType("varchar(100)");
        builder.Property(p => p.TimeZone)
            .HasMaxLength(255);
        builder.Property(e => e.DeviceSerialNumber)
            .HasColumnType("varchar(50)");
        // The list is saved as one semicolon-joined string, so ["a","b"] becomes "a;b". On read,
        // empty entries are dropped and a blank column becomes null, so an empty list comes back
        // null.
        builder.Property(e => e.GroupEvents)
            .HasColumnType("varchar(1024)")
            .HasConversion(
                pr => pr == null ? null : string.Join(";", pr),
                pr => string.IsNullOrWhiteSpace(pr)  ? null : pr.Split(";", StringSplitOptions.RemoveEmptyEntries).ToList(),
                new ValueComparer<List<string>>(
                    (c1, c2) => c1.SequenceEqual(c2),
                    c => c.Aggregate(0, (a, v) => HashCode.Combine(a, v.GetHashCode())),
                    c => c.ToList()));

        // A Reid may repeat across agencies but appear only once within an agency.
        builder.HasIndex(e => new { e.Reid, e.AgencyId })
            .IsUnique();

        builder.HasMany(e => e.Files)
            .WithOne(e => e.RecordingEvent);
   
    }
}
