/*
 * Holds the values used to build local storage paths, together with the tier, location type and
 * per-file buffer sent with storage requests.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.LocalStorage.Models;

public class LocalStorageSettings
{
    public string DataPath { get; set; }
    
    public string RootPath { get; set; }
    
    public string MainDirectory { get; set; }
    
    public string TempDirectory { get; set; }
    
    public byte Tier { get; set; }
    
    public string StorageLocationType { get; set; }
    
    public int BufferPerFileInBytes { get; set; }
}
