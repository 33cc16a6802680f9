/*
 * Runs Entity Framework Core migrations for the named context as a standalone bundle executable,
 * passing command-line arguments through.
 */
using System.Reflection;
using Microsoft.EntityFrameworkCore.Migrations.Design;

internal class Program
{
    /// <summary>
    /// One assembly supplies both the migrations and the startup code, and Execute's result becomes
    /// the process exit code.
    /// </summary>
    private static int Main(string[] args) => MigrationsBundle.Execute(
        "PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Data.EcmContext",
        Assembly.Load(new AssemblyName("PELRAVEL.EL.EncryptedContentManagement.Persistence.Database")),
        Assembly.Load(new AssemblyName("PELRAVEL.EL.EncryptedContentManagement.Persistence.Database")),
        args);
}
