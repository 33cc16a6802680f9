/*
 * Names zip entries: "report" becomes "status_report.json.crypt", and Key names the encrypted
 * random-password entry.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Constants;

public static class ZipFileNames
{
    public static string EncryptedStatusJson(string fileName)
    {
        return $"status_{fileName}.json.crypt";
    }

    public const string Key = "randPassword.crypt";
}
