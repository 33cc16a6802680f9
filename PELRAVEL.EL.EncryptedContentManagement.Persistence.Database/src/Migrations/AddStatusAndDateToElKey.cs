/*
 * An Entity Framework Core migration that adds two columns to the ElKeys table in the ecm schema:
 * a nullable datetime2 RevocationDate and a non-null tinyint Status that defaults to 0. Up adds
 * both columns and Down drops the same two, returning the table to its earlier shape.
 * BuildTargetModel records the whole model as it stands after this migration, and EF compares it
 * with the current model when it builds the next migration; it is not run against the database.
 * The Migration attribute's id sets where this migration falls among the others, and the DbContext
 * attribute ties it to EcmContext.
 */
using System;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Migrations;

/// <summary>
/// AddStatusAndDateToElKey
/// </summary>
[Migration("20221005103209_AddStatusAndDateToElKey")]
[DbContext(typeof(Data.EcmContext))]
public class AddStatusAndDateToElKey : Migration
{
    /// <summary>
    /// Up
    /// </summary>
    /// <param name="migrationBuilder"></param>
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // RevocationDate is nullable, so rows that already exist need no value and are left as
        // NULL until a revocation date is written for them.
        migrationBuilder.AddColumn<DateTime>(
            name: "RevocationDate",
            schema: "ecm",
            table: "ElKeys",
            type: "datetime2",
            nullable: true);

