/*
 * Init-only settings holding the database connection string and two switches: one for PostgreSQL,
 * one for database-backed storage.
 */
using System.Diagnostics.CodeAnalysis;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Configuration;

[ExcludeFromCodeCoverage]
public class DatabaseConfiguration
{
    public string ConnectionString { get; init; }
    public bool UsePostgreSql { get; init; }
    public bool UseDatabaseStorage { get; init; }
}
