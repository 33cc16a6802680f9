/*
 * Contract for setting the ambient request context from a key/value bag and clearing it again.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Context;
using System.Collections.Generic;

namespace PELRAVEL.DM.EncryptedContentManagement.Context.Interfaces
{
    public interface IRequestContextInitializer
    {
        IRequestContext Initialize(Dictionary<string, object> items);
        void Reset();
    }
}
