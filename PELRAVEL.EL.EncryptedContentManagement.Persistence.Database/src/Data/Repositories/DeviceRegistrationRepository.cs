/*
 * Repository for DeviceRegistration entities that adds nothing of its own and offers
 * BaseRepository's reads and staged writes through IDeviceRegistrationRepository.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using PELRAVEL.EL.EncryptedContentManagement.Domain.Models.Devices;

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.Database.Data.Repositories
{
    internal class DeviceRegistrationRepository : BaseRepository<DeviceRegistration>, IDeviceRegistrationRepository
    {
        public DeviceRegistrationRepository(EcmContext context) : base(context)
        {
        }
    }
}
