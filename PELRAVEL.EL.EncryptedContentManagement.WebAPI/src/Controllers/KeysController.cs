using System;
using System.Threading.Tasks;
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Primitives;
using PELRAVEL.EL.EncryptedContentManagement.Application.Features.Keys.Commands.CreateDvrKey;
using PELRAVEL.EL.EncryptedContentManagement.Application.Features.Keys.Commands.CreateElKey;
using PELRAVEL.EL.EncryptedContentManagement.Application.Features.Keys.Commands.RevokeElKey;
using PELRAVEL.EL.EncryptedContentManagement.Application.Features.Keys.Commands.RotateElKey;
using PELRAVEL.EL.EncryptedContentManagement.Application.Features.Keys.Queries.GetElPublicKey;
using PELRAVEL.EL.EncryptedContentManagement.WebAPI.Models.Requests;
using PELRAVEL.EL.EncryptedContentManagement.WebAPI.Models.Responses;
using PELRAVEL.EL.EncryptedContentManagement.WebAPI.Swagger.Atrributes;
using PELRAVEL.EL.ServiceCore.Attributes;
using PELRAVEL.EL.ServiceCore.Models;
using Stream = System.IO.Stream;

namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.Controllers;

/// <summary>
/// Only the tenant header is required for the whole controller; device headers are declared per
/// action.
/// </summary>
[Route("api/ecm/public-keys")]
[Header("X-WG-Tenant-Id", true)]
[Authorize(AuthenticationSchemes = "Certificate")]
public class KeysController : BaseController
{
    /// <summary>
    /// Generates new key pair (public key and private key) in EMAPI for EL device type
    /// </summary>
    /// <returns>Public key with expiration date</returns>
    [HttpPost("el")]
    [SwaggerResponse(200, typeof(KeyResponse))]
    public async Task<ActionResult<KeyResponse>> GenerateElKeyPair()
    {
        // Takes no input from the request, so the new key pair is chosen by the handler alone.
        var command = new CreateElKeyCommand();
        var result = await Mediator.Send(command);
        var mapperResult = Mapper.Map<KeyResponse>(result);
        return Ok(mapperResult);
    }

    /// <summary>
    /// Revokes EL key pair in EMAPI for provided L&amp;R Body.
    /// </summary>
    /// <returns></returns>
    [HttpPost("el/revoke")]
    [SwaggerResponse(200, null)]
    public async Task<ActionResult<KeyResponse>> RevokeElKeyPair()
    {
        // Revoke and rotate send parameterless commands, so any target selection happens in the
        // handlers.
        var command = new RevokeElKeyCommand();
        await Mediator.Send(command);
        return Ok();
    }

    /// <summary>
    /// Rotates keys in EMAPI for provided L&amp;R Body.
    /// </summary>
    /// <returns></returns>
    [HttpPost("el/rotate")]
    [SwaggerResponse(200, null)]
    [SwaggerResponse(404, typeof(ErrorResponse))]
    public async Task<ActionResult<KeyResponse>> RotateElKeys()
    {
        var command = new RotateElKeyCommand();
        await Mediator.Send(command);
        return Ok();
    }

    /// <summary>
    /// Uploads device verification key to EMAPI 
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    [HttpPost]
    [Header("X-WG-Device-SN", true)]
    [Header("X-WG-Device-Id", true)]
    [SwaggerResponse(201, null)]
    [SwaggerResponse(404, typeof(ErrorResponse))]
    public async Task<ActionResult> CreateDvrKey([FromForm] CreateDvrKeyRequest request)
    {
        // Data may be missing, in which case a null stream goes into the command; the using
        // disposes it when the action ends, after Send.
        using var stream = request.Data?.OpenReadStream();

        HttpContext.Request.Headers.TryGetValue("X-WG-Device-SN", out var devEsn);
        // Both headers come in as StringValues; an absent header gives an empty value rather than
        // an error.
        HttpContext.Request.Headers.TryGetValue("X-WG-Device-Id", out var deviceId);
        var command = new CreateDvrKeyCommand(deviceId, devEsn, stream, request.KeyHash);

        await Mediator.Send(command);
        // Returns 201 without a location or body.
        return StatusCode(StatusCodes.Status201Created);
    }

    /// <summary>
    /// Retrieves public certificate for encryption and envelope encryption for provided L&amp;R Body
    /// </summary>
    /// <param name="agencyId"></param>
    /// <param name="deviceSerialNumber"></param>
    /// <returns></returns>
    [HttpGet("el/encrypted")]
    [SwaggerResponse(200, null, Type = typeof(Stream))]
    [SwaggerResponse(400, null)]
    [SwaggerResponse(404, null)]
    public async Task GetElPublicKey([FromHeader(Name = "X-WG-Tenant-Id")]string agencyId, [FromHeader(Name = "X-WG-Device-SN")] string? deviceSerialNumber)
    {
        // The tenant header serves as the agency id for the lookup.
        var query = new GetElPublicKeyQuery(agencyId, deviceSerialNumber);
        using var stream = await Mediator.Send(query);
        // Content-Disposition has to be set before the body is written, or the header cannot be
        // sent.
        Response.Headers.ContentDisposition =
            "attachment;filename=\"elPublicKey.zip\"";
        // The stream is not null-checked here, unlike the configuration endpoints.
        await stream.CopyToAsync(Response.Body);
    }
}
