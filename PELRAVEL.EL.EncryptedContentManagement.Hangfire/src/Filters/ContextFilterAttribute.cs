/*
 * Carries request context from the code that enqueues a job into the worker that runs it. When a
 * job is created, the current context's items are stored as a job parameter. Before the job runs,
 * they are read back and used to initialize the worker's context, and after it runs the context is
 * reset, so Initialize and Reset bracket each execution.
 */
using Hangfire.Client;
using Hangfire.Common;
using Hangfire.Server;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Context;
using PELRAVEL.DM.EncryptedContentManagement.Context.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PELRAVEL.EL.EncryptedContentManagement.Hangfire.Filters
{
    public class ContextFilterAttribute : JobFilterAttribute, IClientFilter, IServerFilter
    {
        /// <summary>
        /// The parameter name is part of stored jobs, so renaming it would leave already-queued
        /// jobs without their context.
        /// </summary>
        private const string _requestContextItems = "RequestContextItemsKey";
        private readonly IRequestContextAccessor _requestContextAccessor;
        private readonly IRequestContextInitializer _requestContextInitializer;
        public ContextFilterAttribute(
           IRequestContextAccessor requestContextAccessor,
           IRequestContextInitializer requestContextInitializer)
        {
            _requestContextAccessor = requestContextAccessor ?? throw new ArgumentNullException(nameof(requestContextAccessor));
            _requestContextInitializer = requestContextInitializer ?? throw new ArgumentNullException(nameof(requestContextInitializer));
        }
        public void OnCreating(CreatingContext filterContext)
        {
            // A null context, null items or an empty collection writes no parameter.
            if (_requestContextAccessor.RequestContext?.Items?.Any() == true)
            {
                filterContext.SetJobParameter(_requestContextItems, _requestContextAccessor.RequestContext.Items);
            }
        }
        public void OnCreated(CreatedContext filterContext)
        { }
        public void OnPerforming(PerformingContext filterContext)
        {
            // A missing parameter becomes an empty dictionary, so Initialize is called for every
            // job, with or without stored items.
            var requestContextItems = filterContext.GetJobParameter<Dictionary<string, object>>(_requestContextItems) ?? new Dictionary<string, object>();
            _requestContextInitializer.Initialize(requestContextItems);
        }
        public void OnPerformed(PerformedContext filterContext)
        {
            // Clears what OnPerforming set, so one job's context does not remain for the next job
            // on the same worker.
            _requestContextInitializer.Reset();
        }
    }
}
