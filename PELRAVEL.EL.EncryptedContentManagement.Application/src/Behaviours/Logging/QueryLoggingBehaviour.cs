using MediatR;
using Microsoft.Extensions.Logging;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.MediatR;
using RalroMex.DeviceManagement.ESM.Application.Behaviours.Logging;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Behaviours.Logging
{
    /// <summary>
    /// Provides a MediatR pipeline behaviour to add logging to queries that match the CQRS pattern (IQuery via the IQueryHandler). 
    /// </summary>
    /// <typeparam name="TRequest">Type of the query excuting. Handled only when the type of the request is a query.</typeparam>
    /// <typeparam name="TResponse">Expected response back of providing the query.</typeparam>
    public class QueryLoggingBehaviour<TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse>
        where TRequest : IRequest<TResponse>
    {
        private readonly ILogger<QueryLoggingBehaviour<TRequest, TResponse>> _logger;
        private readonly ResolveLogLevel _resolveLogLevel;

        /// <summary>
        /// Initializes an instance of the QueryLoggingBehaviour to log the handling of a query, the execution and its outcome. 
        /// </summary>
        /// <param name="logger">The .NET Core logger instance.</param>
        /// <param name="resolveLogLevel">Logic that is ran to determine the log level of exceptions thrown.</param>
        public QueryLoggingBehaviour(ILogger<QueryLoggingBehaviour<TRequest, TResponse>> logger, ResolveLogLevel resolveLogLevel)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _resolveLogLevel = resolveLogLevel ?? throw new ArgumentNullException(nameof(resolveLogLevel));
        }

        /// <summary>
        /// Pipeline handler. Perform all logging for queries.
        /// </summary>
        /// <param name="request">Type of query.</param>
        /// <param name="next">Next Delegate in the pipeline.</param>
        /// <param name="cancellationToken">Token to cancel the operation.</param>
        /// <returns>Response from the Delegate.</returns>
        public async Task<TResponse> Handle(TRequest request, RequestHandlerDelegate<TResponse> next, CancellationToken cancellationToken)
        {
            // Only queries are logged here; commands are left to the command behaviour.
            if (request is not IQuery<TResponse>)
                return await next();

            var requestName = request.GetType().Name;

            try
            {
                // The request's ToString output is written into the message, so query contents
                // appear in the log text instead of as a structured property.
                _logger.LogInformation($"Handling query {requestName} ({request})");

                var response = await next();
                _logger.LogInformation("Query " + requestName + " handled");

                return response;
            }
            catch (Exception ex)
            {
                var logLevel = _resolveLogLevel(ex);
                // Message is built by concatenation, so the log entry has no structured name or
                // error properties.
                _logger.Log(logLevel, ex, "Query " + requestName + " failed - error: " + ex.Message);
                throw;
            }
        }
    }
}
