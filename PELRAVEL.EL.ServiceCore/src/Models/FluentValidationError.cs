/*
 * Shape that ModelStateBindingErrorActionFilter parses from JSON-formatted model-state error
 * messages.
 */
namespace PELRAVEL.EL.ServiceCore.Models
{
    internal record FluentValidationError(string Message, string State)
    {
        public string Message { get; set; } = Message;

        public string State { get; set; } = State;
    }
}
