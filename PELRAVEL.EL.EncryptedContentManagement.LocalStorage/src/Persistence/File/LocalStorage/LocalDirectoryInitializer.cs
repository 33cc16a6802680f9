/*
 * Container setup for local storage that does nothing and returns an already completed task.
 */
using System.Threading.Tasks;
using PELRAVEL.EL.EncryptedContentManagement.Persistence.File.Interfaces;

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.File.LocalStorage;

public class LocalDirectoryInitializer : IContainerInitializer
{
    public Task InitializeAsync()
    {
        return Task.CompletedTask;
    }
}
