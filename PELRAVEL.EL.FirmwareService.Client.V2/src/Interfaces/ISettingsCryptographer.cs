/*
 * Contract for turning encrypted settings text back into plain text.
 */
namespace PELRAVEL.EL.FirmwareService.Client.V2.Interfaces
{
    public interface ISettingsCryptographer
    {
        string Decrypt(string text);
    }
}
