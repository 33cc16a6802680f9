/*
 * Models the envelope the API wraps around each payload: the typed Data plus status, metadata,
 * links, errors, correlation id and timestamp.
 */
using System.Collections.Generic;
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Emapi;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;

namespace PELRAVEL.EL.EncryptedContentManagement.EMAPIClient.Models;

public class EmapiResponse<T>
{
    public T Data { get; set; }
    public Status Status { get; set; }
    /// <summary>
    /// The state capture client reads Meta.AzureBlob.SasToken from here after a create call.
    /// </summary>
    public Meta Meta { get; set; }
    public string CorrelationId { get; set; }
    public Links Links { get; set; }
    public List<Error> Errors { get; set; }
    public string Timestamp { get; set; }
}
