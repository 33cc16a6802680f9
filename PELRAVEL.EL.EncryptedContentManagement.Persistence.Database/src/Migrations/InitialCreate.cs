/*
 * Builds the first SQL Server form of the ecm schema: three tables with no foreign keys (device
 * keys, agency keys, recording events), then the streams and tags that hang off an event, then
 * assets that point at both. Up creates the schema before any table, and creates each referenced
 * table before the table whose foreign key names it. Indexes come last, once every table exists.
 * Down drops the tables in reverse dependency order and leaves the ecm schema in place. Every
 * table keys on a GUID that SQL Server fills with NEWSEQUENTIALID() when an insert leaves Id out.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Data;

#nullable disable

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Migrations
{
    /// <summary>
    /// The schema the later migrations alter: keys, recording events with their streams and tags,
    /// and assets, as they stood before 20220816160631_AddAssetInCurrentTransferAndErrorsColumns.
    /// </summary>
    [DbContext(typeof(EcmContext))]
    [Migration("20220801000000_InitialCreate")]
    public class InitialCreate : Migration
    {
        /// <summary>
        /// The order of the calls matters: a table named in a foreign key has to exist before that
        /// key is declared, so moving the Assets CreateTable above RecordingEventStreams would make
        /// the migration fail.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Every table and index below is created in ecm, so the schema has to exist first;
            // EnsureSchema creates it only when it is absent.
            migrationBuilder.EnsureSchema(
                name: "ecm");

            // Device keys: DeviceId here is free text of up to 150 characters, unlike the GUID
            // DeviceId on RecordingEvents, and all four metadata columns (Date, Version, Hash,
            // Force) accept NULL.
            migrationBuilder.CreateTable(
                name: "DvrKeys",
                schema: "ecm",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uniqueidentifier", nullable: false, defaultValueSql: "NEWSEQUENTIALID()"),
                    DeviceId = table.Column<string>(type: "varchar(150)", nullable: false),
                    DeviceSerialNumber = table.Column<string>(type: "varchar(150)", nullable: false),
                    EncryptedPublicKey = table.Column<string>(type: "varchar(max)", nullable: false),
                    Date = table.Column<DateTime>(type: "datetime2", nullable: true),
                    Version = table.Column<long>(type: "bigint", nullable: true),
                    Hash = table.Column<string>(type: "varchar(1024)", nullable: true),
                    Force = table.Column<bool>(type: "bit", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DvrKeys", x => x.Id);
                });

            // Agency keys: both key texts are varchar(max), so only the server's large-value limit
            // bounds their length, and the AgencyId index further down is not unique, so an agency
            // can hold several rows.
            migrationBuilder.CreateTable(
                name: "ElKeys",
                schema: "ecm",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uniqueidentifier", nullable: false, defaultValueSql: "NEWSEQUENTIALID()"),
                    AgencyId = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    EncryptedPublicKey = table.Column<string>(type: "varchar(max)", nullable: false),
                    EncryptedPrivateKey = table.Column<string>(type: "varchar(max)", nullable: false),
                    Date = table.Column<DateTime>(type: "datetime2", nullable: true),
                    Version = table.Column<long>(type: "bigint", nullable: true),
                    Hash = table.Column<string>(type: "varchar(1024)", nullable: true),
                    Force = table.Column<bool>(type: "bit", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ElKeys", x => x.Id);
                });

            // Recording events are the parent of streams, tags and assets. Reid is non-Unicode
            // varchar while TimeZone is nvarchar, Status is a tinyint whose codes range from 0 to
            // 255, and GroupEvents is a single string of up to 1024 characters.
            migrationBuilder.CreateTable(
                name: "RecordingEvents",
                schema: "ecm",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uniqueidentifier", nullable: false, defaultValueSql: "NEWSEQUENTIALID()"),
                    ExternalReferenceId = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    AgencyId = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    Reid = table.Column<string>(type: "varchar(100)", nullable: false),
                    TotalEventSizeInBytes = table.Column<long>(type: "bigint", nullable: false),
                    TotalFiles = table.Column<int>(type: "int", nullable: false),
                    PreEvent = table.Column<long>(type: "bigint", nullable: false),
                    PostEvent = table.Column<long>(type: "bigint", nullable: false),
                    DeviceId = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    SubstationId = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    OfficerId = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    StopDateTime = table.Column<DateTime>(type: "datetime2", nullable: false),
                    StartDateTime = table.Column<DateTime>(type: "datetime2", nullable: true),
                    TimeZone = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    GroupEvents = table.Column<string>(type: "varchar(1024)", nullable: true),
                    LegacyOfficerId = table.Column<int>(type: "int", nullable: true),
                    Status = table.Column<byte>(type: "tinyint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RecordingEvents", x => x.Id);
                });

            // SizeInBytes is decimal(20,0), so it holds whole numbers of up to 20 digits. Even
            // 18,446,744,073,709,551,615, the largest unsigned 64-bit value, fits, which a bigint
            // (at most 9,223,372,036,854,775,807) could not hold.
            migrationBuilder.CreateTable(
                name: "RecordingEventStreams",
                schema: "ecm",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uniqueidentifier", nullable: false, defaultValueSql: "NEWSEQUENTIALID()"),
                    RecordingEventId = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    StreamNumber = table.Column<int>(type: "int", nullable: false),
                    SizeInBytes = table.Column<decimal>(type: "decimal(20,0)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RecordingEventStreams", x => x.Id);
                    // Deleting a recording event also deletes its streams in the same statement.
                    table.ForeignKey(
                        name: "FK_RecordingEventStreams_RecordingEvents_RecordingEventId",
                        column: x => x.RecordingEventId,
                        principalSchema: "ecm",
                        principalTable: "RecordingEvents",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "RecordingEventTags",
                schema: "ecm",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uniqueidentifier", nullable: false, defaultValueSql: "NEWSEQUENTIALID()"),
                    RecordingEventId = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    Field = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: false),
                    Value = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RecordingEventTags", x => x.Id);
                    // The same cascade as for streams: an event's tags are deleted with it.
                    table.ForeignKey(
                        name: "FK_RecordingEventTags_RecordingEvents_RecordingEventId",
                        column: x => x.RecordingEventId,
                        principalSchema: "ecm",
                        principalTable: "RecordingEvents",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Both parent links are nullable, so an asset may belong to an event, a stream, both
            // or neither. FileExtension allows 10 characters: ".mp4" fits, but a longer suffix is
            // rejected on insert.
            migrationBuilder.CreateTable(
                name: "Assets",
                schema: "ecm",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uniqueidentifier", nullable: false, defaultValueSql: "NEWSEQUENTIALID()"),
                    ExternalReferenceId = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    RecordingEventId = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    StreamId = table.Column<Guid>(type: "uniqueidentifier", nullable: true),
                    Filename = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: false),
                    FileExtension = table.Column<string>(type: "nvarchar(10)", maxLength: 10, nullable: false),
                    MediaType = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: false),
                    FileSize = table.Column<long>(type: "bigint", nullable: false),
                    DigitalHash = table.Column<string>(type: "varchar(500)", nullable: true),
                    DigitalHashType = table.Column<byte>(type: "tinyint", nullable: false),
                    AssetStatusType = table.Column<byte>(type: "tinyint", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Assets", x => x.Id);
                    // No onDelete is given, so the key takes NoAction. A stream still referenced
                    // by an asset cannot be deleted, and that also stops the cascade from the
                    // stream's recording event until the asset is removed or its StreamId is
                    // cleared.
                    table.ForeignKey(
                        name: "FK_Assets_RecordingEventStreams_StreamId",
                        column: x => x.StreamId,
                        principalSchema: "ecm",
                        principalTable: "RecordingEventStreams",
                        principalColumn: "Id");
                    // This key is NoAction as well. A cascade on it too would give Assets two
                    // cascade paths from RecordingEvents, which SQL Server refuses when the table
                    // is created.
                    table.ForeignKey(
                        name: "FK_Assets_RecordingEvents_RecordingEventId",
                        column: x => x.RecordingEventId,
                        principalSchema: "ecm",
                        principalTable: "RecordingEvents",
                        principalColumn: "Id");
                });

            // These two indexes serve lookups of assets by event or by stream, and the foreign-key
            // checks when either parent is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_Assets_RecordingEventId",
                schema: "ecm",
                table: "Assets",
                column: "RecordingEventId");

            migrationBuilder.CreateIndex(
                name: "IX_Assets_StreamId",
                schema: "ecm",
                table: "Assets",
                column: "StreamId");

            // Not unique: several key rows may share one device serial number.
            migrationBuilder.CreateIndex(
                name: "IX_DvrKeys_DeviceSerialNumber",
                schema: "ecm",
                table: "DvrKeys",
                column: "DeviceSerialNumber");

            // Not unique either: one agency can hold several keys.
            migrationBuilder.CreateIndex(
                name: "IX_ElKeys_AgencyId",
                schema: "ecm",
                table: "ElKeys",
                column: "AgencyId");

            // This is the only unique index in the schema. A Reid can repeat across agencies but
            // not within one, so a second insert of the same (Reid, AgencyId) pair fails. Because
            // Reid comes first, the index also serves lookups by Reid alone.
            migrationBuilder.CreateIndex(
                name: "IX_RecordingEvents_Reid_AgencyId",
                schema: "ecm",
                table: "RecordingEvents",
                columns: new[] { "Reid", "AgencyId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_RecordingEventStreams_RecordingEventId",
                schema: "ecm",
                table: "RecordingEventStreams",
                column: "RecordingEventId");

            // Indexed on its own and not unique, so two events can each have a stream 1, and
            // nothing here stops one event from having two.
            migrationBuilder.CreateIndex(
                name: "IX_RecordingEventStreams_StreamNumber",
                schema: "ecm",
                table: "RecordingEventStreams",
                column: "StreamNumber");

            migrationBuilder.CreateIndex(
                name: "IX_RecordingEventTags_RecordingEventId",
                schema: "ecm",
                table: "RecordingEventTags",
                column: "RecordingEventId");
        }

        /// <summary>
        /// Reverses Up. Child tables must go before their parents, or the foreign keys block the
        /// drop.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Assets goes first because it references both RecordingEventStreams and
            // RecordingEvents.
            migrationBuilder.DropTable(
                name: "Assets",
                schema: "ecm");

            migrationBuilder.DropTable(
                name: "DvrKeys",
                schema: "ecm");

            migrationBuilder.DropTable(
                name: "ElKeys",
                schema: "ecm");

            // Tags and streams are dropped before RecordingEvents, the table their keys point at.
            migrationBuilder.DropTable(
                name: "RecordingEventTags",
                schema: "ecm");

            migrationBuilder.DropTable(
                name: "RecordingEventStreams",
                schema: "ecm");

            // Dropped last, once nothing references it; the ecm schema created in Up remains after
            // this step.
            migrationBuilder.DropTable(
                name: "RecordingEvents",
                schema: "ecm");
        }
    }
}
