/*
 * Mirrors exception-style details for an error: message, help link, HResult, source and stack
 * trace.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Emapi
{
    public class ErrorSource
    {
        public string Message { get; set; }
        public string HelpLink { get; set; }
        public int HResult { get; set; }
        public string Source { get; set; }
        public string StackTrace { get; set; }
    }
}
