/*
 * Maps an exception to a Microsoft.Extensions.Logging LogLevel, so callers can choose the level at
 * which each failure is logged.
 */
using Microsoft.Extensions.Logging;
using System;

namespace RalroMex.DeviceManagement.ESM.Application.Behaviours.Logging
{
    public delegate LogLevel ResolveLogLevel(Exception e);
}
