/*
 * Client that fetches storage details for an agency, taking a GetStorageRequest plus the agency id
 * and returning a GetStorageResponse.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Requests;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Responses;
using System;
using System.Threading.Tasks;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Clients
{
    public interface IStorageClient
    {
        Task<GetStorageResponse> GetStorageAsync(GetStorageRequest request, Guid agencyId);
    }
}
