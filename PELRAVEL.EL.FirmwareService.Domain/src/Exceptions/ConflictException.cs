/*
 * Custom exception for conflicts, with the usual empty, message and message-plus-inner
 * constructors.
 */
using System;

namespace PELRAVEL.EL.FirmwareService.Domain.Exceptions;

public class ConflictException : Exception
{
    public ConflictException() { }

    public ConflictException(string message)
        : base(message) { }

    public ConflictException(string message, Exception inner)
        : base(message, inner) { }
}
