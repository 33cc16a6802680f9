/*
 * String codes that classify application errors. Note that AlreadyExist holds the value
 * AlreadyExists, with a trailing s, so compare against the constant rather than a retyped name.
 */
namespace RalroMex.DeviceManagement.ESM.Application.Constants
{
    public static class ApplicationErrorCodes
    {
        public const string InvalidData = "InvalidData";
        public const string NotFound = "NotFound";
        public const string AlreadyExist = "AlreadyExists";
        public const string WrongFormat = "WrongFormat";
        public const string NotAuthorized = "NotAuthorized";
        public const string NotAllowed = "NotAllowed";
        public const string InsufficientLicenses = "InsufficientLicenses";
    }
}
