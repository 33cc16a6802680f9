/*
 * Describes one stream of a recording event by name and number, with its asset files.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.Assets;

using System.Collections.Generic;

namespace PELRAVEL.EL.EncryptedContentManagement.Application.Models.Dtos.RecordingEvents
{
    public class RecordingEventStreamDto
    {
        public string Name { get; set; }
        public int StreamNumber { get; set; }
        /// <summary>
        /// Nullable, so an unknown size stays null rather than zero.
        /// </summary>
        public ulong? SizeInBytes { get; set; }

        public virtual List<AssetDto> Files { get; set; }
    }
}
