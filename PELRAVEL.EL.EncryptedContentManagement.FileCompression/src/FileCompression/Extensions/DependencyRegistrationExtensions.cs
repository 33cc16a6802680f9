/*
 * Registers the zip reader factory and the zip writer factory for dependency injection; both are
 * transient, so each resolve gets a new instance.
 */
using Microsoft.Extensions.DependencyInjection;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.FileCompression;
using PELRAVEL.EL.EncryptedContentManagement.Infrastructure.ZipArchives;
using PELRAVEL.EL.EncryptedContentManagement.FileCompression.ZipArchives;

namespace PELRAVEL.EL.EncryptedContentManagement.FileCompression.Extensions
{
	public static class DependencyRegistrationExtensions
	{
		public static IServiceCollection AddZipReader(this IServiceCollection services)
		{
			services.AddTransient<IZipReaderFactory, ZipReaderFactory>();
			services.AddTransient<IZipFactory, ZipFactory>();
			// Returned so further registrations can be chained.
			return services;
		}
	}
}