        // Status is NOT NULL, so SQL Server needs a default to fill rows that already exist when
        // the column is added; each of them gets 0. The cast makes the literal a byte, which
        // matches the tinyint column type.
        migrationBuilder.AddColumn<byte>(
            name: "Status",
            schema: "ecm",
            table: "ElKeys",
            type: "tinyint",
            nullable: false,
            defaultValue: (byte) 0);
    }

    /// <summary>
    /// Down migration
    /// </summary>
    /// <param name="migrationBuilder"></param>
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Dropping these columns discards any stored revocation dates and status values, so
        // running Down and then Up again leaves every key with a NULL date and a Status of 0.
        migrationBuilder.DropColumn(
            name: "RevocationDate",
            schema: "ecm",
            table: "ElKeys");

        migrationBuilder.DropColumn(
            name: "Status",
            schema: "ecm",
            table: "ElKeys");
    }

    /// <summary>
    /// Build target model
    /// </summary>
    /// <param name="modelBuilder"></param>
    protected override void BuildTargetModel(ModelBuilder modelBuilder)
    {
        // The default schema ecm applies to any entity that names no schema of its own, and 128 is
        // the SQL Server limit on identifier length.
        modelBuilder
            .HasDefaultSchema("ecm")
            .HasAnnotation("ProductVersion", "6.0.9")
            .HasAnnotation("Relational:MaxIdentifierLength", 128);

        // Makes SQL Server IDENTITY the default value-generation strategy for numeric keys; every
        // key in this model is a Guid with a database default instead.
        SqlServerModelBuilderExtensions.UseIdentityColumns(modelBuilder);

        // Entities are named by type-name strings rather than CLR types, so the snapshot keeps
        // working even after the domain classes change.
        modelBuilder.Entity("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Assets.Asset", b =>
        {
            // Because of the SQL default, the database supplies the Id on insert; NEWSEQUENTIALID
            // gives increasing Guids, which keeps inserts near the end of a clustered index.
            b.Property<Guid>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("uniqueidentifier")
                .HasDefaultValueSql("NEWSEQUENTIALID()");

            b.Property<byte?>("AssetStatusType")
                .HasColumnType("tinyint");

            b.Property<string>("DigitalHash")
                .HasColumnType("varchar(500)");

            b.Property<byte>("DigitalHashType")
                .HasColumnType("tinyint");

            b.Property<Guid?>("ExternalReferenceId")
                .HasColumnType("uniqueidentifier");

            // IsRequired together with HasMaxLength(10) produces a NOT NULL nvarchar(10) column.
            b.Property<string>("FileExtension")
                .IsRequired()
                .HasMaxLength(10)
                .HasColumnType("nvarchar(10)");

            b.Property<long>("FileSize")
                .HasColumnType("bigint");

            b.Property<string>("Filename")
                .IsRequired()
                .HasMaxLength(255)
                .HasColumnType("nvarchar(255)");

            b.Property<bool>("InCurrentTransfer")
                .HasColumnType("bit");

            b.Property<string>("MediaType")
                .IsRequired()
                .HasMaxLength(255)
                .HasColumnType("nvarchar(255)");

            b.Property<Guid?>("RecordingEventId")
                .HasColumnType("uniqueidentifier");

            b.Property<Guid?>("StreamId")
                .HasColumnType("uniqueidentifier");

            b.HasKey("Id");

            // The two indexes back the nullable foreign keys to RecordingEvents and
            // RecordingEventStreams that are configured further down.
            b.HasIndex("RecordingEventId");

            b.HasIndex("StreamId");

            b.ToTable("Assets", "ecm");
        });

        modelBuilder.Entity("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Keys.DvrKey", b =>
        {
            b.Property<Guid>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("uniqueidentifier")
                .HasDefaultValueSql("NEWSEQUENTIALID()");

            b.Property<string>("DeviceId")
                .IsRequired()
                .HasColumnType("varchar(150)");

            b.Property<string>("DeviceSerialNumber")
                .IsRequired()
                .HasColumnType("varchar(150)");

            b.Property<string>("EncryptedPublicKey")
                .IsRequired()
                .HasColumnType("varchar(max)");

            b.HasKey("Id");

            b.HasIndex("DeviceSerialNumber");

            b.ToTable("DvrKeys", "ecm");
        });

        // This ElKey block differs from the previous snapshot only in the RevocationDate and
        // Status properties added by Up.
        modelBuilder.Entity("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Keys.ElKey", b =>
        {
            b.Property<Guid>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("uniqueidentifier")
                .HasDefaultValueSql("NEWSEQUENTIALID()");

            b.Property<Guid>("AgencyId")
                .HasColumnType("uniqueidentifier");

            b.Property<string>("EncryptedPrivateKey")
                .IsRequired()
                .HasColumnType("varchar(max)");

            b.Property<string>("EncryptedPublicKey")
                .IsRequired()
                .HasColumnType("varchar(max)");

            b.Property<DateTime?>("RevocationDate")
                .HasColumnType("datetime2");

            // No default value is recorded here; the 0 default exists only on the column that Up
            // creates, so rows inserted through EF take whatever Status the entity carries.
            b.Property<byte>("Status")
                .HasColumnType("tinyint");

            b.HasKey("Id");

            b.HasIndex("AgencyId");

            b.ToTable("ElKeys", "ecm");
        });

        modelBuilder.Entity("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents.RecordingEvent", b =>
        {
            b.Property<Guid>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("uniqueidentifier")
                .HasDefaultValueSql("NEWSEQUENTIALID()");

            b.Property<Guid>("AgencyId")
                .HasColumnType("uniqueidentifier");

            b.Property<DateTime?>("CompletionTime")
                .HasColumnType("datetime2");

            b.Property<Guid>("DeviceId")
                .HasColumnType("uniqueidentifier");

            b.Property<Guid?>("ExternalReferenceId")
                .HasColumnType("uniqueidentifier");

            b.Property<string>("GroupEvents")
                .HasColumnType("varchar(1024)");

            b.Property<int?>("LegacyOfficerId")
                .HasColumnType("int");

            b.Property<Guid?>("OfficerId")
                .HasColumnType("uniqueidentifier");

            b.Property<long>("PostEvent")
                .HasColumnType("bigint");

            b.Property<long>("PreEvent")
                .HasColumnType("bigint");

            b.Property<string>("Reid")
                .IsRequired()
                .HasColumnType("varchar(100)");

            b.Property<DateTime?>("StartDateTime")
                .HasColumnType("datetime2");

            b.Property<byte>("Status")
                .HasColumnType("tinyint");

            b.Property<DateTime>("StopDateTime")
                .HasColumnType("datetime2");

            b.Property<Guid>("SubstationId")
                .HasColumnType("uniqueidentifier");

            b.Property<string>("TimeZone")
                .HasMaxLength(255)
                .HasColumnType("nvarchar(255)");

            b.Property<long>("TotalEventSizeInBytes")
                .HasColumnType("bigint");

            b.Property<int>("TotalFiles")
                .HasColumnType("int");

            b.HasKey("Id");

            // The unique composite index lets the same Reid appear under different agencies, but
            // never twice under one AgencyId.
            b.HasIndex("Reid", "AgencyId")
                .IsUnique();

            b.ToTable("RecordingEvents", "ecm");
        });

        modelBuilder.Entity("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents.RecordingEventStream", b =>
        {
            b.Property<Guid>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("uniqueidentifier")
                .HasDefaultValueSql("NEWSEQUENTIALID()");

            b.Property<string>("Name")
                .HasMaxLength(255)
                .HasColumnType("nvarchar(255)");

            b.Property<Guid>("RecordingEventId")
                .HasColumnType("uniqueidentifier");

            // decimal(20,0) holds whole numbers of up to 20 digits, enough for any 64-bit unsigned
            // value.
            b.Property<decimal?>("SizeInBytes")
                .HasColumnType("decimal(20,0)");

            b.Property<int>("StreamNumber")
                .HasColumnType("int");

            b.HasKey("Id");

            b.HasIndex("RecordingEventId");

            b.HasIndex("StreamNumber");

            b.ToTable("RecordingEventStreams", "ecm");
        });

        modelBuilder.Entity("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents.RecordingEventTag", b =>
        {
            b.Property<Guid>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("uniqueidentifier")
                .HasDefaultValueSql("NEWSEQUENTIALID()");

            b.Property<string>("Field")
                .IsRequired()
                .HasMaxLength(255)
                .HasColumnType("nvarchar(255)");

            b.Property<Guid>("RecordingEventId")
                .HasColumnType("uniqueidentifier");

            b.Property<string>("Value")
                .IsRequired()
                .HasMaxLength(255)
                .HasColumnType("nvarchar(255)");

            b.HasKey("Id");

            b.HasIndex("RecordingEventId");

            b.ToTable("RecordingEventTags", "ecm");
        });

        // Relationships and owned types are declared in a second pass, after the properties of
        // every entity have been declared.
        modelBuilder.Entity("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Assets.Asset", b =>
        {
            // Both relationships are optional because the foreign keys are nullable Guids, so an
            // Asset can exist with no recording event or stream, and no cascade delete is
            // configured for them.
            b.HasOne("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents.RecordingEvent", "RecordingEvent")
                .WithMany("Files")
                .HasForeignKey("RecordingEventId");

            b.HasOne("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents.RecordingEventStream", "Stream")
                .WithMany("Files")
                .HasForeignKey("StreamId");

            // AssetError is an owned type stored in the Assets table itself; its key AssetId is
            // the owning Asset's Id, so there is at most one error per asset, and its columns take
            // the convention-based owner prefix.
            b.OwnsOne("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Assets.AssetError", "Error", b1 =>
            {
                b1.Property<Guid>("AssetId")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("uniqueidentifier");

                b1.Property<string>("Message")
                    .HasColumnType("varchar(255)");

                b1.Property<string>("Type")
                    .HasColumnType("varchar(100)");

                b1.HasKey("AssetId");

                b1.ToTable("Assets", "ecm");

                b1.WithOwner()
                    .HasForeignKey("AssetId");
            });

            b.Navigation("Error");

            b.Navigation("RecordingEvent");

            b.Navigation("Stream");
        });

        modelBuilder.Entity("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Keys.DvrKey", b =>
        {
            // KeyMetadata is owned by DvrKey and split into the DvrKeys table; HasColumnName drops
            // the usual owner prefix, so the columns are named plain Date, Force, Hash and
            // Version.
            b.OwnsOne("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Keys.KeyMetadata", "KeyMetadata", b1 =>
            {
                b1.Property<Guid>("DvrKeyId")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("uniqueidentifier");

                b1.Property<DateTime>("Date")
                    .HasColumnType("datetime2")
                    .HasColumnName("Date");

                b1.Property<bool>("Force")
                    .HasColumnType("bit")
                    .HasColumnName("Force");

                // Hash is required for DvrKey, whereas the same owned type under ElKey leaves Hash
                // nullable.
                b1.Property<string>("Hash")
                    .IsRequired()
                    .HasColumnType("varchar(1024)")
                    .HasColumnName("Hash");

                b1.Property<long>("Version")
                    .HasColumnType("bigint")
                    .HasColumnName("Version");

                b1.HasKey("DvrKeyId");

                b1.ToTable("DvrKeys", "ecm");

                b1.WithOwner()
                    .HasForeignKey("DvrKeyId");
            });

            b.Navigation("KeyMetadata");
        });

        modelBuilder.Entity("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Keys.ElKey", b =>
        {
            // The same KeyMetadata type is mapped a second time into ElKeys, with its own key
            // ElKeyId shared with the owning key row.
            b.OwnsOne("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Keys.KeyMetadata", "KeyMetadata", b1 =>
            {
                b1.Property<Guid>("ElKeyId")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("uniqueidentifier");

                b1.Property<DateTime>("Date")
                    .HasColumnType("datetime2")
                    .HasColumnName("Date");

                b1.Property<bool>("Force")
                    .HasColumnType("bit")
                    .HasColumnName("Force");

                b1.Property<string>("Hash")
                    .HasColumnType("varchar(1024)")
                    .HasColumnName("Hash");

                b1.Property<long>("Version")
                    .HasColumnType("bigint")
                    .HasColumnName("Version");

                b1.HasKey("ElKeyId");

                b1.ToTable("ElKeys", "ecm");

                b1.WithOwner()
                    .HasForeignKey("ElKeyId");
            });

            b.Navigation("KeyMetadata");
        });

        modelBuilder.Entity("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents.RecordingEventStream", b =>
        {
            // This relationship is required and cascades, so deleting a RecordingEvent deletes its
            // streams, unlike the optional link from Asset.
            b.HasOne("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents.RecordingEvent", "RecordingEvent")
                .WithMany("Streams")
                .HasForeignKey("RecordingEventId")
                .OnDelete(DeleteBehavior.Cascade)
                .IsRequired();

            b.Navigation("RecordingEvent");
        });

        modelBuilder.Entity("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents.RecordingEventTag", b =>
        {
            // Tags cascade in the same way, so deleting a RecordingEvent also deletes its tags.
            b.HasOne("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents.RecordingEvent", "RecordingEvent")
                .WithMany("Tags")
                .HasForeignKey("RecordingEventId")
                .OnDelete(DeleteBehavior.Cascade)
                .IsRequired();

            b.Navigation("RecordingEvent");
        });

        // These are the inverse collection navigations named in the WithMany calls above, which
        // give RecordingEvent its Files, Streams and Tags.
        modelBuilder.Entity("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents.RecordingEvent", b =>
        {
            b.Navigation("Files");

            b.Navigation("Streams");

            b.Navigation("Tags");
        });

        // Files on RecordingEventStream is the inverse of the optional Asset.Stream relationship,
        // so deleting a stream does not cascade to its assets.
        modelBuilder.Entity("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents.RecordingEventStream", b =>
        {
            b.Navigation("Files");
        });

#pragma warning restore 612, 618
    }
}
