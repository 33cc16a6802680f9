/*
 * Switches RecordingEvents.CompletionTime between two states: nullable with no default (Up), or
 * NOT NULL with GETUTCDATE() as its default (Down). In each direction, oldClrType, oldType and the
 * old nullability or default describe the column as that direction finds it.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Data;

#nullable disable

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Migrations
{
    /// <summary>
    /// CompletionTime stays empty until the event completes: the column takes NULL and loses the
    /// GETUTCDATE() default that 20220911194600_AddRecordingEventTransferCompletionTime gave it.
    /// </summary>
    [DbContext(typeof(EcmContext))]
    [Migration("20220915000000_MakeRecordingEventCompletionTimeNullable")]
    public class MakeRecordingEventCompletionTimeNullable : Migration
    {
        /// <summary>
        /// Up only relaxes the column, so completion times already stored are kept.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AlterColumn<DateTime>(
                name: "CompletionTime",
                schema: "ecm",
                table: "RecordingEvents",
                type: "datetime2",
                nullable: true,
                oldClrType: typeof(DateTime),
                oldType: "datetime2",
                oldDefaultValueSql: "GETUTCDATE()");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The reverse step restores the GETUTCDATE() default, which fills CompletionTime only
            // on later inserts that leave the column out.
            migrationBuilder.AlterColumn<DateTime>(
                name: "CompletionTime",
                schema: "ecm",
                table: "RecordingEvents",
                type: "datetime2",
                nullable: false,
                defaultValueSql: "GETUTCDATE()",
                oldClrType: typeof(DateTime),
                oldType: "datetime2",
                oldNullable: true);
        }
    }
}
