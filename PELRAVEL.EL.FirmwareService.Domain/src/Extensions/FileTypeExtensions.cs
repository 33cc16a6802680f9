using PELRAVEL.EL.FirmwareService.Domain.Enums;

namespace PELRAVEL.EL.FirmwareService.Domain.Extensions;

public static class FileTypeExtensions
{
    /// <summary>
    /// The cast keeps the numeric value, so the two enums must keep matching numbers.
    /// </summary>
    public static StorageFileType ToStorageFileType(this FileType fileType)
    {
        // the mapping uses the cast because for now there is no difference in enums,
        // otherwise mapping by switch statement would be the better option
        return (StorageFileType) fileType;
    }
}
