/*
 * Builds a device registration query matching an exact serial number.
 */
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Devices;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications
{
    public class DeviceRegistrationSpecification : Specification<DeviceRegistration>
    {
        /// <summary>
        /// Each call builds a new specification, so separate lookups never share criteria; the
        /// lambda captures the serial number passed in.
        /// </summary>
        public static Specification<DeviceRegistration> FindBySerialNumber(string deviceSerialNumber)
        {
            var query = new DeviceRegistrationSpecification();

            query.WithCriteria(e => e.SerialNumber == deviceSerialNumber);

            return query;
        }
    }
}
