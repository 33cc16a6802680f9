using MediatR;
using Microsoft.Extensions.Logging;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.MediatR;
using PELRAVEL.EL.EncryptedContentManagement.Application.Exceptions;
using RalroMex.DeviceManagement.ESM.Application.Behaviours.Logging;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Behaviours.Logging
{
    /// <summary>
    /// Provides a MediatR pipeline behaviour to add logging to commands that match the CQRS pattern (ICommand via the ICommandHandler). 
    /// </summary>
    /// <typeparam name="TRequest">Type of the command excuting. Handled only when the type of the request is a command.</typeparam>
    /// <typeparam name="TResponse">Expected response back of providing the command. Can be as simple as default if the command is void in nature.</typeparam>
    public class CommandLoggingBehaviour<TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse>
        where TRequest : IRequest<TResponse>
    {
        private readonly ILogger<CommandLoggingBehaviour<TRequest, TResponse>> _logger;
        private readonly ResolveLogLevel _resolveLogLevel;

        /// <summary>
        /// Initializes an instance of the CommandLoggingBehaviour to log the handling of a command, the execution and its outcome. 
        /// </summary>
        /// <param name="logger">The .NET Core logger instance.</param>
        /// <param name="resolveLogLevel">Logic that is ran to determine the log level of exceptions thrown.</param>
        public CommandLoggingBehaviour(ILogger<CommandLoggingBehaviour<TRequest, TResponse>> logger, ResolveLogLevel resolveLogLevel)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _resolveLogLevel = resolveLogLevel ?? throw new ArgumentNullException(nameof(resolveLogLevel));
        }

        /// <summary>
        /// Pipeline handler. Perform all logging for commands.
        /// </summary>
        /// <param name="request">Type of command.</param>
        /// <param name="next">Next Delegate in the pipeline.</param>
        /// <param name="cancellationToken">Token to cancel the operation.</param>
        /// <returns>Response from the Delegate.</returns>
        public async Task<TResponse> Handle(TRequest request, RequestHandlerDelegate<TResponse> next, CancellationToken cancellationToken)
        {
            // Requests that are not commands pass straight through, letting queries be logged by
            // the query behaviour alone.
            if (request is not ICommand<TResponse>)
                return await next();

            var requestName = request.GetType().Name;

            try
            {
                _logger.LogInformation("Handling command {CommandName}", requestName);

                var response = await next();

                _logger.LogInformation("Command {CommandName} handled", requestName);

                return response;
            }
            catch (ApplicationValidationException validationException)
            {
                _logger.LogWarning(validationException, "Command {CommandName} failed - error: {ErrorMessage}", requestName, validationException.Message);
                throw;
            }
            catch (Exception ex)
            {
                // The resolver picks the level per exception type, so expected failures need not
                // log as errors. The exception is rethrown with its stack intact.
                var logLevel = _resolveLogLevel(ex);
                _logger.Log(logLevel, ex, "Command {CommandName} failed - error: {ErrorMessage}", requestName, ex.Message);
                throw;
            }
        }
    }
}
