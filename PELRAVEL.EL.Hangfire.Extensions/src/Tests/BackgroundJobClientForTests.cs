/*
 * IBackgroundJobClient for tests that runs each created job immediately and synchronously in a
 * fresh service scope instead of enqueueing it, and ignores the requested state. ChangeState does
 * nothing and reports success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Hangfire;
using Hangfire.Common;
using Hangfire.States;

using Microsoft.Extensions.DependencyInjection;

namespace PELRAVEL.EL.Hangfire.Extensions.Tests
{
    public class BackgroundJobClientForTests : IBackgroundJobClient
    {
        private readonly IServiceProvider _services;

        private int _jobId;

        public BackgroundJobClientForTests(IServiceProvider services)
        {
            _services = services;
        }

        public string Create(Job job, IState state)
        {
            // prepare service and params for immadiate execution
            using var scope = _services.CreateScope();
            // The job instance comes from the scope's services when its type is registered.
            // Otherwise it is constructed through its first public constructor, with parameters
            // resolved from the same scope.
            var instance = scope.ServiceProvider.GetService(job.Type) ?? Activator.CreateInstance(job.Type, GetConstructorParameters(scope.ServiceProvider, job.Type));
            // A method that returns a Task is waited on by blocking, while other methods simply
            // run. Exceptions reach the caller.
            Task.Run(() => job.Method.Invoke(instance, job.Args.ToArray()) as Task ?? Task.CompletedTask).GetAwaiter().GetResult();
            // Ids count up from "0", because the post-increment returns the value before adding
            // one.
            return _jobId++.ToString();
        }

        public bool ChangeState(string jobId, IState state, string expectedState)
        {
            // do nothing
            return true;
        }

        private object[] GetConstructorParameters(IServiceProvider services, Type type)
        {
            var constructorParams = new List<object>();
            var constrInfo = type.GetConstructors().FirstOrDefault();
            var parameters = constrInfo?.GetParameters();

            foreach (var param in parameters ?? Enumerable.Empty<System.Reflection.ParameterInfo>())
            {
                var service = services.GetRequiredService(param.ParameterType);
                constructorParams.Add(service);
            }
            return constructorParams.ToArray();
        }
    }
}
