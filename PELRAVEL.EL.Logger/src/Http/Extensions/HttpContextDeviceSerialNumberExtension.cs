/*
 * Reads the device serial number stored in HttpContext.Items, converting it with ToString; a null
 * context or an absent entry gives null.
 */
namespace PELRAVEL.EL.Logger.Http.Extensions;

using Microsoft.AspNetCore.Http;

public static class HttpContextDeviceSerialNumberExtension
{
    public static string? GetDeviceSerialNumber(this HttpContext? context)
    {
        object? deviceSerialNumber = null;
        context?.Items.TryGetValue("X-WG-Device-SN", out deviceSerialNumber);
        return deviceSerialNumber?.ToString();
    }
}
