/*
 * Runs every registered FluentValidation validator for a request before the handler, one ruleset
 * phase at a time in the order ValidationPhases.Values returns. The first phase that yields any
 * error throws ApplicationValidationException naming that phase and the request type, so later
 * phases and the handler are skipped. If no phase yields errors, or no validators are registered,
 * control passes to the next pipeline step.
 */
using MediatR;
using FluentValidation;
using System.Linq;
using PELRAVEL.EL.EncryptedContentManagement.Application.Exceptions;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Behaviours.Validation;

public class ValidationBehaviour<TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse>
    where TRequest : IRequest<TResponse>
{
    private readonly IEnumerable<IValidator<TRequest>> _validators;

    public ValidationBehaviour(IEnumerable<IValidator<TRequest>> validators)
    {
        _validators = validators ?? throw new ArgumentNullException(nameof(validators));
    }

    public async Task<TResponse> Handle(TRequest request,
        RequestHandlerDelegate<TResponse> next,
        CancellationToken cancellationToken)
    {
        // With no validators registered, the phase loop is skipped and the request goes straight
        // on.
        if (_validators.Any())
        {
            foreach (var validationPhase in ValidationPhases.Values)
            {
                // Limits this run to rules in the ruleset named after the current phase, for
                // example only Authorization rules during the Authorization pass.
                var selector = ValidatorOptions.Global.ValidatorSelectors.RulesetValidatorSelectorFactory(new[] { validationPhase });

                // All validators of one phase run concurrently, each with a context of its own, and
                // their errors are merged before deciding.
                var validationResults = (await Task.WhenAll(_validators.Select(v => v.ValidateAsync(new ValidationContext<TRequest>(request, new(), selector), cancellationToken))))
                    .SelectMany(r => r.Errors)
                    .Where(f => f != null)
                    .ToList();

                if (validationResults.Count != 0)
                {
                    // Throwing here also skips every later phase, so Data rules never run once
                    // Authorization fails.
                    throw new ApplicationValidationException(validationResults, validationPhase, request.GetType().Name);
                }
            }
        }

        return await next();
    }
}
