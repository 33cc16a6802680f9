/*
 * One stream of a recording event with its number, optional byte size and asset list.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.Models.Responses;

public class RecordingEventStreamResponse
{
    public string Name { get; set; }
    public int StreamNumber { get; set; }
    public ulong? SizeInBytes { get; set; }

    public List<AssetResponse> Files { get; set; }
}
