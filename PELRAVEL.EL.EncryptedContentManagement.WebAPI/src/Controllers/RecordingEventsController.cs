/*
 * Exposes device-facing endpoints for recording events, all behind certificate authentication.
 * Each action turns the HTTP input into a MediatR command, sends it through the inherited Mediator
 * and shapes the result. Create reads an uploaded metadata zip and returns the mapped event, or
 * 204 when the handler yields nothing. Complete streams the handler's output straight into the
 * response body, and status returns the mapped status or 404.
 */
using AutoMapper;
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using PELRAVEL.EL.EncryptedContentManagement.Application.Features.RecordingEvents.Commands.CompleteRecordingEvent;
using PELRAVEL.EL.EncryptedContentManagement.Application.Features.RecordingEvents.Commands.CreateRecordingEvent;
using PELRAVEL.EL.EncryptedContentManagement.Application.Features.RecordingEvents.Commands.GetRecordingEventStatus;
using PELRAVEL.EL.EncryptedContentManagement.WebAPI.Models.Requests;
using PELRAVEL.EL.EncryptedContentManagement.WebAPI.Swagger.Atrributes;
using PELRAVEL.EL.ServiceCore.Attributes;
using PELRAVEL.EL.ServiceCore.Models;

namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.Controllers;

[Route("api/ecm/recording-events")]
[Header("X-WG-Tenant-Id", isRequired: true)]
[Header("X-WG-Reid", isRequired: false)]
[Header("X-WG-Device-SN", isRequired: false)]
[Authorize(AuthenticationSchemes = "Certificate")]
public class RecordingEventsController : BaseController
{
    [HttpPost]
    [SwaggerResponse(StatusCodes.Status200OK, typeof(Models.Responses.RecordingEventResponse))]
    [SwaggerResponse(StatusCodes.Status204NoContent)]
    [SwaggerResponse(StatusCodes.Status404NotFound, typeof(ErrorResponse))]
    public async Task<ActionResult<Models.Responses.RecordingEventResponse>> CreateRecordingEvent([FromForm] CreateRecordingEventRequest request, [FromHeader(Name = "X-WG-Device-Id")] Guid deviceId, [FromHeader(Name = "X-WG-Device-SN")] string serialNumber)
    {
        using Stream? metadataZipStream = request.MetadataZip?.OpenReadStream();

        // The event id comes from the zip's file name: ".json.zip" is dropped and underscores
        // become colons, so "ab_cd.json.zip" yields "ab:cd". With no file, the null-conditional
        // chain passes null.
        CreateRecordingEventCommand command = new(request.MetadataZip?.FileName?.Replace(".json.zip", string.Empty).Replace("_", ":"), metadataZipStream, request.TransferHash, deviceId, request.KeyHash, serialNumber);

        Application.Models.Dtos.RecordingEvents.RecordingEventDto? recordingEvent = await Mediator.Send(command);

        // A null result from the handler is answered with 204 rather than an error.
        if (recordingEvent == null)
            return NoContent();

        Models.Responses.RecordingEventResponse response = Mapper.Map<Models.Responses.RecordingEventResponse>(recordingEvent);

        return Ok(response);
    }

    [HttpPut("{reid}/complete")]
    [SwaggerResponse(StatusCodes.Status200OK, typeof(Stream))]
    [SwaggerResponse(StatusCodes.Status204NoContent)]
    public async Task CompleteRecordingEvent([FromRoute] string reid, [FromQuery] bool force, [FromHeader(Name = "X-WG-Device-SN")] string serialNumber)
    {
        // force is passed straight into the command, and its effect lies with the handler.
        CompleteRecordingEventCommand command = new(reid, serialNumber, force);

        using Stream? stream = await Mediator.Send(command);

        // With no stream the status is set to 204 and nothing is written; otherwise the status
        // stays at its default and the content is copied out.
        if (stream == null)
        {
            Response.StatusCode = StatusCodes.Status204NoContent;
            return;
        }

        await stream.CopyToAsync(Response.Body);
    }

    [HttpGet("{reid}/status")]
    [SwaggerResponse(StatusCodes.Status200OK, typeof(Models.Responses.RecordingEventStatusResponse))]
    [SwaggerResponse(StatusCodes.Status404NotFound)]
    public async Task<ActionResult<Models.Responses.RecordingEventStatusResponse>> StatusRecordingEvent([FromRoute] string reid)
    {
        GetRecordingEventStatusCommand command = new(reid);

        Application.Models.Dtos.RecordingEvents.RecordingEventStatusDto? status = await Mediator.Send(command);

        // An unknown reid gives a bare 404 with no error body.
        if (status == null)
            return NotFound();

        Models.Responses.RecordingEventStatusResponse response = Mapper.Map<Models.Responses.RecordingEventStatusResponse>(status);

        return Ok(response);
    }
}
