/*
 * Validation exception that groups FluentValidation failures into FailureDto records and records
 * the phase and command in which validation failed; ErrorCode from the base class stays null
 * because only the message is passed up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FluentValidation.Results;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Exceptions;

public class ApplicationValidationException : ServiceApplicationException
{
    private const string DefaultErrorMessage = "One or more validation failures have occurred.";

    /// <summary>
    /// With only a message, Failures becomes an empty list rather than null.
    /// </summary>
    public ApplicationValidationException(string validationPhase, string commandName, string errorMessage) : this(Enumerable.Empty<ValidationFailure>(), validationPhase, commandName, errorMessage)
    {
    }

    public ApplicationValidationException(IEnumerable<ValidationFailure> failures, string validationPhase, string commandName) : this(failures, validationPhase, commandName, DefaultErrorMessage)
    {
    }

    public ApplicationValidationException(IEnumerable<ValidationFailure> failures, string validationPhase, string commandName, string errorMessage) : base(errorMessage)
    {
        // Failures that share both property name and error code merge into one FailureDto: two
        // "NotEmpty" failures on "Name" with messages A and B give one entry holding both
        // messages. A null sequence turns the whole chain null, so the ?? throws
        // ArgumentNullException.
        Failures = failures?
            .GroupBy(f => (f.PropertyName, f.ErrorCode), f => f.ErrorMessage)
            .Select(f => new FailureDto(f.Key.PropertyName, f.Key.ErrorCode, f.ToArray()))
            .ToList() ?? throw new ArgumentNullException(nameof(failures));
        ValidationPhase = validationPhase ?? throw new ArgumentNullException(nameof(validationPhase));
        CommandName = commandName ?? throw new ArgumentNullException(nameof(commandName));
    }

    public IReadOnlyCollection<FailureDto> Failures { get; }

    public string ValidationPhase { get; }

    public string CommandName { get; }
}
