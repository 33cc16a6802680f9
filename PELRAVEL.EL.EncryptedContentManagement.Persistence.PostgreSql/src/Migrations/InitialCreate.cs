/*
 * Creates the whole PostgreSQL form of the ecm schema in one step. Five tables come first with no
 * foreign keys: device registrations, device keys, agency keys, recording events and StateCapture.
 * Streams and tags follow under recording events, then assets linked to both. Indexes are added
 * once all tables exist. No Id column has a database default, so the GUID always comes with the
 * insert. Down drops the tables in reverse dependency order and leaves the schema.
 */
using System;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using PELRAVEL.EL.EncryptedContentManagement.Persistence.PostgreSql.Data;

#nullable disable

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.PostgreSql.Migrations
{
    /// <summary>
    /// The whole model; the snapshot beside it holds the same.
    /// </summary>
    [DbContext(typeof(EcmContext))]
    [Migration("20261213101947_InitialCreate")]
    public class InitialCreate : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Every table and index is created in ecm, so the schema is made first, and only when
            // it is absent.
            migrationBuilder.EnsureSchema(
                name: "ecm");

            // Device registrations: SerialNumber, FriendlyName and DeviceType are required, every
            // string is capped at 50 characters, and ConfigVersion, ConfigurationId and
            // FirmwareVersion may be NULL.
            migrationBuilder.CreateTable(
                name: "DeviceRegistrations",
                schema: "ecm",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    AgencyId = table.Column<Guid>(type: "uuid", nullable: false),
                    DeviceId = table.Column<Guid>(type: "uuid", nullable: false),
                    SerialNumber = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: false),
                    FriendlyName = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: false),
                    ConfigVersion = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: true),
                    ConfigurationId = table.Column<Guid>(type: "uuid", nullable: true),
                    FirmwareVersion = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: true),
                    DeviceType = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DeviceRegistrations", x => x.Id);
                });

            // Device keys: EncryptedPublicKey is text, PostgreSQL's unbounded string type. Date is
            // timestamp without time zone, so it stores no offset. The four metadata columns are
            // nullable.
            migrationBuilder.CreateTable(
                name: "DvrKeys",
                schema: "ecm",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    DeviceId = table.Column<string>(type: "character varying(150)", maxLength: 150, nullable: false),
                    DeviceSerialNumber = table.Column<string>(type: "character varying(150)", maxLength: 150, nullable: false),
                    EncryptedPublicKey = table.Column<string>(type: "text", nullable: false),
                    Date = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    Version = table.Column<long>(type: "bigint", nullable: true),
                    Hash = table.Column<string>(type: "character varying(1024)", maxLength: 1024, nullable: true),
                    Force = table.Column<bool>(type: "boolean", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DvrKeys", x => x.Id);
                });

            // Agency keys: PostgreSQL has no one-byte integer type, so the byte Status is stored
            // as smallint, whose range easily covers 0 to 255. RevocationDate may be NULL.
            migrationBuilder.CreateTable(
                name: "ElKeys",
                schema: "ecm",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    AgencyId = table.Column<Guid>(type: "uuid", nullable: false),
                    EncryptedPublicKey = table.Column<string>(type: "text", nullable: false),
                    EncryptedPrivateKey = table.Column<string>(type: "text", nullable: false),
                    Date = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    Version = table.Column<long>(type: "bigint", nullable: true),
                    Hash = table.Column<string>(type: "character varying(1024)", maxLength: 1024, nullable: true),
                    Force = table.Column<bool>(type: "boolean", nullable: true),
                    Status = table.Column<byte>(type: "smallint", nullable: false),
                    RevocationDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ElKeys", x => x.Id);
                });

            // Recording events: GroupEvents is a text[] array mapped to a List<string>, so each
            // group is its own element rather than part of one delimited string. CompletionTime
            // and ResourcePath may be NULL.
            migrationBuilder.CreateTable(
                name: "RecordingEvents",
                schema: "ecm",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    ExternalReferenceId = table.Column<Guid>(type: "uuid", nullable: true),
                    AgencyId = table.Column<Guid>(type: "uuid", nullable: false),
                    Reid = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    TotalEventSizeInBytes = table.Column<long>(type: "bigint", nullable: false),
                    TotalFiles = table.Column<int>(type: "integer", nullable: false),
                    PreEvent = table.Column<long>(type: "bigint", nullable: false),
                    PostEvent = table.Column<long>(type: "bigint", nullable: false),
                    DeviceId = table.Column<Guid>(type: "uuid", nullable: false),
                    DeviceSerialNumber = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: true),
                    SubstationId = table.Column<Guid>(type: "uuid", nullable: false),
                    OfficerId = table.Column<Guid>(type: "uuid", nullable: true),
                    StopDateTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    StartDateTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    TimeZone = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                    GroupEvents = table.Column<List<string>>(type: "text[]", nullable: true),
                    LegacyOfficerId = table.Column<int>(type: "integer", nullable: true),
                    Status = table.Column<byte>(type: "smallint", nullable: false),
                    CompletionTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    ResourcePath = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RecordingEvents", x => x.Id);
                });

            // State captures: Status here is a full integer rather than a smallint, and the owned
            // error's two fields are nullable columns with the Error_ prefix.
            migrationBuilder.CreateTable(
                name: "StateCapture",
                schema: "ecm",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    DeviceId = table.Column<Guid>(type: "uuid", nullable: false),
                    DeviceSerialNumber = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: true),
                    FileName = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: false),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    ExternalReferenceId = table.Column<Guid>(type: "uuid", nullable: true),
                    Error_Message = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                    Error_Type = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    FolderPath = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    KeyHash = table.Column<string>(type: "character varying(1024)", maxLength: 1024, nullable: true),
                    AgencyId = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_StateCapture", x => x.Id);
                });

            // Created after RecordingEvents because of its foreign key. SizeInBytes is
            // numeric(20,0), whole numbers of up to 20 digits, which is enough for
            // 18,446,744,073,709,551,615, a value a bigint cannot hold.
            migrationBuilder.CreateTable(
                name: "RecordingEventStreams",
                schema: "ecm",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    RecordingEventId = table.Column<Guid>(type: "uuid", nullable: false),
                    Name = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                    StreamNumber = table.Column<int>(type: "integer", nullable: false),
                    SizeInBytes = table.Column<decimal>(type: "numeric(20,0)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RecordingEventStreams", x => x.Id);
                    // Deleting an event removes its streams with it.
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
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    RecordingEventId = table.Column<Guid>(type: "uuid", nullable: false),
                    Field = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: false),
                    Value = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RecordingEventTags", x => x.Id);
                    // An event's tags are removed with it in the same way.
                    table.ForeignKey(
                        name: "FK_RecordingEventTags_RecordingEvents_RecordingEventId",
                        column: x => x.RecordingEventId,
                        principalSchema: "ecm",
                        principalTable: "RecordingEvents",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Assets: both parent links are nullable, Error_Type and Error_Message hold the owned
            // error, and InCurrentTransfer is a required boolean with no database default, so each
            // insert has to carry its value.
            migrationBuilder.CreateTable(
                name: "Assets",
                schema: "ecm",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    ExternalReferenceId = table.Column<Guid>(type: "uuid", nullable: true),
                    RecordingEventId = table.Column<Guid>(type: "uuid", nullable: true),
                    StreamId = table.Column<Guid>(type: "uuid", nullable: true),
                    Error_Type = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    Error_Message = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: true),
                    Filename = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: false),
                    FileExtension = table.Column<string>(type: "character varying(10)", maxLength: 10, nullable: false),
                    MediaType = table.Column<string>(type: "character varying(255)", maxLength: 255, nullable: false),
                    FileSize = table.Column<long>(type: "bigint", nullable: false),
                    DigitalHash = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    DigitalHashType = table.Column<byte>(type: "smallint", nullable: false),
                    AssetStatusType = table.Column<byte>(type: "smallint", nullable: true),
                    InCurrentTransfer = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Assets", x => x.Id);
                    // No onDelete, so the key takes NoAction: a stream with assets pointing at it
                    // cannot be deleted until those assets are removed or unlinked.
                    table.ForeignKey(
                        name: "FK_Assets_RecordingEventStreams_StreamId",
                        column: x => x.StreamId,
                        principalSchema: "ecm",
                        principalTable: "RecordingEventStreams",
                        principalColumn: "Id");
                    // Also NoAction: deleting an event fails while any asset still names it, even
                    // though its streams and tags would cascade.
                    table.ForeignKey(
                        name: "FK_Assets_RecordingEvents_RecordingEventId",
                        column: x => x.RecordingEventId,
                        principalSchema: "ecm",
                        principalTable: "RecordingEvents",
                        principalColumn: "Id");
                });

            // Allows at most one asset per Filename within the same event and stream, and the
            // annotation makes NULL links compare equal. Worked example: two rows (a.mp4, NULL,
            // NULL) collide here, whereas with PostgreSQL's default NULL handling both would be
            // accepted.
            migrationBuilder.CreateIndex(
                name: "IX_Assets_Filename_RecordingEventId_StreamId",
                schema: "ecm",
                table: "Assets",
                columns: new[] { "Filename", "RecordingEventId", "StreamId" },
                unique: true)
                .Annotation("Npgsql:NullsDistinct", false);

            // Plain indexes on each foreign-key column are needed because the unique index above
            // leads with Filename, so it does not serve lookups by RecordingEventId or StreamId
            // alone.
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

            // Not unique: a serial number can appear in several registrations.
            migrationBuilder.CreateIndex(
                name: "IX_DeviceRegistrations_SerialNumber",
                schema: "ecm",
                table: "DeviceRegistrations",
                column: "SerialNumber");

            // Not unique: several key rows may share one serial number.
            migrationBuilder.CreateIndex(
                name: "IX_DvrKeys_DeviceSerialNumber",
                schema: "ecm",
                table: "DvrKeys",
                column: "DeviceSerialNumber");

            // Not unique: one agency can have several keys.
            migrationBuilder.CreateIndex(
                name: "IX_ElKeys_AgencyId",
                schema: "ecm",
                table: "ElKeys",
                column: "AgencyId");

            // A second event with the same Reid for the same agency is rejected; the same Reid
            // under another agency is accepted.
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

            // Not unique, so stream numbers may repeat across events and within one event.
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

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Assets goes first because it references both RecordingEventStreams and
            // RecordingEvents; dropping either parent before it would fail on the foreign key.
            migrationBuilder.DropTable(
                name: "Assets",
                schema: "ecm");

            migrationBuilder.DropTable(
                name: "DeviceRegistrations",
                schema: "ecm");

            migrationBuilder.DropTable(
                name: "DvrKeys",
                schema: "ecm");

            migrationBuilder.DropTable(
                name: "ElKeys",
                schema: "ecm");

            // Tags and streams must be gone before RecordingEvents, the table their keys point at.
            // The tables with no foreign keys can be dropped in any order.
            migrationBuilder.DropTable(
                name: "RecordingEventTags",
                schema: "ecm");

            migrationBuilder.DropTable(
                name: "StateCapture",
                schema: "ecm");

            migrationBuilder.DropTable(
                name: "RecordingEventStreams",
                schema: "ecm");

            // Dropped last, once nothing references it; the ecm schema created in Up is left in
            // place.
            migrationBuilder.DropTable(
                name: "RecordingEvents",
                schema: "ecm");
        }
    }
}
