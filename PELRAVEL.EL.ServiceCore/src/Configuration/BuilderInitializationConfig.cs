/*
 * Options for building the request pipeline. HTTPS redirection and input sanitization default to
 * on, and no custom exception handler is set.
 */
using Microsoft.AspNetCore.Builder;
using System;

namespace PELRAVEL.EL.ServiceCore.Configuration;

public class BuilderInitializationConfig
{
    public bool UseHttpsRedirection { get; init; } = true;

    public bool UseInputSanitization { get; init; } = true;

    public string EndpointSerialNumberRegex { get; init; } = string.Empty;

    public Action<IApplicationBuilder>? CustomExceptionHandler { get; init; } = null;
}
