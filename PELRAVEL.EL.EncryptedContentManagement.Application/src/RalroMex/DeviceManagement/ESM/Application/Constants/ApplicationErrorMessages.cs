/*
 * Error message templates, grouped into generic messages and state capture messages.
 */
namespace RalroMex.DeviceManagement.ESM.Application.Constants
{
    public static class ApplicationErrorMessages
    {
        public static class Generic
        {
            /// <summary>
            /// Uses a named {PropertyName} placeholder rather than numbered ones, so string.Format
            /// cannot fill it. TransferHashMismatch below has no placeholder at all.
            /// </summary>
            public const string DoesNotExist = "'{PropertyName}' not found.";
            public const string AlreadyExist = "'{PropertyName}' already exists.";
            public const string InvalidGuid = "'{PropertyName}' must be a valid guid.";
            public const string TransferHashMismatch = "Transfer hash mismatch.";
        }

        public static class StateCaptures
        {
            public const string IsNotPending = "'{PropertyName}' must be with Pending status.";
        }
    }
}
