/*
 * Reports the service's public status without requiring authentication. A status query goes
 * through Mediator, and its result is mapped to PublicStatusResponse, or 404 is returned when
 * there is none.
 */
using System.Threading.Tasks;
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using PELRAVEL.EL.EncryptedContentManagement.Application.Features.PublicStatus.Queries.GetPublicStatusQuery;
using PELRAVEL.EL.EncryptedContentManagement.WebAPI.Models.Responses;
using PELRAVEL.EL.ServiceCore.Attributes;

namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.Controllers;

[Route("api/ecm/public-status")]
public class PublicStatusController : BaseController
{
    /// <summary>
    /// Gets public EMAPI service status.
    /// </summary>
    /// <returns></returns>
    [HttpGet]
    [AllowAnonymous]
    [SwaggerResponse(200, typeof(PublicStatusResponse))]
    [SwaggerResponse(404, null)]
    public async Task<ActionResult<PublicStatusResponse>> GetPublicStatus()
    {
        var query = new GetPublicStatusQuery();
        var dto = await Mediator.Send(query);
        // A null result becomes 404 instead of a 200 with an empty body.
        if (dto is null)
        {
            return NotFound();
        }

        // Returning the model converts implicitly to ActionResult, which produces a 200.
        return Mapper.Map<PublicStatusResponse>(dto);
    }
}
