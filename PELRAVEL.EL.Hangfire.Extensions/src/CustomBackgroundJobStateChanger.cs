/*
 * Wraps Hangfire's state changer so every state transition is logged inside scopes that carry the
 * job's correlation id and job id. When they are available, the resolved job name and agency id
 * are added too. The actual change is then passed unchanged to the inner changer.
 */
using Hangfire.Storage.Monitoring;
using Hangfire.States;

using Microsoft.AspNetCore.HeaderPropagation;
using Microsoft.Extensions.Logging;

using PELRAVEL.EL.Hangfire.Extensions.Helpers;
using PELRAVEL.EL.Logger.Extensions;

using System;

namespace PELRAVEL.EL.Hangfire.Extensions
{

    internal class CustomBackgroundJobStateChanger : IBackgroundJobStateChanger
    {
        private readonly IBackgroundJobStateChanger _inner;
        private readonly ILogger<CustomBackgroundJobStateChanger> _logger;

        public CustomBackgroundJobStateChanger(IBackgroundJobStateChanger inner, ILogger<CustomBackgroundJobStateChanger> logger)
        {
            _inner = inner ?? throw new ArgumentNullException(nameof(inner));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }
        public IState ChangeState(StateChangeContext context)
        {
            // Details are fetched only to name the job. If the lookup fails it returns null,
            // ResolveJobName then returns an empty string, and no request scope is opened.
            var jobDetailsDto = GetJobDetailsDto(context);

            var agencyId = StorageConnectionHelpers.GetAgencyId(context.Connection, context.BackgroundJobId);
            var corId = StorageConnectionHelpers.GetCorrelationId(context.Connection, context.BackgroundJobId);

            using var _ = _logger.SetCorrelationId(corId);

            var jobName = BackgroundJobsUtils.ResolveJobName(jobDetailsDto?.Job);

            using var __ = string.IsNullOrEmpty(jobName) ? null : _logger.SetReq(jobName);
            using var ___ = _logger.SetJobId(context.BackgroundJobId);
            using var ____ = string.IsNullOrEmpty(agencyId) ? null : _logger.SetAgencyId(agencyId);

            return _inner.ChangeState(context);
        }

        /// <summary>
        /// Any storage exception is swallowed so a failed monitoring lookup never blocks the state
        /// change.
        /// </summary>
        private static JobDetailsDto GetJobDetailsDto(StateChangeContext context)
        {
            try
            {
                return context.Storage.GetMonitoringApi().JobDetails(context.BackgroundJobId);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
