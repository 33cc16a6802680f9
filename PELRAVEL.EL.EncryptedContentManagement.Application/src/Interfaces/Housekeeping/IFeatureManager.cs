/*
 * Feature switches: device id rotation is decided per agency, and the Vmex flag takes no agency.
 */
using PELRAVEL.EL.EncryptedContentManagement.Domain.Enums;
using System;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Housekeeping
{
    public interface IFeatureManager
    {
        bool IsDeviceIdRotationEnable(Guid agencyId);

        bool IsVmex();
    }
}
