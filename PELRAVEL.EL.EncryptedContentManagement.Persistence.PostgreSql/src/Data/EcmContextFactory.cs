/*
 * Builds an EcmContext for EF Core design-time tools such as migrations, on the Npgsql provider
 * with the shared migration-history settings and no connection string.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;
using PELRAVEL.EL.EncryptedContentManagement.Persistence.PostgreSql.Extensions;

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.PostgreSql.Data;
internal class EcmContextFactory : IDesignTimeDbContextFactory<EcmContext>
{
    public EcmContext CreateDbContext(string[] args)
    {
        var optionsBuilder = new DbContextOptionsBuilder<EcmContext>();

        optionsBuilder.UseNpgsql(builder =>
        {
            builder.PostgreSqlConfigure();
        });

        return new EcmContext(optionsBuilder.Options);
    }
}
