/*
 * Installs Hangfire's SQL Server job storage objects as an EF Core migration step by running the
 * script that Hangfire itself generates.
 */
using Hangfire.SqlServer;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Data;

#nullable disable

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(EcmContext))]
    [Migration("20221103152045_AddHangfire")]
    public class AddHangfire : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Objects go into the "Hangfire" schema, and the false argument leaves Hangfire's
            // heavy migrations disabled.
            var script = SqlServerObjectsInstaller.GetInstallScript("Hangfire", false);

            // Passing false keeps the script inside the migration's transaction.
            migrationBuilder.Sql(script, false);
        }
    }
}
