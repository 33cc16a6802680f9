/*
 * Request data that links an encrypted file to a firmware id, with its size, name, key and
 * checksum strings.
 */
using System;
using PELRAVEL.EL.FirmwareService.Domain.Enums;

namespace PELRAVEL.EL.FirmwareService.Domain.Requests;

public class AddEncryptedFirmwareRequest
{
    public Guid FirmwareId { get; set; }
    public ulong FileSize { get; set; }
    public string FileName { get; set; }
    public string RandomKey { get; set; }
    public string CheckSum { get; set; }
}
