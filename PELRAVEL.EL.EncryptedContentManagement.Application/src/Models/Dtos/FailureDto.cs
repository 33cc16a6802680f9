/*
 * Read-only failure record tied to a property name and code; the params array lets callers pass
 * any number of messages, including none.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos
{
    public class FailureDto
    {
        public FailureDto(string propertyName, string code, params string[] messages)
        {
            PropertyName = propertyName;
            Code = code;
            Messages = messages;
        }

        public string PropertyName { get; }
        public string Code { get; }
        public string[] Messages { get; }
    }
}
