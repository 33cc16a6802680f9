/*
 * Wraps one SharpCompress archive entry, using its key as the file name and reading its contents
 * either as a rewound in-memory stream or as text.
 */
using SharpCompress.Archives;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.FileCompression;
using System.Text;
using SharpCompress.Common;

namespace PELRAVEL.EL.EncryptedContentManagement.FileCompression.ZipArchives
{
	public class UnzipedFile : IUnzipedFile
	{
		private readonly IArchiveEntry _archiveEntry;

		public UnzipedFile(IArchiveEntry archiveEntry)
		{
			_archiveEntry = archiveEntry ?? throw new ArgumentNullException(nameof(archiveEntry));
		}

		public string FileName => _archiveEntry.Key;

		public Stream GetData()
		{
			// The caller owns this stream; only the entry stream is disposed here.
			var stream = new MemoryStream();
			using (var entry = _archiveEntry.OpenEntryStream())
			{
				entry.CopyTo(stream);
				// Rewound so the caller reads from the first byte, not from the end where CopyTo
				// left it.
				stream.Position = 0;
				return stream;
			}
		}

		public string GetStringData()
		{
			using (var stream = new MemoryStream())
			{
				using (var entry = _archiveEntry.OpenEntryStream())
				{
					entry.CopyTo(stream);
					byte[] bytes = stream.ToArray();
					// Decodes the bytes with Encoding.Default, so the text must be in that
					// encoding.
					return Encoding.Default.GetString(bytes);
				}
			}
		}
	}
}
