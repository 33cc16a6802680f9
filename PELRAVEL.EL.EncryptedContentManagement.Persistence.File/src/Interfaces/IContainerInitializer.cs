/*
 * Declares one asynchronous setup step; awaiting its Task reports whether it finished or failed.
 */
using System.Threading.Tasks;

namespace PELRAVEL.EL.EncryptedContentManagement.Persistence.File.Interfaces
{
        public interface IContainerInitializer
        {
                Task InitializeAsync();
        }
}
