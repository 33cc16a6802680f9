/*
 * Reads the agency and correlation ids stored as job parameters and removes double quotes from the
 * stored value. When the read fails it returns an empty string.
 */
using System;

using Hangfire.Storage;

namespace PELRAVEL.EL.Hangfire.Extensions.Helpers
{
    internal static class StorageConnectionHelpers
    {
        internal static string GetAgencyId(IStorageConnection connection, string jobId)
        {
            return GetGuidJobParameter(connection, jobId, "X-WG-Tenant-Id");
        }

        internal static string GetCorrelationId(IStorageConnection connection, string jobId)
        {
            return GetGuidJobParameter(connection, jobId, "x-pelravel-correlation-id");
        }

        private static string GetGuidJobParameter(IStorageConnection connection, string jobId, string headerName)
        {
            try
            {
                // Any exception yields an empty string, including a NullReferenceException from
                // Replace when the stored value is null.
                return connection.GetJobParameter(jobId, headerName).Replace("\"", "");
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
