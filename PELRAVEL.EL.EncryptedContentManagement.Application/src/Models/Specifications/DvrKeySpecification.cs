/*
 * Adds a serial-number filter for DvrKey queries; unlike the static factories, this appends to the
 * current instance and returns it, so repeated calls stack criteria.
 */
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Keys;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Specifications
{
    public class DvrKeySpecification : Specification<DvrKey>
    {
        public Specification<DvrKey> WithDeviceSerialNumber(string number)
        {
            return WithCriteria(e => e.DeviceSerialNumber == number);
        }
    }
}
