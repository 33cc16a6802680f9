/*
 * Job filter that runs each job under a Hangfire distributed lock so that matching jobs don't run
 * at the same time. The lock is keyed by job type and method, and optionally one argument. It is
 * taken in OnPerforming and released in OnPerformed. The retry flag stored in Items is read by
 * CustomBackgroundJobPerformer.
 */
using Hangfire.Common;
using Hangfire.Server;

using System;

namespace PELRAVEL.EL.Hangfire.Extensions.Filters
{
    public class DisableConcurrentExecutionWithArgAttribute : JobFilterAttribute, IServerFilter
    {
        private readonly int _timeoutInSeconds;
        private readonly int _lockArgumentPosition;
        private readonly bool _ifExecuteRetries;

        public DisableConcurrentExecutionWithArgAttribute(int timeoutInSeconds, int lockArgumentPosition, bool ifExecuteRetries = true)
        {
            if (timeoutInSeconds < 0)
            {
                throw new ArgumentException("Timeout argument value should be greater that zero.");
            }

            _timeoutInSeconds = timeoutInSeconds;
            _lockArgumentPosition = lockArgumentPosition;
            _ifExecuteRetries = ifExecuteRetries;
        }

        public void OnPerforming(PerformingContext filterContext)
        {
            var resource = GetResource(filterContext.BackgroundJob.Job);
            var timeout = TimeSpan.FromSeconds(_timeoutInSeconds);

            // The flag is stored before the lock is requested so it is present even when
            // acquisition fails and the exception reaches CustomBackgroundJobPerformer.
            filterContext.Items["ExecuteRetriesIfConcurrentException"] = _ifExecuteRetries;
            var distributedLock = filterContext.Connection.AcquireDistributedLock(resource, timeout);
            filterContext.Items["DistributedLock"] = distributedLock;
        }

        public void OnPerformed(PerformedContext filterContext)
        {
            if (!filterContext.Items.ContainsKey("DistributedLock"))
            {
                throw new InvalidOperationException("Can not release a distributed lock: it was not acquired");
            }

            ((IDisposable)filterContext.Items["DistributedLock"]).Dispose();
        }

        /// <summary>
        /// A position of -1 locks per method; any other value appends that argument's string form.
        /// Example: type App.Jobs.Sync, method Run, position 0, args (42) gives
        /// App.Jobs.Sync.Run.42.
        /// </summary>
        private string GetResource(Job job)
        {
            if (_lockArgumentPosition != -1)
            {
                return $"{job.Type.FullName}.{job.Method.Name}.{job.Args[_lockArgumentPosition]}";
            }

            return $"{job.Type.FullName}.{job.Method.Name}";
        }
    }
}
