/*
 * Wraps an officers lookup result in an envelope: data items, status, correlation id, paging
 * links, blob metadata, an error list and a timestamp string.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Emapi;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;

using System.Collections.Generic;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Responses
{
    public class GetConfigurationOfficersResponse
    {
        public IEnumerable<ConfigurationOfficersResponse> Data { get; set; }
        public Status Status { get; set; }
        public string CorrelationId { get; set; }
        public Links Links { get; set; }
        public Meta Meta { get; set; }
        public List<Error> Errors { get; set; }
        public string Timestamp { get; set; }
    }
}
