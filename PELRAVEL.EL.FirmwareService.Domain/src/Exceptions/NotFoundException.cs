/*
 * NotFoundException and its file-specific subclass let callers catch missing resources in general
 * or missing files in particular.
 */
using System;

namespace PELRAVEL.EL.FirmwareService.Domain.Exceptions;

public class NotFoundException : Exception
{
    public NotFoundException() { }
    /// <summary>
    /// Inner defaults to null, so the subclass's one-argument base(message) call resolves to this
    /// constructor.
    /// </summary>
    public NotFoundException(string message, Exception? inner = null) : base(message, inner) { }
}

public class NotFoundFileException : NotFoundException
{
    public NotFoundFileException() { }
    public NotFoundFileException(string message) : base(message) { }
    public NotFoundFileException(string message, Exception inner) : base(message, inner) { }
}
