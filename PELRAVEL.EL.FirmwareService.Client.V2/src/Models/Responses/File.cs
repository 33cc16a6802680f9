/*
 * Download result pairing the Content-Disposition file name with the body stream.
 */
using System.IO;

namespace PELRAVEL.EL.FirmwareService.Client.V2.Models.Responses;

public class File
{
    public string FileName { get; init; }

    public Stream Stream { get; init; }
}
