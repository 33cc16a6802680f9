/*
 * Fixed file names for the key archives and the entries inside them; each value must match the
 * archive entry name exactly. The Dvr constants carry the icv prefix in their values.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.Application.Constants
{
    public static class KeyZipFileNames
    {
        public const string ElPublicKeyZip = "elPublicKey.zip";
        public const string ElPublicKeyJson = "elPublicKey.json";
        public const string ElPublicKeyPemCrypt = "elPublicKey.pem.crypt";
        public const string DvrPublicKeyZip = "icvPublicKey.zip";
        public const string DvrPublicKeyPem = "icvPublicKey.pem";
        public const string DvrPublicKeyPemCrypt = "icvPublicKey.pem.crypt";
        public const string DvrPublicKeyJson = "icvPublicKey.json";

        public const string RandPasswordCrypt = "randPassword.crypt";
    }
}
