/*
 * Pairs a blob resource URI with a separate SAS token URI.
 */
using System;

namespace PELRAVEL.EL.FirmwareService.Domain.Common;

public class AzureBlob
{
    public Uri ResourceUri { get; set; }

    public Uri SasToken { get; set; }
}
