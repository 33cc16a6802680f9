/*
 * Keys under which per-request values, such as correlation id, agency, device serial number, Reid
 * and state capture details, are stored. The correlation id is stored under corID.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Constants
{
    public static class RequestContextItemKeys
    {
        public const string CorrelationId = "corID";
        public const string AgencyId = "AgencyId";
        public const string DeviceSerialNumber = "SerialNumber";
        public const string Reid = "Reid";
        public const string StateCaptureId = "StateCaptureId";
        public const string StateCaptureFileName = "StateCaptureFileName";
    }
}
