/*
 * Builds a policy for HTTP clients. Each attempt is cut off by an optimistic timeout. Transient
 * HTTP errors, timeouts and wrapped HttpRequestExceptions are retried with exponentially growing
 * waits.
 */
using System;
using System.Net.Http;
using Polly;
using Polly.Extensions.Http;
using Polly.Timeout;

namespace PELRAVEL.EL.ServiceCore.Handlers
{
    internal class RetryHandler
    {
        public static IAsyncPolicy<HttpResponseMessage> ConfigureRetryPolicy(int retryCount, int timeout)
        {
            var timeoutPolicy = Policy.TimeoutAsync<HttpResponseMessage>(timeout, TimeoutStrategy.Optimistic);

            var waitAndRetryPolicy = HttpPolicyExtensions
                .HandleTransientHttpError()
                .Or<TimeoutRejectedException>()
                .OrInner<HttpRequestException>()
                .WaitAndRetryAsync(retryCount, (retryAttempt) => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));

            // Wrapping puts the timeout inside the retry. Each attempt gets its own time limit,
            // and the TimeoutRejectedException it throws is one of the handled cases, so a
            // timed-out attempt is retried.
            return waitAndRetryPolicy.WrapAsync(timeoutPolicy);
        }
    }
}
