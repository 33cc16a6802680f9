/*
 * Header names the client puts on firmware service HTTP requests; the agency id goes out under the
 * tenant header name.
 */
namespace PELRAVEL.EL.FirmwareService.Client.V2.Constants
{
    public static class HeaderNames
    {
        public const string AgencyId = "X-WG-Tenant-Id";
        public const string CorrelationId = "x-pelravel-correlation-id";
        public const string UserIdHeader = "X-WG-User-Id";
        public const string ContentDisposition = "Content-Disposition";
    }
}
