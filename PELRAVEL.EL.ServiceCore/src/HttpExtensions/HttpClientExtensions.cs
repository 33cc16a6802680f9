using System.Net.Http;
using Microsoft.Extensions.DependencyInjection;
using Polly;
using Polly.Extensions.Http;
using PELRAVEL.EL.ServiceCore.Handlers;

namespace PELRAVEL.EL.ServiceCore.HttpExtensions;

public static class HttpClientExtensions
{
    /// <summary>
    /// Adds a retry policy with a timeout per attempt to the HTTP client.
    /// </summary>
    /// <param name="builder">The HTTP client builder.</param>
    /// <param name="retryCount">Number of retries.</param>
    /// <param name="timeout">Timeout of a single attempt in seconds.</param>
    /// <returns>The HTTP client builder.</returns>
    public static IHttpClientBuilder AddRetryPolicy(
        this IHttpClientBuilder builder,
        int retryCount = 3,
        int timeout = 30)
    {
        // Defaults give 3 retries and 30 seconds per attempt.
        var retryPolicy = RetryHandler.ConfigureRetryPolicy(retryCount, timeout);
        return builder.AddPolicyHandler(retryPolicy);
    }
}
