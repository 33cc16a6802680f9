namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.Firmware
{
    /// <summary>
    /// Download details for a firmware package and for its key.
    /// </summary>
    public class GetFirmwareDataDto
    {
        /// <summary>
        /// The name that it will be downloaded
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// the file size
        /// </summary>
        public ulong FileSize { get; set; }
        /// <summary>
        ///  the file checksum
        /// </summary>
        public CheckSumDto CheckSum { get; set; }
        /// <summary>
        /// the url to download the firmware
        /// </summary>
        public string GetEncryptedFirmwarePackageUrl { get; set; }
        /// <summary>
        /// the url to download the key 
        /// </summary>
        public string GetEncryptedFirmwareKeyUrl { get; set; }
    }
}
