/*
 * Schema migration for the EcmContext database that adds a required CompletionTime column to
 * ecm.RecordingEvents and drops it again on rollback. The migration runner calls Up when moving
 * the schema forward and Down when reverting it. BuildTargetModel records the whole entity model
 * as it stands once Up has run, and Entity Framework reads it instead of the live classes when it
 * needs the model as of this step. That model covers assets, device and agency keys, and recording
 * events with their streams and tags, plus owned error and key-metadata types stored in their
 * owners' tables.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Data;

#nullable disable

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Migrations
{
    /// <summary>
    /// The DbContext attribute ties this migration to EcmContext, so tooling applies it only to
    /// that context's database. The Migration attribute's id is the value written to the migrations
    /// history table, and it also sets the order in which migrations run.
    /// </summary>
    [DbContext(typeof(EcmContext))]
    [Migration("20220911194600_AddRecordingEventTransferCompletionTime")]
    public class AddRecordingEventTransferCompletionTime : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is NOT NULL, so rows already in the table need a value when it is added.
            // GETUTCDATE() gives every existing event the server's UTC time at the moment the
            // migration runs, and inserts that omit the column get their insert time in UTC.
            // Without a default, SQL Server rejects adding a NOT NULL column to a non-empty table.
            migrationBuilder.AddColumn<DateTime>(
                name: "CompletionTime",
                schema: "ecm",
                table: "RecordingEvents",
                type: "datetime2",
                nullable: false,
                defaultValueSql: "GETUTCDATE()");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards every stored completion time. Running Up again does not
            // bring them back: it refills all rows with the UTC time of that later run.
            migrationBuilder.DropColumn(
                name: "CompletionTime",
                schema: "ecm",
                table: "RecordingEvents");
        }

        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // ecm becomes the schema for any table that does not name its own. 128 is SQL Server's
            // identifier length limit, which bounds the constraint and index names Entity
            // Framework builds.
            modelBuilder
                .HasDefaultSchema("ecm")
                .HasAnnotation("ProductVersion", "6.0.5")
                .HasAnnotation("Relational:MaxIdentifierLength", 128);

            // Sets IDENTITY as the default value-generation strategy for integer keys. Every key
            // below is a Guid with its own default, so this shapes no column here.
            SqlServerModelBuilderExtensions.UseIdentityColumns(modelBuilder);

            // RecordingEventId and StreamId are both nullable, so an asset row may point to an
            // event, a stream, both, or neither.
            modelBuilder.Entity("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Assets.Asset", b =>
            {
                // NEWSEQUENTIALID() lets SQL Server create the key on insert. Because the values
                // rise in sequence, new rows append to the end of the clustered primary-key index
                // instead of landing on random pages.
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("uniqueidentifier")
                    .HasDefaultValueSql("NEWSEQUENTIALID()");

                b.Property<byte?>("AssetStatusType")
                    .HasColumnType("tinyint");

                // Without IsRequired the column accepts NULL. varchar stores single-byte
                // characters, unlike the nvarchar columns beside it.
                b.Property<string>("DigitalHash")
                    .HasColumnType("varchar(500)");

                b.Property<byte>("DigitalHashType")
                    .HasColumnType("tinyint");

                b.Property<Guid?>("ExternalReferenceId")
                    .HasColumnType("uniqueidentifier");

                // The 10-character limit is enforced by the column, so saving an 11-character
                // extension fails at the database rather than being cut short.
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

                // Each foreign key gets its own index so joins from events and streams to their
                // assets avoid table scans.
                b.HasIndex("RecordingEventId");

                b.HasIndex("StreamId");

                b.ToTable("Assets", "ecm");
            });

            // The index on DeviceSerialNumber is not unique, so several key rows may share one
            // serial number.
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

            // The AgencyId index is non-unique, so an agency can hold more than one key row.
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

                // This is the column Up adds; in the model it is a non-nullable DateTime with no
                // default of its own.
                b.Property<DateTime>("CompletionTime")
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

                // StartDateTime may be NULL while StopDateTime may not, so an event can be stored
                // with a stop time but no start time.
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

                // The index is unique over the pair, so a Reid may repeat across agencies. Saving
                // a second event with the same Reid and AgencyId fails with a unique-key
                // violation.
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

                // decimal(20,0) holds whole numbers of up to 20 digits. That means sizes above
                // bigint's 9,223,372,036,854,775,807 still fit, up to 99,999,999,999,999,999,999.
                b.Property<decimal?>("SizeInBytes")
                    .HasColumnType("decimal(20,0)");

                b.Property<int>("StreamNumber")
                    .HasColumnType("int");

                b.HasKey("Id");

                b.HasIndex("RecordingEventId");

                // This index is not unique, so many streams can share one StreamNumber.
                b.HasIndex("StreamNumber");

                b.ToTable("RecordingEventStreams", "ecm");
            });

            modelBuilder.Entity("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents.RecordingEventTag", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("uniqueidentifier")
                    .HasDefaultValueSql("NEWSEQUENTIALID()");

                // Field and Value are both required and capped at 255 characters, so each tag row
                // is one complete name and value pair.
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

            // Relationships are declared in a second pass, after every entity's scalar properties
            // exist. Entity Framework merges repeated Entity calls for the same type into one
            // configuration.
            modelBuilder.Entity("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Assets.Asset", b =>
            {
                // Both links are optional and no OnDelete is given, so deleting an event or a
                // stream does not cascade to its assets in the database.
                b.HasOne("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents.RecordingEvent", "RecordingEvent")
                    .WithMany("Files")
                    .HasForeignKey("RecordingEventId");

                b.HasOne("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents.RecordingEventStream", "Stream")
                    .WithMany("Files")
                    .HasForeignKey("StreamId");

                // AssetError is owned and split into the Assets table itself. Its Message and Type
                // become nullable columns on each asset row, named with the default Error_ prefix,
                // and AssetId is simply that row's Id.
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
                // KeyMetadata shares the DvrKeys table. HasColumnName replaces the default
                // KeyMetadata_ prefix, so the columns are plainly Date, Force, Hash and Version.
                // Hash is required for this owner.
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
                // The same owned type is mapped into ElKeys with the same bare column names. Here
                // Hash carries no IsRequired, so the model allows NULL for it.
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
                // This relationship is required and cascades, so deleting a recording event makes
                // the database delete its streams too.
                b.HasOne("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents.RecordingEvent", "RecordingEvent")
                    .WithMany("Streams")
                    .HasForeignKey("RecordingEventId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.Navigation("RecordingEvent");
            });

            modelBuilder.Entity("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents.RecordingEventTag", b =>
            {
                // Tags follow the same rule as streams: a tag cannot exist without its event and
                // is deleted along with it.
                b.HasOne("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents.RecordingEvent", "RecordingEvent")
                    .WithMany("Tags")
                    .HasForeignKey("RecordingEventId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                b.Navigation("RecordingEvent");
            });

            // These are the inverse collections. Files is filled through Asset.RecordingEventId,
            // while Streams and Tags come from their required RecordingEventId columns.
            modelBuilder.Entity("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents.RecordingEvent", b =>
            {
                b.Navigation("Files");

                b.Navigation("Streams");

                b.Navigation("Tags");
            });

            // Files here is the inverse of Asset.StreamId, so it lists only the assets that name
            // this stream.
            modelBuilder.Entity("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents.RecordingEventStream", b =>
            {
                b.Navigation("Files");
            });
        }
    }
}
