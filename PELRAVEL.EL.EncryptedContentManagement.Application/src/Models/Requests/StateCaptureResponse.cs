/*
 * Returns a state capture id together with a SAS token.
 */
using System;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Requests
{
    public class StateCaptureResponse
    {
        public Guid Id { get; set; }
        public string SasToken { get; set; }
    }
}
