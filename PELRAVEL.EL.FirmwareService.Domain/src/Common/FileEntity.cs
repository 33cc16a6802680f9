/*
 * Immutable record naming a stored file by id, storage file type, device type and name.
 */
using System;
using PELRAVEL.EL.FirmwareService.Domain.Enums;

namespace PELRAVEL.EL.FirmwareService.Domain.Common;

public record FileEntity(
    Guid Id,
    StorageFileType FileType,
    DeviceType DeviceType,
    string FileName);
