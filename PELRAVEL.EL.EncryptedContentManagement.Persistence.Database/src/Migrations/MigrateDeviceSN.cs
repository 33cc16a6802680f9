/*
 * Copies each device's SerialNumber from DeviceRegistrations into the DeviceSerialNumber column of
 * RecordingEvents and StateCapture rows, matching on DeviceId. Down is empty, so rolling back
 * keeps the copied values.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Migrations
{
    /// <inheritdoc />
    public partial class MigrateDeviceSN : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The inner join means rows whose DeviceId has no registration keep their current
            // serial number.
            migrationBuilder.Sql(@"
                UPDATE [ecm].[RecordingEvents]
                SET DeviceSerialNumber = DR.SerialNumber
                FROM [ecm].DeviceRegistrations as DR
                INNER JOIN [ecm].[RecordingEvents] AS RE ON RE.DeviceId = DR.DeviceId
            ");

            // Uses the same join for StateCapture; the alias RE here refers to the StateCapture
            // table.
            migrationBuilder.Sql(@"
                UPDATE [ecm].[StateCapture]
                SET DeviceSerialNumber = DR.SerialNumber
                FROM [ecm].DeviceRegistrations as DR
                INNER JOIN [ecm].[StateCapture] AS RE ON RE.DeviceId = DR.DeviceId
            ");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
