using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Data;
using PELRAVEL.EL.EncryptedContentManagement.LocalStorage.Models;
using PELRAVEL.EL.EncryptedContentManagement.Persistence.File.Interfaces;
using Microsoft.Extensions.DependencyInjection;

namespace PELRAVEL.EL.EncryptedContentManagement.LocalStorage.Extensions;

public static class DependencyRegistrationExtension
{
    /// <summary>
    /// This function is used in conjunction with the Microsoft dependency
    /// injection framework. The purpose of this function is to add the necessary
    /// dependencies to the given service collection.
    /// </summary>
    /// <param name="services"></param>
    /// <param name="settings"></param>
    /// <returns></returns>
    public static IServiceCollection AddLocalStorage(
        this IServiceCollection services,
        LocalStorageSettings settings)
    {
        // The same settings instance is shared by every resolver.
        services.AddSingleton(_ => settings);
        
        services.AddTransient<IContainerInitializer, Persistence.File.LocalStorage.LocalDirectoryInitializer>();

        services.AddTransient<IFileRepository, LocalStorage>();

        // Scoped, so within a scope the storage client and logger are resolved once for location
        // lookups.
        services.AddScoped<IStorageLocationResolver, Persistence.File.LocalStorage.LocalStorageLocationResolver>();

        return services;
    }
}
