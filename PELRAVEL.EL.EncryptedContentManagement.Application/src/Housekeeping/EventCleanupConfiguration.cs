/*
 * Settings for recording event cleanup: retention period and job schedule.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Housekeeping;

public class EventCleanupConfiguration
{
    public TimeSpan IntervalToKeep { get; set; }
    public string CleanupJobSchedule { get; set; }
}
