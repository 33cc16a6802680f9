/*
 * Creates a new ZipReader for each supplied stream; a null stream makes its constructor throw.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.FileCompression;

namespace PELRAVEL.EL.EncryptedContentManagement.Infrastructure.ZipArchives
{
	public class ZipReaderFactory : IZipReaderFactory
	{
		public IZipReader CreateZipReader(Stream zip)
		{
			return new ZipReader(zip);
		}
	}
}
