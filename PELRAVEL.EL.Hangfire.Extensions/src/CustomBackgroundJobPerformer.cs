/*
 * Wraps Hangfire's job performer so each job runs inside logging scopes and an Elastic APM
 * transaction named after the job. The scopes carry the correlation id, job name, job id and, when
 * present, the agency id. The correlation id is read from the job's stored parameters, or
 * generated and stored back when absent, and is also written into the propagated outgoing headers.
 * The inner performer is called through PerformJob, which turns a lock-timeout failure into a null
 * result when the job's filter turned retries off.
 */
using Hangfire.Server;

using Elastic.Apm;
using Elastic.Apm.Api;

using System;
using System.Collections.Generic;

using Microsoft.AspNetCore.HeaderPropagation;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;

using PELRAVEL.EL.Hangfire.Extensions.Helpers;
using PELRAVEL.EL.Logger.Extensions;

namespace PELRAVEL.EL.Hangfire.Extensions
{
    internal class CustomBackgroundJobPerformer : IBackgroundJobPerformer
    {
        private readonly IBackgroundJobPerformer _inner;
        private readonly HeaderPropagationValues _headerPropagationValues;
        private readonly ILogger<CustomBackgroundJobPerformer> _logger;

        public CustomBackgroundJobPerformer(
            IBackgroundJobPerformer inner, HeaderPropagationValues headerPropagationValues, ILogger<CustomBackgroundJobPerformer> logger)
        {
            _inner = inner ?? throw new ArgumentNullException(nameof(inner));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _headerPropagationValues = headerPropagationValues;
        }

        public object Perform(PerformContext context)
        {
            var jobName = BackgroundJobsUtils.ResolveJobName(context.BackgroundJob.Job);

            // This runs before the logging scopes open. Generating and saving a missing id here
            // lets CustomBackgroundJobStateChanger, which reads the same job parameter, log the
            // same id later.
            var correlationId = GetAndSetCorrelationId(context);
            var agencyId = StorageConnectionHelpers.GetAgencyId(context.Connection, context.BackgroundJob.Id);

            using var _ = _logger.SetCorrelationId(correlationId);
            using var __ = _logger.SetReq(jobName);
            using var ___ = _logger.SetJobId(context.BackgroundJob.Id);
            // No agency scope is opened when the parameter is missing or unreadable. A null in a
            // using declaration is allowed and disposes nothing.
            using var ____ = string.IsNullOrEmpty(agencyId) ? null : _logger.SetAgencyId(agencyId);

            if (_headerPropagationValues != null)
            {
                // Headers is created here when null, with case-insensitive keys, so the
                // correlation id can be set for outgoing calls made while the job runs.
                _headerPropagationValues.Headers ??= new Dictionary<string, StringValues>(StringComparer.OrdinalIgnoreCase);
                _headerPropagationValues.Headers["x-pelravel-correlation-id"] = correlationId;
            }

            ITransaction transaction = null;
            // A failure to start the APM transaction is swallowed and leaves transaction null, so
            // the job still runs, just without tracing.
            try
            {
                //filters exceptions - only job task exceptions are logged in apm
                transaction = Elastic.Apm.Agent.Tracer.StartTransaction(jobName, "exec");
            }
            catch (Exception)
            {
            }

            try
            {
                return PerformJob(context);
            }
            catch (Exception e)
            {
                // Exceptions that PerformJob swallows never reach this point, so lock timeouts
                // that are not retried are not recorded in APM.
                transaction?.CaptureException(e);
                throw;
            }
            finally
            {
                transaction?.End();
            }
        }

        private static string GetAndSetCorrelationId(PerformContext context)
        {
            var correlationId = StorageConnectionHelpers.GetCorrelationId(context.Connection, context.BackgroundJob.Id);

            if (string.IsNullOrEmpty(correlationId))
            {
                correlationId = Guid.NewGuid().ToString();
                context.Connection.SetJobParameter(context.BackgroundJob.Id, "x-pelravel-correlation-id", correlationId);
            }
            return correlationId;
        }

        private object PerformJob(PerformContext context)
        {
            try
            {
                return _inner.Perform(context);
            }
            catch (JobPerformanceException e) when (!IfExecuteRetry(context) && e.InnerException is global::Hangfire.Storage.DistributedLockTimeoutException)
            {
                _logger.LogInformation(e,
                    $"DistributedLockTimeoutException occured during job processing, job: {context.BackgroundJob.Job.Type.Name} will not be retried");
                return null;
            }
        }

        /// <summary>
        /// Reads the flag that DisableConcurrentExecutionWithArgAttribute stores in Items. When the
        /// flag is absent or not a bool the result is true, and the exception is rethrown as usual.
        /// </summary>
        private static bool IfExecuteRetry(PerformContext context)
        {
            context.Items.TryGetValue("ExecuteRetriesIfConcurrentException", out var ifExecuteRetry);
            return (ifExecuteRetry as bool?) ?? true;
        }
    }
}
