/*
 * Registers two recurring Hangfire jobs at startup, recording-event cleanup and key rotation, each
 * on a schedule string passed in by the caller.
 */
using Hangfire;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using PELRAVEL.EL.EncryptedContentManagement.Application.Housekeeping;

namespace PELRAVEL.EL.EncryptedContentManagement.Common.Extensions
{
    public static class BackgroundJobExtensions
    {
        private const string EventCleanupJobName = "RecordingEventCleanup";
        private const string KeyRotationJobName = "ELKeyRotation";

        public static void InitializeBackgroundJobs(
            this IApplicationBuilder app,
            string eventCleanupSchedule,
            string keyRotationSchedule)
        {
            var recurringJobManager = app.ApplicationServices.GetRequiredService<IRecurringJobManager>();

            // Jobs are keyed by name, so running this on every start updates the existing schedule
            // instead of adding a second job.
            recurringJobManager.AddOrUpdate<RecordingEventCleaner>(
                EventCleanupJobName,
                j => j.CleanAsync(),
                eventCleanupSchedule);

            // Only the expression is stored here; the null argument is saved with the job and
            // passed on each scheduled run.
            recurringJobManager.AddOrUpdate<IElKeyRotationManager>(
                KeyRotationJobName,
                j => j.ProcessAsync(null),
                keyRotationSchedule);
        }
    }
}
