using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Data;

#nullable disable

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Migrations
{
    [DbContext(typeof(EcmContext))]
    [Migration("20240716124935_MigrateDeviceSN")]
    partial class MigrateDeviceSN
    {
        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasDefaultSchema("ecm")
                .HasAnnotation("ProductVersion", "6.0.30")
                .HasAnnotation("Relational:MaxIdentifierLength", 128);

            SqlServerModelBuilderExtensions.UseIdentityColumns(modelBuilder);

            modelBuilder.Entity("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Assets.Asset", b =>
                {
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

                    b.HasIndex("RecordingEventId");

                    b.HasIndex("StreamId");

                    b.HasIndex("Filename", "RecordingEventId", "StreamId")
                        .IsUnique();

                    b.ToTable("Assets", "ecm");
                });

            modelBuilder.Entity("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Devices.DeviceRegistration", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasDefaultValueSql("NEWSEQUENTIALID()");

                    b.Property<Guid>("AgencyId")
                        .HasColumnType("uniqueidentifier");

                    b.Property<string>("ConfigVersion")
                        .HasColumnType("varchar(50)");

                    b.Property<Guid?>("ConfigurationId")
                        .HasColumnType("uniqueidentifier");

                    b.Property<Guid>("DeviceId")
                        .HasColumnType("uniqueidentifier");

                    b.Property<string>("DeviceType")
                        .IsRequired()
                        .HasColumnType("varchar(50)");

                    b.Property<string>("FirmwareVersion")
                        .HasColumnType("varchar(50)");

                    b.Property<string>("FriendlyName")
                        .IsRequired()
                        .HasColumnType("varchar(50)");

                    b.Property<string>("SerialNumber")
                        .IsRequired()
                        .HasColumnType("varchar(50)");

                    b.HasKey("Id");

                    b.HasIndex("SerialNumber");

                    b.ToTable("DeviceRegistrations", "ecm");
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

                    b.Property<string>("DeviceSerialNumber")
                        .HasColumnType("varchar(50)");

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

                    b.Property<string>("ResourcePath")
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

            modelBuilder.Entity("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.StateCaptures.StateCapture", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uniqueidentifier")
                        .HasDefaultValueSql("NEWSEQUENTIALID()");

                    b.Property<Guid>("AgencyId")
                        .HasColumnType("uniqueidentifier");

                    b.Property<Guid>("DeviceId")
                        .HasColumnType("uniqueidentifier");

                    b.Property<string>("DeviceSerialNumber")
                        .HasColumnType("varchar(50)");

                    b.Property<Guid?>("ExternalReferenceId")
                        .HasColumnType("uniqueidentifier");

                    b.Property<string>("FileName")
                        .IsRequired()
                        .HasMaxLength(255)
                        .HasColumnType("nvarchar(255)");

                    b.Property<string>("FolderPath")
                        .HasColumnType("varchar(100)");

                    b.Property<string>("KeyHash")
                        .HasColumnType("varchar(1024)");

                    b.Property<int>("Status")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.ToTable("StateCapture", "ecm");
                });

            modelBuilder.Entity("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Assets.Asset", b =>
                {
                    b.HasOne("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents.RecordingEvent", "RecordingEvent")
                        .WithMany("Files")
                        .HasForeignKey("RecordingEventId");

                    b.HasOne("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents.RecordingEventStream", "Stream")
                        .WithMany("Files")
                        .HasForeignKey("StreamId");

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
                    b.HasOne("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents.RecordingEvent", "RecordingEvent")
                        .WithMany("Streams")
                        .HasForeignKey("RecordingEventId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("RecordingEvent");
                });

            modelBuilder.Entity("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents.RecordingEventTag", b =>
                {
                    b.HasOne("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents.RecordingEvent", "RecordingEvent")
                        .WithMany("Tags")
                        .HasForeignKey("RecordingEventId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("RecordingEvent");
                });

            modelBuilder.Entity("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.StateCaptures.StateCapture", b =>
                {
                    b.OwnsOne("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.StateCaptures.StateCaptureError", "Error", b1 =>
                        {
                            b1.Property<Guid>("StateCaptureId")
                                .ValueGeneratedOnAdd()
                                .HasColumnType("uniqueidentifier");

                            b1.Property<string>("Message")
                                .HasColumnType("varchar(255)");

                            b1.Property<string>("Type")
                                .HasColumnType("varchar(100)");

                            b1.HasKey("StateCaptureId");

                            b1.ToTable("StateCapture", "ecm");

                            b1.WithOwner()
                                .HasForeignKey("StateCaptureId");
                        });

                    b.Navigation("Error");
                });

            modelBuilder.Entity("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents.RecordingEvent", b =>
                {
                    b.Navigation("Files");

                    b.Navigation("Streams");

                    b.Navigation("Tags");
                });

            modelBuilder.Entity("PELRAVEL.EL.EncryptedContentManagement.Domain.Models.RecordingEvents.RecordingEventStream", b =>
                {
                    b.Navigation("Files");
                });
#pragma warning restore 612, 618
        }
    }
}
