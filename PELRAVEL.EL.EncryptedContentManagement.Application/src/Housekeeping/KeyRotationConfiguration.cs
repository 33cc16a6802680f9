/*
 * Key rotation settings: maximum newest-key age, job schedule, active key count.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Housekeeping;

public class KeyRotationConfiguration
{
    public TimeSpan IntervalToKeep { get; set; }
    public string KeyRotationJobSchedule { get; set; }
    public int ActiveKeyCount { get; set; }
}
