/*
 * Exposes device-facing endpoints for state captures: create a capture record, upload its data as
 * a form file, and poll its status. Each action builds a MediatR command or query, sends it
 * through the inherited Mediator, and then maps the result or streams it out. The device serial
 * number comes from a required header.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using PELRAVEL.EL.EncryptedContentManagement.Application.Features.StateCaptures.Commands.CreateStateCapture;
using PELRAVEL.EL.EncryptedContentManagement.Application.Features.StateCaptures.Commands.UploadStateCapture;
using PELRAVEL.EL.EncryptedContentManagement.Application.Features.StateCaptures.Queries.GetStateCaptureStatus;
using PELRAVEL.EL.EncryptedContentManagement.WebAPI.Models.Requests;
using PELRAVEL.EL.EncryptedContentManagement.WebAPI.Swagger.Atrributes;
using PELRAVEL.EL.ServiceCore.Attributes;
using PELRAVEL.EL.ServiceCore.Models;

namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.Controllers;

[Route("api/ecm/state-captures")]
[Header("X-WG-Tenant-Id", isRequired: true)]
[Header("X-WG-Device-SN", isRequired: true)]
[Header("X-WG-State-Capture-Id", isRequired: false)]
[Header("X-WG-State-Capture-File-Name", isRequired: false)]
[Authorize(AuthenticationSchemes = "Certificate")]
public class StateCapturesController : BaseController
{
	/// <summary>
	/// 512 × 1024 × 1024 = 536,870,912 bytes, applied to both the whole request and the multipart
	/// body on upload.
	/// </summary>
	private const int _requestSizeLimitInBytes = 512 * 1024 * 1024; //512 MB

	[HttpPost]
	[SwaggerResponse(StatusCodes.Status200OK, typeof(Models.Responses.StateCaptureResponse))]
	public async Task<ActionResult<Models.Responses.StateCaptureResponse>> CreateStateCapture([FromBody] CreateStateCaptureRequest request, [FromHeader(Name = "X-WG-Device-SN")] string deviceSerialNumber)
	{
		CreateStateCaptureCommand command = Mapper.Map<CreateStateCaptureCommand>(request);
		// The serial number is set after mapping, so the header value replaces whatever the
		// mapping left in that member before the handler sees it.
		command.DeviceSerialNumber = deviceSerialNumber;

		Application.Models.Dtos.StateCaptures.StateCaptureDto state = await Mediator.Send(command);

		return Mapper.Map<Models.Responses.StateCaptureResponse>(state);
	}

	[HttpPost("{stateCaptureId}/upload")]
	[RequestSizeLimit(_requestSizeLimitInBytes)]
	[RequestFormLimits(MultipartBodyLengthLimit = _requestSizeLimitInBytes)]
	[SwaggerResponse(StatusCodes.Status200OK, typeof(Models.Responses.StateCaptureResponse))]
	[SwaggerResponse(StatusCodes.Status404NotFound, typeof(ErrorResponse))]
	public async Task<ActionResult<Models.Responses.StateCaptureResponse>> UploadStateCapture([FromRoute] Guid stateCaptureId, [FromForm] UploadStateCaptureRequest request)
	{
		// The form file stream is disposed when the action ends, after the handler has finished
		// with it; a missing file passes null to the command.
		await using Stream? dataStream = request.Data?.OpenReadStream();

		UploadStateCaptureCommand command = new(stateCaptureId, dataStream, request.TransferHash, request.KeyHash);

		Application.Models.Dtos.StateCaptures.StateCaptureDto state = await Mediator.Send(command);

		return Mapper.Map<Models.Responses.StateCaptureResponse>(state);
	}

	[HttpGet("{stateCaptureId}/status")]
	[SwaggerResponse(StatusCodes.Status200OK, typeof(Stream))]
	[SwaggerResponse(StatusCodes.Status204NoContent)]
	[SwaggerResponse(StatusCodes.Status404NotFound, typeof(ErrorResponse))]
	public async Task GetStateCaptureStatus([FromRoute] Guid stateCaptureId, [FromQuery] bool force, [FromHeader(Name = "X-WG-Device-SN")] string deviceSerialNumber)
	{
		// force goes into the query unchanged, and its effect lies with the handler.
		GetStateCaptureStatusQuery request = new(stateCaptureId, deviceSerialNumber, force);

		await using Stream? responseStream = await Mediator.Send(request);

		// A null stream ends the call with 204 and an empty body; any other stream is copied into
		// the response under the default status.
		if (responseStream == null)
		{
			Response.StatusCode = StatusCodes.Status204NoContent;
			return;
		}

		await responseStream.CopyToAsync(Response.Body);
	}
}
