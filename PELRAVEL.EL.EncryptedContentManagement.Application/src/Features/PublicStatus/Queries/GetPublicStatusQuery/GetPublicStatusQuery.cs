/*
 * Empty query object whose only job is to request a PublicStatusDto through the command pipeline.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.MediatR;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.PublicStatus;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Features.PublicStatus.Queries.GetPublicStatusQuery
{
   public class GetPublicStatusQuery : ICommand<PublicStatusDto>
    {
    }
}
