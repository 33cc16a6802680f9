/*
 * Serves the officer configuration file for a device configuration. The route id and the
 * X-WG-Device-SN header value go into a query sent through Mediator. The returned stream is copied
 * straight into the response body, or a 204 with no body is sent when the query yields null.
 */
using System;
using System.Threading.Tasks;
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Primitives;
using PELRAVEL.EL.EncryptedContentManagement.Application.Exceptions;
using PELRAVEL.EL.EncryptedContentManagement.Application.Features.Configurations.Queries.GetConfigurationOfficers;
using PELRAVEL.EL.EncryptedContentManagement.WebAPI.Swagger.Atrributes;
using PELRAVEL.EL.ServiceCore.Attributes;
using PELRAVEL.EL.ServiceCore.Models;
using Stream = System.IO.Stream;

namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.Controllers;

[Route("api/ecm/configurations")]
[Header("X-WG-Tenant-Id", true)]
[Header("X-WG-Device-SN", true)]
[Authorize(AuthenticationSchemes = "Certificate")]
public class ConfigurationsController : BaseController
{
    /// <summary>
    /// Retrieves a config file with officer public keys for a given deviceConfigurationId
    /// </summary>
    /// <param name="deviceConfigurationId"></param>
    /// <returns></returns>
    [HttpGet("{deviceConfigurationId}/officers")]
    [SwaggerResponse(200, typeof(Stream))]
    [SwaggerResponse(204, null)]
    [SwaggerResponse(404, typeof(ErrorResponse))]
    public async Task GetDeviceConfigurationOfficers([FromRoute] string deviceConfigurationId)
    {
        // If the header is absent, TryGetValue leaves devEsn as an empty StringValues instead of
        // failing, so the query still runs.
        HttpContext.Request.Headers.TryGetValue("X-WG-Device-SN", out var devEsn);
        var query = new GetConfigurationOfficersQuery(deviceConfigurationId, devEsn);
        // The using declaration disposes the stream when the method exits, after the copy below
        // has finished.
        using var stream = await Mediator.Send(query);

        if(stream is null)
        {
            Response.StatusCode = StatusCodes.Status204NoContent;
            return;
        }

        await stream.CopyToAsync(Response.Body);
    }
}
