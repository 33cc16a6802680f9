/*
 * Reads entries from an archive stream. The archive is opened lazily on first access, first as
 * 7-Zip and, if that throws, as zip, and the opened archive is cached. Unzip lists all entries or
 * finds one entry as UnzipedFile wrappers, and Exists checks entry keys by exact match. Dispose
 * releases the cached archive if one was opened.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.FileCompression;
using PELRAVEL.EL.EncryptedContentManagement.FileCompression.ZipArchives;
using SharpCompress.Archives;
using SharpCompress.Archives.SevenZip;
using SharpCompress.Archives.Zip;
using System.Linq;

namespace PELRAVEL.EL.EncryptedContentManagement.Infrastructure.ZipArchives
{
	public class ZipReader : IZipReader
	{
		private readonly Stream _stream;

		private IArchive? _zipArchive;
		private bool _disposedValue;

		public ZipReader(Stream stream)
		{
			_stream = stream ?? throw new ArgumentNullException(nameof(stream));
		}

		protected IArchive Archive 
		{ 
			get
			{
				if (_zipArchive == null)
				{
					try
					{
						// Rewinds so format detection reads the stream from its start.
						_stream.Position = 0;
						_zipArchive = SevenZipArchive.Open(_stream);
					}
					catch
					{
						_zipArchive = ZipArchive.Open(_stream);
					}
				}
				return _zipArchive;
			}
		}

		public Task<IEnumerable<IUnzipedFile>> Unzip()
		{
			// Entries are wrapped lazily as the sequence is enumerated.
			return Task.FromResult(Archive.Entries.Select(zipEntry =>
					new UnzipedFile(zipEntry)).Cast<IUnzipedFile>()
				);
		}

		public Task<IUnzipedFile> Unzip(string fileName)
		{
			// Keys are compared ordinally and case-sensitively; when names repeat, the first match
			// wins.
			IArchiveEntry? entry = Archive.Entries.FirstOrDefault(e => e.Key == fileName);

			if (entry == null)
			{
				throw new FileNotFoundException($@"File not found {fileName}.");
			}

			return Task.FromResult((IUnzipedFile)new UnzipedFile(entry));
		}

		public Task<bool> Exists(string fileName)
		{
			return Task.FromResult(Archive.Entries.Any(e => e.Key == fileName));
		}

		~ZipReader()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!_disposedValue)
			{
				if (disposing)
				{
					_zipArchive?.Dispose();
				}

				_disposedValue = true;
			}
		}
	}
}
