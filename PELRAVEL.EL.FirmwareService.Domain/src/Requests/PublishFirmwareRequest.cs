/*
 * This is a List<Guid>, so it binds directly from a bare array of GUIDs.
 */
using System;
using System.Collections.Generic;

namespace PELRAVEL.EL.FirmwareService.Domain.Requests
{
    public class PublishFirmwareRequest : List<Guid>
    {
    }
}
