/*
 * Holds the current request context in a static AsyncLocal, so each async flow sees the context
 * set earlier in that flow. The context sits in a mutable holder; setting a value first empties
 * the old holder in place, then stores a fresh holder for a non-null value.
 */
using PELRAVEL.EL.EncryptedContentManagement.Application.Interfaces.Context;
using System.Threading;

namespace PELRAVEL.DM.EncryptedContentManagement.Context
{
    internal class RequestContextAccessor : IRequestContextAccessor
    {
        public IRequestContext RequestContext
        {
            get => _requestContext.Value?.RequestContext;
            set
            {
                var holder = _requestContext.Value;
                if(holder != null)
                {
                    // Emptying the holder instead of replacing it makes the reset visible to every
                    // flow that copied this holder reference.
                    holder.RequestContext = null;
                }
                if(value != null)
                {
                    // A null value gets no new holder, so the getter returns null through the
                    // emptied one.
                    _requestContext.Value = new RequestContextHolder { RequestContext = value };
                }
            }
        }

        // Holds the current RequestContext. AsyncLocal allows the value of a variable to flow
        // without passing any arguments.
        private static AsyncLocal<RequestContextHolder> _requestContext = new AsyncLocal<RequestContextHolder>();

        private class RequestContextHolder 
        { 
            public IRequestContext RequestContext { get; set; }
            
        }

    }


}
