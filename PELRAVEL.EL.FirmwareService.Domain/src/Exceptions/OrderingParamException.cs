/*
 * Exception for bad ordering parameters, built either empty or with a message only.
 */
using System;

namespace PELRAVEL.EL.FirmwareService.Domain.Exceptions;

public class OrderingParamException : Exception
{

    public OrderingParamException() { }

    public OrderingParamException(string message)
        : base(message) { }
}
