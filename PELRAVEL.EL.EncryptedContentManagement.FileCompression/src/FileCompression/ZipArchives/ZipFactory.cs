/*
 * Builds a zip archive in memory, one entry per given name and data stream, and returns that
 * stream rewound for reading.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.FileCompression;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

namespace PELRAVEL.EL.EncryptedContentManagement.FileCompression.ZipArchives
{
	public class ZipFactory : IZipFactory
	{
		public async Task<Stream> CreateAsync(params IZipEntry[] zipEntries)
		{
			var ms = new MemoryStream();

			// The leave-open flag keeps ms usable after disposing the archive, which writes its
			// central directory.
			using (var archive = new ZipArchive(ms, ZipArchiveMode.Create, true))
			{
				foreach (var zipEntry in zipEntries)
				{
					var zipEntryFile = archive.CreateEntry(zipEntry.Name);
					using (var entryStream = zipEntryFile.Open())
					{
						await zipEntry.Data.CopyToAsync(entryStream);
					}
				}
			}

			ms.Seek(0, SeekOrigin.Begin);

			return ms;
		}
	}
}
