/*
 * Builds a RequestContext around the given items and stores it in the accessor, and Reset clears
 * it. Initialize must run before a scope first resolves IRequestContext, since the scoped
 * registration captures the accessor's value once per scope.
 */
using PELRAVEL.DM.EncryptedContentManagement.Context.Interfaces;
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Context;
using System;
using System.Collections.Generic;

namespace PELRAVEL.DM.EncryptedContentManagement.Context
{
    /// <summary>
    /// Initialize request context for incoming web request.
    /// </summary>
    internal class RequestContextInitializer : IRequestContextInitializer
    {
        private readonly RequestContextAccessor _requestContextAccessor;

        public RequestContextInitializer(RequestContextAccessor requestContextAccessor)
        {
            _requestContextAccessor = requestContextAccessor ?? throw new ArgumentNullException(nameof(requestContextAccessor));
        }

        public IRequestContext Initialize(Dictionary<string, object> items)
        {

            // A null items bag makes the RequestContext constructor throw ArgumentNullException.
            _requestContextAccessor.RequestContext = new RequestContext(items);

            // Reads back through the accessor, returning the instance just stored.
            return _requestContextAccessor.RequestContext;
        }

        public void Reset() => _requestContextAccessor.RequestContext = null;

    }
}
