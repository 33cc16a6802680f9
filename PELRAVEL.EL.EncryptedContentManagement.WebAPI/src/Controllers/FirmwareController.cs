/*
 * Exposes encrypted firmware metadata, the encrypted package and its enveloped key for a firmware
 * id. Each action sends a query through Mediator and returns either the mapped data as JSON or the
 * raw result as an application/octet-stream file. A FirmwareServiceResponseException from the
 * query becomes a 404. Its body is the exception's Content, parsed as an ErrorResponse by the
 * shared helper at the end of the class. Any other exception propagates.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Primitives;
using PELRAVEL.EL.EncryptedContentManagement.Application.Features.Firmware.Queries.GetEncryptedFirmwareData;
using PELRAVEL.EL.EncryptedContentManagement.Application.Features.Firmware.Queries.GetEncryptedFirmwarePackage;
using PELRAVEL.EL.EncryptedContentManagement.Application.Features.Firmware.Queries.GetFirmwareEncryptionKey;
using PELRAVEL.EL.EncryptedContentManagement.WebAPI.Models.Responses;
using PELRAVEL.EL.EncryptedContentManagement.WebAPI.Swagger.Atrributes;
using PELRAVEL.EL.FirmwareService.Client.V2.Exceptions;
using PELRAVEL.EL.ServiceCore.Attributes;
using System.Text.Json;
using MediatR;
using PELRAVEL.EL.ServiceCore.Models;

namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.Controllers;

/// <summary>
/// The {firmwareId:guid} constraints on the actions mean a non-GUID segment does not match these
/// routes at all, so binding never sees a malformed id.
/// </summary>
[Route("api/ecm/firmware")]
[Header("X-WG-Tenant-Id", true)]
[Header("X-WG-Device-SN", true)]
[Authorize(AuthenticationSchemes = "Certificate")]
public class FirmwareController : BaseController
{
    /// <summary>
    /// Returns firmware data
    /// </summary>
    /// <param name="firmwareId"></param>
    /// <returns>Returns firmware data for provided firmware id</returns>
    [HttpGet("{firmwareId:guid}")]
    [Produces("application/json")]
    [SwaggerResponse(200, typeof(FirmwareDataResponse))]
    [SwaggerResponse(404, typeof(ErrorResponse))]
    public async Task<IActionResult> GetFirmwareData([FromRoute] Guid firmwareId)
    {
        // Every FirmwareServiceResponseException maps to 404 here, whatever status the firmware
        // service itself reported.
        try
        {
            var query = new GetEncryptedFirmwareDataQuery(firmwareId);
            var result = await Mediator.Send(query);
            var mapperResult = Mapper.Map<FirmwareDataResponse>(result);
            return Ok(mapperResult);
        }
        catch (FirmwareServiceResponseException ex)
        {
            return NotFound(DeserializeFirmwareServiceResponseException(ex));
        }
    }

    /// <summary>
    /// Gets encrypted firmware package
    /// </summary>
    /// <param name="firmwareId"></param>
    /// <returns>Returns encrypted firmware package</returns>
    [HttpGet("{firmwareId:guid}/package")]
    [Produces("application/octet-stream", "application/json")]
    [SwaggerResponse(200, typeof(System.IO.File))]
    [SwaggerResponse(404, typeof(ErrorResponse))]
    public async Task<IActionResult> GetEncryptedFirmwarePackage([FromRoute] Guid firmwareId)
    {
        try
        {
            var query = new GetEncryptedFirmwarePackageQuery(firmwareId);
            var result = await Mediator.Send(query);
            // The result is returned as a file download with a fixed content type, and no file
            // name is set.
            return File(result, "application/octet-stream");
        }
        catch (FirmwareServiceResponseException ex)
        {
            return NotFound(DeserializeFirmwareServiceResponseException(ex));
        }
    }

    /// <summary>
    /// Gets firmware enveloped encryption key
    /// </summary>
    /// <param name="firmwareId"></param>
    /// <returns>Retuns firmware enveloped encryption key</returns>
    [HttpGet("{firmwareId:guid}/key")]
    [Produces("application/octet-stream", "application/json")]
    [SwaggerResponse(200, typeof(System.IO.File))]
    [SwaggerResponse(404, typeof(ErrorResponse))]
    public async Task<IActionResult> GetFirmwareEncryptionKey([FromRoute] Guid firmwareId)
    {
        try
        {
            // Only this action forwards the device serial number; the data and package queries
            // take the firmware id alone.
            HttpContext.Request.Headers.TryGetValue("X-WG-Device-SN", out var devEsn);
            var query = new GetFirmwareEncryptionKeyQuery(firmwareId, devEsn);
            var result = await Mediator.Send(query);
            return File(result, "application/octet-stream");

        }
        catch (FirmwareServiceResponseException ex)
        {
            return NotFound(DeserializeFirmwareServiceResponseException(ex));
        }
    }

    /// <summary>
    /// Converts the error payload carried by the exception into the response model. The camelCase
    /// policy means JSON keys are expected in camelCase, so a property named Code is filled from a
    /// key code. Key matching is case-sensitive by default.
    /// </summary>
    private ErrorResponse DeserializeFirmwareServiceResponseException(FirmwareServiceResponseException exc)
    {
        var options = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase
        };

        return JsonSerializer.Deserialize<ErrorResponse>(exc.Content, options);
    }
}
