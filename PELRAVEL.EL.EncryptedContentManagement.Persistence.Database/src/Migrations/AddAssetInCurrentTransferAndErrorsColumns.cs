/*
 * Entity Framework Core schema migration for SQL Server that adds two nullable error columns and a
 * non-nullable transfer flag to the ecm.Assets table. Up applies the change and Down drops the
 * same three columns, so migrating back past this step removes them again. BuildTargetModel
 * records the whole model as it stands once Up has run. EF Core reads that recorded model rather
 * than the database, and the class attributes bind the migration to EcmContext and give the id
 * that orders it among the other migrations.
 */
using System;
using PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Migrations
{
    /// <summary>
    /// Without the DbContext attribute the migration is not picked up for EcmContext, and the id in
    /// the Migration attribute is what gets written to the migrations history table once Up
    /// succeeds.
    /// </summary>
    [DbContext(typeof(EcmContext))]
    [Migration("20220816160631_AddAssetInCurrentTransferAndErrorsColumns")]
    public class AddAssetInCurrentTransferAndErrorsColumns : Migration
    {
        /// <summary>
        /// The three AddColumn calls are independent of one another, so their order does not
        /// matter.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Sized to match the Message property of the owned AssetError in the model below. The
            // owned-type naming convention maps that property to a column named after the
            // navigation and the property, Error plus Message, in the Assets table itself.
            migrationBuilder.AddColumn<string>(
                name: "Error_Message",
                schema: "ecm",
                table: "Assets",
                type: "varchar(255)",
                nullable: true);

            // Sized to match the owned Type property at varchar(100). Like Error_Message, it is
            // nullable, so existing rows simply get NULL.
            migrationBuilder.AddColumn<string>(
                name: "Error_Type",
                schema: "ecm",
                table: "Assets",
                type: "varchar(100)",
                nullable: true);

            // The default is what lets SQL Server add a NOT NULL column to a table that already
            // has rows: each existing asset is filled with false. Without it the ALTER fails on a
            // non-empty table.
            migrationBuilder.AddColumn<bool>(
                name: "InCurrentTransfer",
                schema: "ecm",
                table: "Assets",
                type: "bit",
                nullable: false,
                defaultValue: false);
        }

        /// <summary>
        /// Dropping these columns discards any error text and transfer flags stored in them, and
        /// rolling forward again restores the columns but not that data.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "Error_Message",
                schema: "ecm",
                table: "Assets");

            migrationBuilder.DropColumn(
                name: "Error_Type",
                schema: "ecm",
                table: "Assets");

            migrationBuilder.DropColumn(
                name: "InCurrentTransfer",
                schema: "ecm",
                table: "Assets");
        }

        /// <summary>
        /// Only describes the model for EF Core's tooling and is never run against the database.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // The default schema ecm is why every table below lives in ecm. 128 is SQL Server's
            // identifier length limit, which EF Core uses when shortening generated names.
            modelBuilder
                .HasDefaultSchema("ecm")
                .HasAnnotation("ProductVersion", "6.0.5")
                .HasAnnotation("Relational:MaxIdentifierLength", 128);

            // This sets the SQL Server strategy for generated integer keys. Every key shown here
            // is a Guid filled by NEWSEQUENTIALID instead.
            SqlServerModelBuilderExtensions.UseIdentityColumns(modelBuilder);

            modelBuilder.Entity("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Assets.Asset", b =>
                {
                    // NEWSEQUENTIALID produces ascending GUIDs on the server. ValueGeneratedOnAdd
                    // leaves the value to the database on insert, and EF Core reads it back
                    // afterwards.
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

                    // The model gives no default here, so false reaches existing rows only through
                    // the migration's defaultValue. New rows get whatever value the entity holds
                    // when saved.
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

                    // Both foreign keys get a plain index so lookups of assets by recording event
                    // or by stream avoid a table scan.
                    b.HasKey("Id");

                    b.HasIndex("RecordingEventId");

                    b.HasIndex("StreamId");

                    b.ToTable("Assets", "ecm");
                });

            // DvrKey rows have required device identifiers and an encrypted public key. Their
            // KeyMetadata is mapped into the same table further down.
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

                    // The index is not unique, so several key rows may share one device serial
                    // number.
                    b.HasIndex("DeviceSerialNumber");

                    b.ToTable("DvrKeys", "ecm");
                });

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

                    b.HasKey("Id");

                    // Non-unique, so one agency can hold more than one ElKey row.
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

                    // Unique on the pair, not on Reid alone: the same Reid may exist under two
                    // agencies, but a second row with an existing Reid and AgencyId is rejected by
                    // the database on insert.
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

                    // decimal(20,0) stores whole numbers of up to 20 digits with no fractional
                    // part. The column is nullable, so an unknown size stays NULL.
                    b.Property<decimal?>("SizeInBytes")
                        .HasColumnType("decimal(20,0)");

                    b.Property<int>("StreamNumber")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.HasIndex("RecordingEventId");

                    // StreamNumber is indexed without uniqueness, so two streams of the same
                    // recording event may carry the same number.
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

            // A second Entity call on the same type reopens its configuration. Properties come
            // first and relationships and owned types after, once every entity they refer to has
            // been declared.
            modelBuilder.Entity("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Assets.Asset", b =>
                {
                    // Both foreign keys are nullable and no delete behaviour is set, so these
                    // relationships are optional. In EF Core's default for that case, deleting a
                    // recording event or stream does not cascade in the database; tracked assets
                    // just have their key set to null. An asset can sit in both the event's Files
                    // and the stream's Files.
                    b.HasOne("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents.RecordingEvent", "RecordingEvent")
                        .WithMany("Files")
                        .HasForeignKey("RecordingEventId");

                    b.HasOne("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents.RecordingEventStream", "Stream")
                        .WithMany("Files")
                        .HasForeignKey("StreamId");

                    // AssetError is an owned type split into the Assets table, so it has no table
                    // of its own. Its Message and Type land in the Error_Message and Error_Type
                    // columns added by Up.
                    b.OwnsOne("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Assets.AssetError", "Error", b1 =>
                        {
                            // AssetId is both the owned type's key and its link to the owner, so
                            // it always holds the owning asset's Id and no separate column is
                            // stored for it.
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
                    // The explicit column names give the metadata plain Date, Force, Hash and
                    // Version columns in DvrKeys, instead of names prefixed with KeyMetadata.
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

                            // Hash is required for DvrKey metadata, whereas the ElKey mapping of
                            // the same type leaves it nullable.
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
                    // The same KeyMetadata type is owned separately by ElKey. Each owner gets its
                    // own mapping and key column, here into ElKeys.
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
                    // Required with cascade, so a stream cannot exist without its recording event.
                    // Deleting the event removes its streams in the database as well.
                    b.HasOne("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents.RecordingEvent", "RecordingEvent")
                        .WithMany("Streams")
                        .HasForeignKey("RecordingEventId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("RecordingEvent");
                });

            modelBuilder.Entity("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents.RecordingEventTag", b =>
                {
                    // Tags follow the same rule as streams: each tag must point to a recording
                    // event and is deleted along with it.
                    b.HasOne("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents.RecordingEvent", "RecordingEvent")
                        .WithMany("Tags")
                        .HasForeignKey("RecordingEventId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("RecordingEvent");
                });

            // These declare the collection side of the relationships configured above, so
            // RecordingEvent exposes its assets, streams and tags.
            modelBuilder.Entity("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents.RecordingEvent", b =>
                {
                    b.Navigation("Files");

                    b.Navigation("Streams");

                    b.Navigation("Tags");
                });

            // The inverse of Asset's Stream navigation, listing the assets recorded under each
            // stream.
            modelBuilder.Entity("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents.RecordingEventStream", b =>
                {
                    b.Navigation("Files");
                });
#pragma warning restore 612, 618
        }
    }
}
