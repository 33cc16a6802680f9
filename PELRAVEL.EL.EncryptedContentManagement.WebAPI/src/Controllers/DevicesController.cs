/*
 * Handles device registration and device-scoped downloads. Every action first checks that an
 * X-WG-User-Agent item was placed in HttpContext.Items earlier in the request, and throws a
 * Forbidden ApplicationSecurityException if it was not. It then builds a command or query, sends
 * it through Mediator, and either maps the result to a response model or streams it into the
 * response body. The configuration download answers 204 when the query returns null.
 */
using System;
using System.Threading.Tasks;
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Primitives;
using PELRAVEL.EL.EncryptedContentManagement.Application.Exceptions;
using PELRAVEL.EL.EncryptedContentManagement.Application.Features.Devices.Commands.RegisterDeviceCommand;
using PELRAVEL.EL.EncryptedContentManagement.Application.Features.Devices.Queries.GetDeviceConfiguration;
using PELRAVEL.EL.EncryptedContentManagement.Application.Features.Devices.Queries.GetDeviceLatestFirmware;
using PELRAVEL.EL.EncryptedContentManagement.WebAPI.Models.Requests;
using PELRAVEL.EL.EncryptedContentManagement.WebAPI.Models.Responses;
using PELRAVEL.EL.EncryptedContentManagement.WebAPI.Swagger.Atrributes;
using PELRAVEL.EL.ServiceCore.Attributes;
using ErrorResponse = PELRAVEL.EL.ServiceCore.Models.ErrorResponse;
using Stream = System.IO.Stream;

namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.Controllers;

[Route("api/ecm/devices")]
[Header("X-WG-Tenant-Id", true)]
[Header("X-WG-User-Agent", true)]
[Header("X-WG-Device-SN", false)]
[Authorize(AuthenticationSchemes = "Certificate")]
public class DevicesController : BaseController
{
    /// <summary>
    /// Registers a device in the EMAPI and/or updates existing device configuration
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    [HttpPost] 
    [SwaggerResponse(200, typeof(RegisterDeviceResponse))]
    [SwaggerResponse(409, typeof(ErrorResponse))]
    public async Task<ActionResult<RegisterDeviceResponse>> Register(RegisterDeviceRequest request)
    {
        // Only the key's presence in Items is checked, not the request header itself, so whatever
        // sets this item decides which callers may register.
        if (!HttpContext.Items.ContainsKey("X-WG-User-Agent"))
            throw new ApplicationSecurityException("UserAgent not supported!", System.Net.HttpStatusCode.Forbidden);

        var command = new RegisterDeviceCommand(request.SerialNumber, request.FriendlyName, request.ConfigVersion, request.ConfigurationId, request.FirmwareVersion, request.DeviceType);

        var result = await Mediator.Send(command);
        // The Mediator result is converted to the API model, so the application-layer type is not
        // returned to the client directly.
        var mappingResults = Mapper.Map<RegisterDeviceResponse>(result);

        return Ok(mappingResults);
    }

    /// <summary>
    /// Retrieves a device configuration for a given device
    /// </summary>
    /// <param name="deviceId"></param>
    /// <param name="serialNumber"></param>
    /// <returns></returns>
    [HttpGet("{deviceId}/configuration")]
    [SwaggerResponse(200, typeof(Stream))]
    [SwaggerResponse(204, null)]
    [SwaggerResponse(404, typeof(ErrorResponse))]
    [Header("X-WG-Device-SN", true)]
    public async Task GetDeviceConfiguration([FromRoute] Guid deviceId, [FromHeader(Name = "X-WG-Device-SN")] string? serialNumber)
    {
        if (!HttpContext.Items.ContainsKey("X-WG-User-Agent"))
            throw new ApplicationSecurityException("UserAgent not supported!", System.Net.HttpStatusCode.Forbidden);


        var query = new GetDeviceConfigurationQuery(deviceId, serialNumber);
        var stream = await Mediator.Send(query);
        // A null stream means there is nothing to send, so the status is set to 204 and the method
        // returns without touching the body.
        if (stream == null)
        {
            Response.StatusCode = StatusCodes.Status204NoContent;
            return;
        }

        // await using disposes the stream asynchronously once the copy completes or throws, and it
        // is only reached for a non-null stream.
        await using (stream)
        {
            await stream.CopyToAsync(Response.Body);
        }
    }

    /// <summary>
    /// Retrieves the current firmware version for provided device serial number
    /// </summary>
    /// <param name="deviceId"></param>
    /// <param name="serialNumber"></param>
    /// <returns></returns>
    [HttpGet("{deviceId}/firmware/latest")]
    [SwaggerResponse(200, typeof(DeviceLatestFirmwareResponse))]
    [SwaggerResponse(404, null)]
    public async Task<IActionResult> GetDeviceLatestFirmware([FromRoute] Guid deviceId, [FromHeader(Name = "X-WG-Device-SN")] string serialNumber)
    {
        if(!HttpContext.Items.ContainsKey("X-WG-User-Agent"))
            throw new ApplicationSecurityException("UserAgent not supported!", System.Net.HttpStatusCode.Forbidden);

        // The argument order here is serial number first, then device id, which is the reverse of
        // GetDeviceConfigurationQuery.
        var query = new GetDeviceLatestFirmwareQuery(serialNumber, deviceId);
        var result = await Mediator.Send(query);
        var mapperResult = Mapper.Map< DeviceLatestFirmwareResponse>(result);
        return Ok(mapperResult);
    }
}
