/*
 * Describes a requested stream by number and name, with an optional size.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Emapi
{
    public class RecordingEventRequestStream
    {
        public int StreamNumber { get; set; }
        public string Name { get; set; }
        public ulong? SizeInBytes { get; set; }
    }
}
