/*
 * Encrypted-firmware response: the URI-bearing firmware response gains an EncryptedData block
 * holding the file id, name, key, size, checksum and URI.
 */
using System;
using System.Text.Json.Serialization;
using PELRAVEL.EL.FirmwareService.Domain.Common;
using PELRAVEL.EL.FirmwareService.Domain.Responses.AgencyFirmware;
using Newtonsoft.Json;

namespace PELRAVEL.EL.FirmwareService.Domain.Responses.EncryptedFirmware;

public class CheckSum
{
    public string Type { get; set; }

    public string Value { get; set; }
}

public class EncryptedData
{
    public Guid Id { get; set; }

    public string FileName { get; set; }

    public string RandomKey { get; set; }

    /// <summary>
    /// Both the Newtonsoft and the System.Text.Json ignore attributes are present, so neither
    /// serializer writes this key.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public string EncryptedRandomKey { get; set; }


    public ulong FileSize { get; set; }

    public CheckSum CheckSum { get; set; }

    public Uri EncryptedFirmwareUri { get; set; }
}

public class GetEncryptedFirmwareWithUrlsResponse : GetFirmwareWithUrlsResponse
{
    public EncryptedData EncryptedFirmware { get; set; }
}
