/*
 * Describes one API error with a numeric status, code, message, an about link and exception-style
 * source details.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Emapi
{
    public class Error
    {
        public ErrorLinks Links { get; set; }
        public int Status { get; set; }
        public string Code { get; set; }
        public string Message { get; set; }
        public ErrorSource Source { get; set; }
    }
}
