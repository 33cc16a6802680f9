/*
 * Maps a Hangfire job to the name used in logs and APM transactions. Normally this is the job's
 * type name, but for IMediator or MediatorWrapper jobs with at least one argument it is the type
 * name of the first argument. A null job gives an empty string.
 */
using Hangfire.Common;

namespace PELRAVEL.EL.Hangfire.Extensions
{
    public static class BackgroundJobsUtils
    {
        private const string MediatorTypeName = "IMediator";
        private const string MediatorWrapperTypeName = "MediatorWrapper";
        private const int MediatorRequestParamPosition = 0;

        public static string ResolveJobName(Job job)
        {
            if (job == null)
            {
                return string.Empty;
            }

            var jobName = job?.Type.Name;
            return jobName switch
            {
                MediatorTypeName or MediatorWrapperTypeName when job.Args.Count > MediatorRequestParamPosition
                    => job.Args[MediatorRequestParamPosition].GetType().Name,
                _ => jobName
            };
        }
    }
}
