/*
 * Base for the API controllers, exposing a mediator and a mapper that are resolved lazily from the
 * current request's services on first use and then cached for that controller instance.
 */
using AutoMapper;
using MediatR;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using PELRAVEL.EL.ServiceCore.Attributes;
using PELRAVEL.EL.ServiceCore.Models;

namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.Controllers
{
    [ApiController]
    [SwaggerResponse(400, typeof(ValidationErrorResponse))]
    [SwaggerResponse(500, typeof(ErrorResponse))]
    public class BaseController : ControllerBase
    {
        private IMediator _mediator;

        public IMediator Mediator
        {
            // This reads HttpContext, so it only works while handling a request;
            // GetRequiredService throws if IMediator is not registered.
            get { return _mediator ??= HttpContext.RequestServices.GetRequiredService<IMediator>(); }
        }

        private IMapper _mapper;

        public IMapper Mapper
        {
            get { return _mapper ??= HttpContext.RequestServices.GetRequiredService<IMapper>(); }
        }
    }
}
